namespace GameCore
{
    /// <summary>
    /// The crash reporter's service; no crash reporting runs in this build.
    /// </summary>
    public class BuglySdkMgr : CSingleton<BuglySdkMgr>
    {
    }
}
