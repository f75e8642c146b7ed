using UnityEngine;

namespace GameCore.UI
{
    /// <summary>
    /// Conversions between the game's world and a screen's UI space.
    /// </summary>
    public static class CUIUtils
    {
        public static Vector3 World_To_UGUI_LocalPoint(Camera mainCam, Camera uiCam, Vector3 worldPos, RectTransform canvas)
        {
            Vector2 local;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas, mainCam.WorldToScreenPoint(worldPos), uiCam, out local);
            return local;
        }

        public static Vector3 World_To_UGUI_WorldPoint(Camera mainCam, Camera uiCam, Vector3 worldPos, RectTransform canvas)
        {
            Vector3 world;
            RectTransformUtility.ScreenPointToWorldPointInRectangle(canvas, mainCam.WorldToScreenPoint(worldPos), uiCam, out world);
            return world;
        }

        /// <summary>
        /// The world point under a screen point, on the plane z of the world.
        /// </summary>
        public static Vector3 ScreenToWorldPoint(Camera cam, Vector3 screenPos, float z)
        {
            screenPos.z = z - cam.transform.position.z;
            return cam.ScreenToWorldPoint(screenPos);
        }
    }
}
