/*
 * Describes one booster show entry: the booster type, the prefab to spawn, two timing flags, and a
 * target position that is set only at runtime.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class PowerUpShowItem
{
    public BoosterType type;
    public GameObject prefab;
    public bool fastIntro;
    public bool slowFinal;
    /// <summary>
    /// Left out of serialization, so it must be set in code, as the constructor does.
    /// </summary>
    [System.NonSerialized] public Vector3 target;

    public PowerUpShowItem(BoosterType boosterType, GameObject animation, 
                            Vector3 targetPosition, bool fastIntro, bool slowFinal)
    {
        type = boosterType;
        prefab = animation;
        target = targetPosition;
        this.fastIntro = fastIntro;
        this.slowFinal = slowFinal;
    }
}
