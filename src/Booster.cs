/*
 * Parses a booster type name into BoosterType, returning BoosterType.None whenever parsing throws,
 * such as for null or unknown names.
 */
using UnityEngine;
using GameLogic;

public class Booster
{
    public static BoosterType GetType(string type)
    {
        BoosterType boosterType = BoosterType.None;

        try
        {
            boosterType = (BoosterType)System.Enum.Parse(typeof(BoosterType), type);
            return boosterType;
        }
        catch
        {
            return boosterType;
        }
    }
}
