namespace GameCore
{
    /// <summary>
    /// The asset loaders: the game's controller, which is also the default one, so both names share one cache and tag table.
    /// </summary>
    public static class ABSystem
    {
        public static readonly AbGameCtrl game = new AbGameCtrl();

        public static AbController Instance
        {
            get { return game; }
        }
    }
}
