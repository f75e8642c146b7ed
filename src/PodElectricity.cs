/*
 * Holds the look and collision outline of a pod-to-pod beam: SetPoints aims the lightning effect
 * from start to end and rebuilds a closed rectangle around the segment in shapePoints, which
 * ElectricPod uses for its collision tests.
 */
using miraTo;
using UnityEngine;

public class PodElectricity : MonoBehaviour 
{
    float _z;
    Vector3 localPosition = Vector3.zero;
    float length;

    [System.NonSerialized]public Vector2[] shapePoints;
    public LighteningScript fxLighting;

    /// <summary>
    /// Sets the depth used by the point conversions and hides the line.
    /// </summary>
    public void Init(ElectricPod pod)
    {
        _z = -0.5f;
        SetActive(false);
    }

    public void SetPoints(Vector3 sPos,Vector3 ePos)
    {
        // The rectangle is built with its length along local y and rotated by the segment's angle
        // plus 90. Example: from (0,0) to (0,2) gives height 1, center (0,1) and corners at ±0.1
        // by ±1 before rotation.
        float angle = miraTo.iMath.Angle2D(1, 0, sPos.x - ePos.x, sPos.y - ePos.y) + 90.0f;
        Vector2 center = (sPos + ePos) * 0.5f;
        Vector3 dir = ePos - sPos;
        float dist = dir.magnitude;

        fxLighting.transform.position =sPos;
        fxLighting.target.transform.position = ePos;
        if (shapePoints == null) shapePoints = new Vector2[5];
        float width = 0.1f;
        float height = dist * 0.5f;

        shapePoints[0] = new Vector2(-width, -height);
        shapePoints[1] = new Vector2(-width, height);
        shapePoints[2] = new Vector2(width, height);
        shapePoints[3] = new Vector2(width, -height);
        // The fifth point repeats the first, so the outline drawn as a gizmo is closed.
        shapePoints[4] = shapePoints[0];

        for (int i = 0; i < shapePoints.Length; i++)
        {
            shapePoints[i] = iMath.RotatePoint(shapePoints[i], angle) + center;
        }
    }
    public void SetActive(bool active)
    {
        this.gameObject.SetActive(active);
    }

    public void Destroy()
    {
        Destroy(gameObject);
    }

    public Vector3 LocalToWorldPoint(Vector2 point)
    {
        return transform.parent.localToWorldMatrix.MultiplyPoint3x4(new Vector3(point.x, point.y, _z));
    }

    public Vector3 WorldToLocalPoint(Vector2 point)
    {
        return transform.parent.worldToLocalMatrix.MultiplyPoint3x4(new Vector3(point.x, point.y, _z));
    }

    private void OnDrawGizmosSelected()
    {
        if (shapePoints == null) return;
        var colorCache = Gizmos.color;
        Gizmos.color = Color.green;

        for (int i = 0, l = shapePoints.Length - 1; i < l; ++i)
        {
            var p2 = shapePoints[i];
            var p1 = shapePoints[i + 1];
            Gizmos.DrawLine(p1, p2);
        }
        Gizmos.color = colorCache;
    }
}
