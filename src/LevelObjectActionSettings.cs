/*
 * Stores how a level object acts: a mode, an interval, a delay and an on/off flag. The settings
 * can be built from the XML child nodes fe, fi, fd and fo, and GetXMLString writes them back
 * inside a set element using the same tags. Clone gives an independent copy.
 */
using System;
using System.Xml;
using UnityEngine;

[Serializable]
public class LevelObjectActionSettings
{
    [Header("动作模式")]
    public ActionMode actionMode = ActionMode.None;
    [Header("动作间隔")]
    public float modeInterval = 0;
    [Header("动作延迟")]
    public float modeDelay = 0;

    public bool isModeOn = true;

    public LevelObjectActionSettings()
    {
        
    }

    public LevelObjectActionSettings(ActionMode aActionMode, float aModeInterval, float aModeDelay, bool anIsModeOn)
    {
        this.actionMode = aActionMode;
        this.modeInterval = aModeInterval;
        this.modeDelay = aModeDelay;
        this.isModeOn = anIsModeOn;
    }

    /// <summary>
    /// Child nodes with any other name are ignored, and fields whose tag is missing keep their
    /// defaults. float.Parse throws if the text is not a number.
    /// </summary>
    public LevelObjectActionSettings(XmlNodeList xmlNodes)
    {
        foreach (XmlNode childNode in xmlNodes)
        {
            switch (childNode.Name)
            {
                case "fe":
                    // GetXMLString writes the mode as its integer. Enum.Parse also accepts numeric
                    // text, so "1" reads back as Fire.
                    actionMode = GetObstacleMode(childNode.InnerText);
                    break;
                case "fi":
                    modeInterval = float.Parse(childNode.InnerText);
                    break;
                case "fd":
                    modeDelay = float.Parse(childNode.InnerText);
                    break;
                case "fo":
                    // Only the exact text "1" turns the mode on; any other text, such as "true",
                    // turns it off.
                    isModeOn = childNode.InnerText == "1";
                    break;
            }
        }
    }

    public string GetXMLString(bool forLevelEditor)
    {
        var xmlString = "<set>";

        // When the mode is None, the result is just "<set></set>". Reading that back gives
        // interval 0, delay 0 and isModeOn true, whatever the object held before.
        if (this.actionMode != ActionMode.None)
        {
            xmlString += "<fe>" + (int)this.actionMode + "</fe>";
            xmlString += "<fi>" + this.modeInterval + "</fi>";
            xmlString += "<fd>" + this.modeDelay + "</fd>";
            xmlString += "<fo>" + (this.isModeOn ? "1" : "0") + "</fo>";
        }

        xmlString += "</set>";

        return xmlString;
    }

    public LevelObjectActionSettings Clone()
    {
        return new LevelObjectActionSettings(this.actionMode, this.modeInterval, this.modeDelay, this.isModeOn);
    }

    /// <summary>
    /// Returns None when Enum.Parse throws, for example on null or an unknown name. Numeric text
    /// outside the defined values, such as "7", still parses and returns the undefined value 7.
    /// </summary>
    public static ActionMode GetObstacleMode(string type)
    {
        ActionMode obsMode = ActionMode.None;

        try
        {
            obsMode = (ActionMode) ActionMode.Parse(typeof(ActionMode), type);
        }
        catch (Exception e)
        {
            return obsMode;
        }

        return obsMode;
    }

    public enum ActionMode
    {
        None, Fire, Invisible
    }
}
