/*
 * Holds shared static settings for the level editor: sizes and padding for handles, default button
 * colours, visibility switches, draw order per object kind, and the default obstacle outline.
 * Nearly every field is readonly, so the values are fixed once the type is initialised.
 */
using UnityEngine;

public class LevelEditorSettings
{
    public static readonly float defaultScoreDifficultyModifier = 1f;

    /// <summary>
    /// Sizes and paddings are in world units; obstacle and decal handles are twice the size of a
    /// plain point (0.05 against 0.025).
    /// </summary>
    public static readonly float pointSize = 0.025f;
    public static readonly float pointAddSize = 0.05f;
    public static readonly float pointAddPadding = 0.1f;
    public static readonly float shapePointSize = 0.025f;
    public static readonly Vector3 shapePointNumberPadding = new Vector3(0.1f, 0.15f, 0);
    public static readonly float obstacleHandlerSize = 0.05f;
    public static readonly float decalHandlerSize = 0.05f;

    public static readonly Color defaultWinAddButtonColor = Color.green;
    public static readonly Color defaultWinDublicateButtonColor = Color.white;
    /// <summary>
    /// The RGB channels are given as 0–255 values divided by 255 to fit Color's 0–1 range, so
    /// 247/255 is about 0.97.
    /// </summary>
    public static readonly Color defaultWinDeleteButtonColor = new Color(247f / 255f, 110f / 255f, 110f / 255f);
    public static readonly Color defaultInsDeleteButtonColor = Color.white;
    public static readonly Color defaultShapePointSelectButtonColorActive = Color.yellow;
    public static readonly Color defaultShapePointSelectButtonColorPassive = Color.yellow;
    public static readonly Color defaultShapePointModifiyButtonColor = Color.green;
    /// <summary>
    /// All four channels are 0, which makes the button fully transparent.
    /// </summary>
    public static readonly Color defaultStarSelectButtonColor = new Color(0, 0, 0, 0);
    public static readonly Color defaultObstacleSelectButtonColor = Color.yellow;
    public static readonly Color defaultDecalSelectButtonColor = Color.yellow;
    public static readonly Color defaultPathSelectButtonColorActive = Color.green;
    /// <summary>
    /// White at alpha 0.5, so a passive path button is drawn half transparent.
    /// </summary>
    public static readonly Color defaultPathSelectButtonColorPassive = new Color(255f / 255f, 255f / 255f, 255f / 255f, 0.5f);
    public static readonly Color colorChangeOrder = new Color(0f, 1f, 1f);

    public static readonly Color[] dcPartColors = new Color[]
    {new Color(127f/255f, 230f/255f, 230f/255f), new Color(247f/255f, 163f/255f, 163f/255f), new Color(245f/255f, 163f/255f, 247f/255f)};

    /// <summary>
    /// This is the only field here that is not readonly, so other code can change it at run time.
    /// It has no initialiser.
    /// </summary>
    public static Color defaultButtonColor;

    public static readonly bool showNames = true;
    public static readonly bool showObstacles = false;
    public static readonly bool showShape = false;

    /// <summary>
    /// Under Unity's sortingOrder rules, higher values draw in front: shape is 1, decals 2,
    /// obstacles 3, pods and flamethrowers share 4, stars and wind blades share 5, and the dragon
    /// is on top at 6.
    /// </summary>
    public static readonly int sortingOrderShape = 1;
    public static readonly int sortingOrderStar = 5;
    public static readonly int sortingOrderObstacle = 3;
    public static readonly int sortingOrderPod = 4;
    public static readonly int sortingOrderFlamethrower = 4;
    public static readonly int sortingOrderWindBlade = 5;
    public static readonly int sortingOrderDragon = 6;
    public static readonly int sortingOrderDecals = 2;

    public static readonly float obstacleShapePresetWidthPivotPoint = 0.2f;
    /// <summary>
    /// The default obstacle is a 0.5 by 0.5 square centred on the origin. Its points run
    /// bottom-left, top-left, top-right, bottom-right, which is clockwise.
    /// </summary>
    public static readonly Vector3[] defaultObstacleShapePoints = new Vector3[]
    {
        new Vector3(-0.25f, -0.25f, 0),
        new Vector3(-0.25f, 0.25f, 0),
        new Vector3(0.25f, 0.25f, 0),
        new Vector3(0.25f, -0.25f, 0)
    };

    /// <summary>
    /// 0.15 is a fraction, meaning 15 percent.
    /// </summary>
    public static readonly float defaultShapeTargetPercent = 0.15f;
}
