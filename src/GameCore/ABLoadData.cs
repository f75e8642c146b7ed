namespace GameCore
{
    /// <summary>
    /// How many bundle and asset loads may run at once.
    /// </summary>
    public static class ABLoadData
    {
        public static int MAX_BUNDLE_ASYNC_NUM = 8;
        public static int MAX_ASSET_ASYNC_NUM = 8;
    }
}
