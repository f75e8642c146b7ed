namespace GameCore
{
    /// <summary>
    /// The asset system's switches. This build loads every asset by its path, without asset bundles.
    /// </summary>
    public class ABSystemBase
    {
        public static readonly ABSystemBase Instance = new ABSystemBase();

        public bool isUseAssetBundle { get; private set; }

        public bool inited { get; private set; }

        public void Init()
        {
            isUseAssetBundle = false;
            inited = true;
        }
    }
}
