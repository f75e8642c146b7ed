namespace GameCore
{
    /// <summary>
    /// Android helpers set up at start; the game calls the Java side through AndroidHelper.
    /// </summary>
    public static class AndroidUtils
    {
        public static void Init()
        {
        }
    }
}
