/// <summary>
/// Plain data holder for per-level settings, exposed as public fields with no methods or logic.
/// </summary>
public class LevelSettings
{
    public int targetSlashCount;

    public float[] targetPercents = new float[2];

    /// <summary>
    /// Each speed and rotation field starts at -1 until assigned.
    /// </summary>
    public float ironObstacleSpeed = -1f;

    public float ironObstacleRotationSpeed = -1f;

    public float flatIronObstacleSpeed = -1f;

    public float flatIronObstacleRotationSpeed = -1f;

    public float woodObstacleSpeed = -1f;

    public float woodObstacleRotationSpeed = -1f;

    /// <summary>
    /// The nullable fields start as null, which stays distinct from an assigned zero.
    /// </summary>
    public int? levelStartEnergy;

    public int[] levelCompleteEnergies;

    public float? scoreDifficultyModifier;

    public bool cloudEnabled;

    public int? threeStarScore;

    public int? minScoreStar;
}
