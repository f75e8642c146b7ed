namespace GameLogic
{
    /// <summary>
    /// Keys of the SDK controllers registered in SdkMgr.
    /// </summary>
    public static class SdkID
    {
        public const int AppsFlyer = 1;
        public const int Facebook = 2;
        public const int Admob = 3;
        public const int GooglePay = 4;
    }
}
