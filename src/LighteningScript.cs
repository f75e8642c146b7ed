using UnityEngine;

/// <summary>
/// A lightning bolt from this object to its target: a jagged line whose inner points jump about a few times a
/// second.
/// </summary>
public class LighteningScript : MonoBehaviour
{
    public GameObject target;
    public int segments = 8;
    public float jitter = 0.08f;
    public float refreshInterval = 0.05f;

    [System.NonSerialized]
    public Vector3[] points;

    private float _nextRefreshTime;

    void OnEnable()
    {
        _nextRefreshTime = 0f;
    }

    void Update()
    {
        if (target == null)
        {
            return;
        }
        if (Time.time < _nextRefreshTime)
        {
            return;
        }
        _nextRefreshTime = Time.time + refreshInterval;
        Build(transform.position, target.transform.position);
    }

    void Build(Vector3 start, Vector3 end)
    {
        int count = Mathf.Max(2, segments + 1);
        if (points == null || points.Length != count)
        {
            points = new Vector3[count];
        }

        // Inner points leave the straight line sideways, at most jitter on either side; the ends stay put.
        Vector3 dir = end - start;
        Vector3 side = new Vector3(-dir.y, dir.x, 0f).normalized;
        for (int i = 0; i < count; i++)
        {
            float t = (float)i / (count - 1);
            Vector3 p = start + dir * t;
            if (i > 0 && i < count - 1)
            {
                p += side * Random.Range(-jitter, jitter);
            }
            points[i] = p;
        }
    }
}
