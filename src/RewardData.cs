/*
 * Holds a reward of hard coins, soft coins and named goods with counts, built either from direct
 * values or from child XML nodes. The XML constructor matches nodes by name, so unknown nodes are
 * ignored and missing ones leave fields at 0, null or false.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

public class RewardData
{
    public string id;

    public int hardCoin;
    public int softCoin;

    public Dictionary<string, int> vGoods;

    public bool isVGoodsRandom;

    public RewardData(string id, int hardCoin, int softCoin, Dictionary<string, int> vGoods, bool randomVGoods = false)
    {
        this.id = id;

        this.hardCoin = hardCoin;
        this.softCoin = softCoin;

        this.vGoods = vGoods;

        this.isVGoodsRandom = randomVGoods;
    }

    public RewardData(string id, XmlNodeList nodeList)
    {
        this.id = id;
        foreach (XmlNode node in nodeList)
        {
            string nodeName = node.Name;

            if (nodeName == "hardCoin")
            {
                // int.Parse throws on non-numeric text, which fails the whole constructor.
                hardCoin = int.Parse(node.InnerText);
                continue;
            }

            if (nodeName == "softCoin")
            {
                softCoin = int.Parse(node.InnerText);
                continue;
            }

            if (nodeName == "vGoods")
            {
                XmlNode randomNode = node.Attributes.GetNamedItem("random");
                if (randomNode != null)
                {
                    // Set only when the attribute is present; an absent attribute leaves the flag
                    // false.
                    isVGoodsRandom = randomNode.Value == "true";
                }

                string nodeInnerText = node.InnerText;
                if (!string.IsNullOrEmpty(nodeInnerText))
                {
                    // The text alternates name and count pairs: "gem,3,key,1" gives {gem:3,
                    // key:1}. A trailing name with no count is dropped by the i + 1 < nLen test,
                    // and a single value leaves vGoods null. A repeated name makes Add throw.
                    string[] strArray = nodeInnerText.Split(',');

                    int nLen = strArray.Length;
                    if (nLen > 1)
                    {
                        vGoods = new Dictionary<string, int>(nLen / 2);

                        for (int i = 0; i + 1 < nLen; i += 2)
                        {
                            vGoods.Add(strArray[i], int.Parse(strArray[i + 1]));
                        }
                    }
                }
            }
        }
    }
}
