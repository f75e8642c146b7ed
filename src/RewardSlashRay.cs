/*
 * Stretches and turns a slash effect so it lies along the segment between two points. Init places
 * it at their midpoint at depth z, rotates it about z by the segment's angle and scales it with
 * the segment's length. OnSlashAnimDidFinish only deactivates it; it does not destroy it.
 */
using UnityEngine;
using miraTo;

public class RewardSlashRay : MonoBehaviour {
    protected Vector2 scale = Vector2.one;
    public Vector2 minScale = new Vector2(.5f, .5f);
    public Vector2 maxScale = new Vector2(0f, 0f);
    public Vector2 scaleFacor = new Vector2(.25f, .25f);
    protected float angle = 0f;
    [System.NonSerialized]
    public float z = 0f;

    public virtual void Init(Vector2 point1, Vector2 point2) {
        float d = Vector2.Distance(point1, point2);
        angle = RewardSlashRay.GetAngle(point1, point2);
        // Scale is the length times scaleFacor, floored at minScale and capped at maxScale only
        // when that cap is positive. A length of 4 gives 1 on each axis; a length of 1 gives 0.25,
        // which is raised to 0.5.
        this.scale.x = Mathf.Max(minScale.x, d * scaleFacor.x);
        this.scale.y = Mathf.Max(minScale.y, d * scaleFacor.y);
        if (maxScale.x > 0f) {
            scale.x = Mathf.Min(scale.x, maxScale.x);
        }
        if (maxScale.y > 0f) {
            scale.y = Mathf.Min(scale.y, maxScale.y);
        }

        transform.localPosition = GetPosition(point1, point2);
        transform.eulerAngles = new Vector3(0f, 0f, angle);
        transform.localScale = new Vector3(scale.x, scale.y, 1f);
    }
    
    protected Vector3 GetPosition(Vector2 point1, Vector2 point2) {
        return new Vector3((point1.x + point2.x) * .5f, (point1.y + point2.y) * .5f, z);
    }
    
    protected static float GetAngle(Vector2 point1, Vector2 point2) {
        return iMath.Angle2D(1f, 0f, point1.x - point2.x, point1.y - point2.y);
    }

    private void Discard() {
        gameObject.SetActive(false);
    }

    public virtual void OnSlashAnimDidFinish() {
        Discard();
    }
}
