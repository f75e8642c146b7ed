/*
 * Replaces an Image's mesh with a single quad whose right edge can be moved to show a fill
 * fraction. Init must run first: it records the rect size, builds four corners around a centred
 * pivot with matching UVs, and until then ModifyMesh draws nothing. SetPercent moves both right
 * corners together, while UpdatePercent pulls the lower right corner a little further left to give
 * a slanted edge.
 */
using UnityEngine;
using UnityEngine.UI;


public class UISliceBar : BaseMeshEffect
{
    Vector3 BL;

    [System.NonSerialized]
    public Vector3[] points;
    [System.NonSerialized]
    public Vector2[] uv;
    [System.NonSerialized]
    public Vector2 size;
    Vector2 pivot = new Vector2(0.5f, 0.5f);
    Image _img;
    public Image img
    {
        get
        {
            if (_img == null)
            {
                _img = GetComponent<Image>();
            }
            return _img;
        }
    }

    /// <summary>
    /// Corners are bottom-left, top-left, top-right and bottom-right, drawn as two triangles 0-1-2
    /// and 2-3-0; the image colour tints all four.
    /// </summary>
    public override void ModifyMesh(VertexHelper vh)
    {
        if (points == null)
            return;

        var color32 = img.color;
        vh.Clear();
        vh.AddVert(points[0], color32, uv[0]);
        vh.AddVert(points[1], color32, uv[1]);
        vh.AddVert(points[2], color32, uv[2]);
        vh.AddVert(points[3], color32, uv[3]);
        vh.AddTriangle(0, 1, 2);
        vh.AddTriangle(2, 3, 0);

    }

    public void Init()
    {
        var rt = img.rectTransform;
        size = rt.rect.size;
        // With the 0.5 pivot, corners run from minus half to plus half the size, e.g. a bar 200
        // wide spans x -100 to 100.
        BL = new Vector3(-size.x * pivot.x, -size.y * pivot.x, 0f);
        points = new Vector3[4];
        points[0] = BL;
        points[1] = new Vector3(BL.x, BL.y + size.y, 0);
        points[2] = new Vector3(BL.x + size.x, BL.y + size.y, 0);
        points[3] = new Vector3(BL.x + size.x, BL.y, 0);
        uv = new Vector2[] { new Vector2(0f, 0f), new Vector2(0f, 1), new Vector2(1, 1), new Vector2(1, 0f) };

        img.SetVerticesDirty();
    }

    public void SetPercent(float _targetPer)
    {
        float rd = 0;
        // With rd at 0 this is BL.x plus size.x times the fraction, so 0.5 on a bar 200 wide gives
        // x 0.
        float _x2 = BL.x + size.x * (rd + (1 - rd) * _targetPer);

        points[2].x = _x2;
        points[3].x = _x2;
        // UV x maps the position back to the 0 to 1 range using the centred pivot, so x 0 becomes
        // 0.5.
        uv[2].x = _x2 / size.x + 0.5f;
        uv[3].x = _x2 / size.x + 0.5f;

        img.SetVerticesDirty();
    }

    public void UpdatePercent(float _targetPer)
    {
        float _x2;
        float _x3;
        // Above 10 percent the lower corner trails the top by 20 to 29 units, since integer
        // Random.Range excludes the maximum. It never moves right of its previous position.
        if (_targetPer > 0.1)
        {
            float rd = 0;
            _x2 = BL.x + size.x * (rd + (1 - rd) * _targetPer);

            _x3 = Mathf.Min(_x2 - UnityEngine.Random.Range(20, 30), points[3].x);

            _x3 = Mathf.Max(_x3, BL.x + size.x * rd);
        }
        else
        {
            float rd = 0;
            _x3 = _x2 = BL.x + size.x * (rd + (1 - rd) * _targetPer);
        }
        // These clamps keep both right corners from moving left of the bottom-left corner.
        _x2 = Mathf.Max(_x2, BL.x);
        _x3 = Mathf.Max(_x3, BL.x);
        points[2].x = _x2;
        points[3].x = _x3;
        uv[2].x = _x2 / size.x + 0.5f;
        uv[3].x = _x3 / size.x + 0.5f;
        img.SetVerticesDirty();
    }

}
