using UnityEngine;

namespace GameLogic
{
    /// <summary>
    /// Puts the renderers of an effect shown on the UI in front of the canvas they sit in, order steps above it.
    /// </summary>
    public class UIDepth : MonoBehaviour
    {
        public int order = 1;

        public void ResetOrder()
        {
            int baseOrder = 0;
            Canvas canvas = GetComponentInParent<Canvas>();
            if (canvas != null)
            {
                baseOrder = canvas.sortingOrder;
            }

            Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
            for (int i = 0; i < renderers.Length; i++)
            {
                renderers[i].sortingOrder = baseOrder + order;
            }
        }
    }
}
