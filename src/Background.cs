/*
 * Stretches this object's local scale to the width and height, in world units, that the main
 * camera shows at the object's depth; UpdateContent can also be run from the inspector's context
 * menu.
 */
using UnityEngine;

public class Background : MonoBehaviour
{
    public struct ScreenMargin
    {
        public float top;
        public float bottom;
        public float left;
        public float right;

        public ScreenMargin(float top, float bottom, float left, float right)
        {
            this.top = top;
            this.bottom = bottom;
            this.left = left;
            this.right = right;
        }
    }

    public ScreenMargin screenMargin = new ScreenMargin(0, 0, 0, 0);


    [ContextMenu("UpdateContent")]
    public void UpdateContent()
    {
        Camera screen = Camera.main;
        // Camera-to-object distance along z, used as the viewport depth so both corners are
        // measured in the object's own plane.
        float baseZ = transform.position.z - screen.transform.position.z;

        var bottomLeft = screen.ViewportToWorldPoint(new Vector3(0, 0, baseZ));
        var topRight = screen.ViewportToWorldPoint(new Vector3(1, 1, baseZ));

        float scaleX = topRight.x - bottomLeft.x;
        float scaleY = topRight.y - bottomLeft.y;

        Vector3 adjustScale = new Vector3(scaleX, scaleY, 1);
        transform.localScale = (adjustScale);
    }
}
