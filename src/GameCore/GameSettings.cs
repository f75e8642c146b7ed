using UnityEngine;

namespace GameCore
{
    /// <summary>
    /// Display settings the game sets at start-up: orientation, frame rate and design resolution.
    /// </summary>
    public static class GameSettings
    {
        public static bool c_isLandscape;
        public static int c_FPS = 60;
        public static Vector2 c_resolution = new Vector2(750, 1334);
    }
}
