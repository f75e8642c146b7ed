/*
 * Reads an optional helperSnoozeCountAfterDismiss attribute from an XML node; when the attribute
 * is absent the count stays 0.
 */
using UnityEngine;
using System.Xml;

public class BossBoosterSettings
{

    int _snoozeCountAfterDismiss;
    public int snoozeCountAfterDismiss
    {
        get
        {
            return _snoozeCountAfterDismiss;
        }
    }

    public BossBoosterSettings(XmlNode xmlNode)
    {
        // Check Attributes
        XmlNode attr = xmlNode.Attributes.GetNamedItem("helperSnoozeCountAfterDismiss");
        if (attr != null)
        {
            // int.Parse throws on text that is not an integer.
            _snoozeCountAfterDismiss = int.Parse(attr.Value);
        }
    }
}
