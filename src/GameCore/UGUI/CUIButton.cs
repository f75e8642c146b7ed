using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameCore.UGUI
{
    /// <summary>
    /// The game's button: a UGUI button that plays the default click sound before its listeners run.
    /// </summary>
    public class CUIButton : Button
    {
        public static Action<CUIButton> defaultSounds;

        public override void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable() && defaultSounds != null)
            {
                defaultSounds(this);
            }
            base.OnPointerClick(eventData);
        }
    }
}
