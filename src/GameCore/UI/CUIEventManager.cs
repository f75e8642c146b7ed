namespace GameCore.UI
{
    /// <summary>
    /// The framework's UI event service; the game's screens take their clicks straight from their buttons.
    /// </summary>
    public class CUIEventManager : CSingleton<CUIEventManager>
    {
    }
}
