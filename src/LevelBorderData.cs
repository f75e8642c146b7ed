/*
 * Describes a level border by id, alpha and size. It is built from XML child nodes, and the same
 * values are written back as a small XML fragment.
 */
using System.Xml;
using System;

[Serializable]
public class LevelBorderData
{
    public string name;
    public int id = -1;
    public float alpha = 1;
    public float size = 50;

    public LevelBorderData()
    {
    }

    public LevelBorderData(string aName, int anId, float aSize, float anAlpha)
    {
        name = aName;
        id = anId;
        size = aSize;
        alpha = anAlpha;
    }

    public LevelBorderData Clone()
    {
        return new LevelBorderData(name, id, size, alpha);
    }

    /// <summary>
    /// Matches each node by its tag name and ignores any unknown tag. Values that are absent keep
    /// their defaults (id -1, alpha 1, size 50), and name is never set. Malformed numbers make
    /// Parse throw FormatException.
    /// </summary>
    public LevelBorderData(XmlNodeList xmlNodes)
    {
        foreach (XmlNode node in xmlNodes)
        {
            switch (node.Name)
            {
                case "id":
                    id = int.Parse(node.InnerText);
                    break;
                case "a":
                    alpha = float.Parse(node.InnerText, System.Globalization.CultureInfo.InvariantCulture);
                    break;
                case "s":
                    size = float.Parse(node.InnerText, System.Globalization.CultureInfo.InvariantCulture);
                    break;
            }
        }
    }

    public string GetXMLString(bool forLevelEditor)
    {
        // An id of -1 means no border, so the method returns an empty fragment.
        if (id == -1) return string.Empty;
        // Example: id 3, alpha 1 and size 50 give <brd><id>3</id><a>1</a><s>50</s></brd>, using
        // the same tags the XML constructor reads.
        string xml = "<brd>";
        xml += "<id>" + id + "</id>";
        xml += "<a>" + alpha + "</a>";
        xml += "<s>" + size + "</s>";
        xml += "</brd>";
        return xml;
    }
}
