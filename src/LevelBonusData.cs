/*
 * Holds one bonus type with a percentage and an enabled flag, and can copy itself or format itself
 * as text.
 */
using System;

[Serializable]
public class LevelBonusData
{
    public BonusType type;
    public float percentage;
    public bool enabled = true;

    public LevelBonusData(BonusType aType, float aPercantage, bool anEnabled = true)
    {
        type = aType;
        percentage = aPercantage;
        enabled = anEnabled;
    }

    /// <summary>
    /// Gives "type,percentage", for example "2,0.5". The enabled flag and forLevelEditor have no
    /// effect on the result.
    /// </summary>
    public string GetXMLString(bool forLevelEditor)
    {
        return Convert.ToString((int)type) + "," + percentage;
    }

    public LevelBonusData Clone()
    {
        return new LevelBonusData(type, percentage, enabled);
    }
}
