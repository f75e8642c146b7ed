using UnityEngine;

namespace GameCore
{
    /// <summary>
    /// A UGUI screen root, laid out for the design resolution: GetScale is the ratio of the screen to the design size.
    /// </summary>
    public class UGUIForm : MonoBehaviour
    {
        public Vector2 m_referenceResolution = new Vector2(750, 1334);

        /// <summary>
        /// Screen pixels per design unit, matched on width or height, whichever is smaller.
        /// </summary>
        public Vector3 GetScale()
        {
            float s = Mathf.Min(Screen.width / m_referenceResolution.x, Screen.height / m_referenceResolution.y);
            return new Vector3(s, s, 1f);
        }

        /// <summary>
        /// The screen's size in design units.
        /// </summary>
        public Vector2 GetViewSize()
        {
            float s = GetScale().x;
            return new Vector2(Screen.width / s, Screen.height / s);
        }
    }
}
