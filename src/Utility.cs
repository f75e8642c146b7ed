using System;
using UnityEngine;

/// <summary>
/// Small helpers used across the game.
/// </summary>
public static class Utility
{
    private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// Sets a GameObject active or inactive; a missing object or an unchanged state is left alone.
    /// </summary>
    public static void CustomSetActive(GameObject go, bool active)
    {
        if (go != null && go.activeSelf != active)
        {
            go.SetActive(active);
        }
    }

    /// <summary>
    /// A Unix time in seconds as local time.
    /// </summary>
    public static DateTime ToUtcTime2Local(int unixSeconds)
    {
        return epoch.AddSeconds(unixSeconds).ToLocalTime();
    }
}
