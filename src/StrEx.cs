/// <summary>
/// String helpers.
/// </summary>
public static class StrEx
{
    public static string Concat(params string[] parts)
    {
        return string.Concat(parts);
    }
}
