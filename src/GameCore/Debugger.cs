namespace GameCore
{
    /// <summary>
    /// Debug checks that log instead of stopping the game.
    /// </summary>
    public static class Debugger
    {
        public static void Assert(bool condition, string format, params object[] args)
        {
            if (!condition)
            {
                UnityEngine.Debug.LogError(string.Format(format, args));
            }
        }
    }
}
