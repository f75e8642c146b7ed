/*
 * Tutorial asset that keeps a one-second fade and no timed auto-hide.
 */
using UnityEngine;
using Holoville.HOTween;

public class TutorialPowerSlashAsset : TutorialAsset
{
    protected override void Awake()
    {
        base.Awake();

        // append override settings
        _assetAnimShowTime = 1;
        _assetDuration = -1;
    }
}
