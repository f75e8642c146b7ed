/*
 * Reads one boss booster entry from an XML element. The key comes from its required "key"
 * attribute, and cost and power come from child elements matched by name; any other children are
 * ignored.
 */
using UnityEngine;
using System.Xml;

public class BossBoosterData
{
    string _key;
    int _cost;
    float _power;

    public string key
    {
        get
        {
            return _key;
        }
    }

    public int cost
    {
        get
        {
            return _cost;
        }
    }

    public float power
    {
        get
        {
            return _power;
        }
    }

    public BossBoosterData(XmlNode xmlNode)
    {
        _key = xmlNode.Attributes.GetNamedItem("key").Value;

        foreach (XmlNode node in xmlNode.ChildNodes)
        {
            switch (node.Name)
            {
                case "cost":
                    // int.Parse throws on text that is not an integer, so a bad cost fails the
                    // whole construction.
                    _cost = int.Parse(node.InnerText);
                    break;
                case "coinType":
                    // The coinType text is still parsed, so a value that is not an integer throws
                    // here as well.
                    int.Parse(node.InnerText);
                    break;
                case "power":
                    // Parsed with the invariant culture, so a decimal point reads the same
                    // on every device locale.
                    _power = float.Parse(node.InnerText, System.Globalization.CultureInfo.InvariantCulture);
                    break;
            }
        }
    }
}
