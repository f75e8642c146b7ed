namespace GameCore
{
    /// <summary>
    /// One entry of the bundle manifest: an asset and the bundle that holds it.
    /// </summary>
    public class AbResItem
    {
        public string assetName;
        public string abName;
    }
}
