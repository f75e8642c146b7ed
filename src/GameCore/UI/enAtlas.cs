namespace GameCore
{
    /// <summary>
    /// The sprite atlases; each name is the atlas's folder under assets/bundle/sprites/.
    /// </summary>
    public enum enAtlas
    {
        Share,
        Item,
        Map,
        Shop,
        Game,
        Game2,
        GameLoading,
    }
}
