/*
 * Parses an XML config with a WebConfig root into a banner on/off flag and a list of
 * per-device-type banner Y positions; each parse starts from Clear's defaults.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;
using System;


public class WebConfig
{
    public bool m_bInit = false;

    public bool m_bEnableBanner = true;

    public class DeviceBannerPos
    {
        public string strType = "";
        public int posY = 0;
    }

    public List<DeviceBannerPos> m_listSpecialDeviceType = new List<DeviceBannerPos>();

    public void Clear()
    {
        m_listSpecialDeviceType.Clear();
        m_bEnableBanner = true;
    }

    public bool ParseWebConifg(string strContent)
    {
        Clear();
        XmlDocument xmlDoc = new XmlDocument();
        // No resolver is set, so external entities and DTDs referenced by the XML are not fetched.
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml(strContent);
        XmlNode root = xmlDoc.SelectSingleNode("WebConfig");
        foreach (XmlNode node in root.ChildNodes)
        {
            XmlElement e = node as XmlElement;
            if (e.Name == "Common")
            {
                // Only the exact value "0" disables banners; a missing or other value keeps them
                // enabled.
                if (e.GetAttribute("EnableBanner") == "0")
                    m_bEnableBanner = false;
            }
            else if (e.Name == "DeviceBannerPos")
            {
                foreach (XmlNode deviceInfo in node.ChildNodes)
                {
                    LoadDeviceInfo(deviceInfo);
                }
            }
        }
        return true;
    }

    bool LoadDeviceInfo(XmlNode xn)
    {
        XmlElement e = xn as XmlElement;

        DeviceBannerPos deviceinfo = new DeviceBannerPos();
        string sType = e.GetAttribute("Type");
        string sPosY = e.GetAttribute("PosY");
        deviceinfo.strType = sType;
        // A missing or non-numeric PosY leaves posY at 0; every child is added, even with an empty
        // Type.
        int.TryParse(sPosY, out deviceinfo.posY);
        m_listSpecialDeviceType.Add(deviceinfo);
        return false;
    }
}
