namespace GameCore
{
    /// <summary>
    /// Asset bundle naming: where downloaded bundles live, their extension, and the normal form of asset names.
    /// </summary>
    public static class AbUtility
    {
        public static string abUri { get; private set; }
        public static string extension { get; private set; }

        public static void SetAbUri(string uri)
        {
            abUri = uri;
        }

        public static void SetExtension(string ext)
        {
            extension = ext;
        }

        public static string NormalizerAbName(string name)
        {
            return name == null ? null : name.Replace('\\', '/').ToLowerInvariant();
        }
    }
}
