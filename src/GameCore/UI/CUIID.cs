namespace GameCore.UI
{
    /// <summary>
    /// Names of the framework's own screens.
    /// </summary>
    public static class CUIID
    {
        public static string Canvas_Debug = "assets/bundle/ui/canvas_debug.prefab";
    }
}
