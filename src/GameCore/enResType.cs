namespace GameCore
{
    /// <summary>
    /// The kind of asset a load asks for.
    /// </summary>
    public enum enResType
    {
        UI,
        Prefab,
        GameObject,
        Audio,
        Text,
        ConfigByte,
        SHADERVARIANT,
        Material,
        Sprite,
        Texture2D,
        UITexture,
    }
}
