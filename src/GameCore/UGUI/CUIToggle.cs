using UnityEngine.UI;

namespace GameCore.UGUI
{
    /// <summary>
    /// The game's toggle (the shop's tabs): a UGUI toggle.
    /// </summary>
    public class CUIToggle : Toggle
    {
    }
}
