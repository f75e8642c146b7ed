/*
 * Names each tutorial with a fixed string and maps the four booster tutorials to and from
 * BoosterType, so a booster tutorial can be recognised from its name alone.
 */
using UnityEngine;

public class Tutorial
{
    public static readonly string TUTORIAL_SLASH = "Slash";
    public static readonly string TUTORIAL_BONUS_TOUCH = "BonusTouch";
    public static readonly string TUTORIAL_ICE_BONUS = "IceBonus";
    public static readonly string TUTORIAL_BAMBOO_STAR = "BambooStar";
    public static readonly string TUTORIAL_NINJA_MODE = "NinjaMode";
    public static readonly string TUTORIAL_SMOKE_BOMB = "SmokeBomb";
    public static readonly string TUTORIAL_FIRE_OBSTACLE_WIND = "FireObstacleWind";
    public static readonly string TUTORIAL_POWER_SLASH_BOOSTER = "PowerSlashBooster";
    public static readonly string TUTORIAL_SHIELD_BOOSTER = "ShieldBooster";
    public static readonly string TUTORIAL_BOMB_BOOSTER = "BombBooster";
    public static readonly string TUTORIAL_THUNDERBOLT_BOOSTER = "ThunderboltBooster";

    /// <summary>
    /// Shield, Bomb, Thunderbolt and PowerSlash map to their tutorial names; any other value, None
    /// included, gives null.
    /// </summary>
    public static string GetBoosterTutorialName(BoosterType boosterType)
    {
        switch (boosterType)
        {
            case BoosterType.Shield:
                return TUTORIAL_SHIELD_BOOSTER;
            case BoosterType.Bomb:
                return TUTORIAL_BOMB_BOOSTER;
            case BoosterType.Thunderbolt:
                return TUTORIAL_THUNDERBOLT_BOOSTER;
            case BoosterType.PowerSlash:
                return TUTORIAL_POWER_SLASH_BOOSTER;
            default:
                return null;
        }
    }

    /// <summary>
    /// Works as the inverse of GetBoosterTutorialName, using ordinal, case-sensitive string
    /// equality. For example, "BombBooster" gives Bomb, while null, a non-booster name such as
    /// "Slash" or a differently cased string gives None.
    /// </summary>
    public static BoosterType GetBoosterType(string tutorialName)
    {
        if (tutorialName == TUTORIAL_SHIELD_BOOSTER)
        {
            return BoosterType.Shield;
        }
        if (tutorialName == TUTORIAL_BOMB_BOOSTER)
        {
            return BoosterType.Bomb;
        }
        if (tutorialName == TUTORIAL_THUNDERBOLT_BOOSTER)
        {
            return BoosterType.Thunderbolt;
        }
        if (tutorialName == TUTORIAL_POWER_SLASH_BOOSTER)
        {
            return BoosterType.PowerSlash;
        }
        return BoosterType.None;
    }

    /// <summary>
    /// True for exactly the four booster names, because only they map to a type other than None.
    /// </summary>
    public static bool IsBoosterTutorial(string tutorialName)
    {
        return GetBoosterType(tutorialName) != BoosterType.None;
    }
}
