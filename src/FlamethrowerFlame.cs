/*
 * Holds a Flamethrower's flame: a rectangular hit outline that starts offset units along the
 * thrower's local y and extends for length, plus a particle effect and a material tint that fade
 * in and out. Init must run first; it records the thrower, reads the default tint alpha, spawns an
 * effect if none is assigned and builds the outline. World hit points are cached and refreshed
 * only when the thrower's position or angle has changed. Segment tests report hits only while the
 * flame is on.
 */
using UnityEngine;
using DG.Tweening;
using Vectrosity;
using miraTo;

public class FlamethrowerFlame : MonoBehaviour
{
    public Transform transFollow;
    public ParticleCtrl fxCtrl;
    public MeshRenderer fxRenderer;

    private Flamethrower flamethrower;
    private float startAnimTime;
    private bool _isFlameOn = false;

    public bool isFlameOn { get { return _isFlameOn; } }

    private Vector2[] oHitPoints;
    private Vector2[] hitPoints;

    // Set Length
    private const float particleImageSizeHitRatio = 0.75f; // 실제 이펙트 이미지중 화염이 있는부분만의 비율에 따라 충돌체 크기는 조정 
    private const float totalStartAnimTime = 1f;

    public float offset = 0.8f; // 파이어 벽면에서 어느 위치에서 길이가 시작되는지 
    private float width = 1.5f;
    private float length = 1.5f;

    /// <summary>
    /// Uses the thrower's position and angle, not this object's transform. It caches both values so
    /// CollideWithSegment can detect movement.
    /// </summary>
    private void UpdateHitPoints()
    {
        if (this.flamethrower == null) return;

        throwerPosition = flamethrower.position;
        throwerRotationAngle = flamethrower.rotationAngle;

        hitPoints[0] = iMath.RotatePoint(oHitPoints[0], throwerRotationAngle) + throwerPosition;
        hitPoints[1] = iMath.RotatePoint(oHitPoints[1], throwerRotationAngle) + throwerPosition;
        hitPoints[2] = iMath.RotatePoint(oHitPoints[2], throwerRotationAngle) + throwerPosition;
        hitPoints[3] = iMath.RotatePoint(oHitPoints[3], throwerRotationAngle) + throwerPosition;
        hitPoints[4] = iMath.RotatePoint(oHitPoints[4], throwerRotationAngle) + throwerPosition;
    }

    private bool isThrowerRotating;
    private Vector2 throwerPosition;
    private float throwerRotationAngle;

    /// <summary>
    /// Read on Init while it is still zero; a material whose tint alpha is zero is therefore read
    /// again on each Init.
    /// </summary>
    private float m_defaultAlpha = 0f;

    /// <summary>
    /// Draws a red line through the local outline points, parented to this transform. Setting the
    /// value to false does nothing.
    /// </summary>
    public bool isDebugMode
    {
        set
        {
            if (value)
            {
                var points = new Vector3[oHitPoints.Length];
                for (int i = 0; i < points.Length; i++)
                {
                    points[i] = oHitPoints[i];
                }
                
                new VectorLine("HitBound", points, Color.red, null, 1f, LineType.Continuous)
                {
                    vectorObject =
                    {
                        transform =
                        {
                            parent = this.transform,
                            localPosition = Vector3.zero
                        }
                    },
                    layer = this.gameObject.layer
                }.Draw3DAuto();
            }
        }
    }

    public void Init(Flamethrower aFlamethrower, float width, float length)
    {
        if (this.m_defaultAlpha == 0f)
        {
            var c = this.fxRenderer.material.GetColor("_TintColor");
            this.m_defaultAlpha = c.a;
        }

        this.flamethrower = aFlamethrower;
        this.width = width;
        this.length = length;

        // Stored from the thrower at Init and not updated afterwards.
        this.isThrowerRotating = flamethrower.isRotating;

        // With no effect controller assigned, a "Game_Laser" prefab is spawned under this flame
        // and its ParticleCtrl becomes fxCtrl.
        if (fxCtrl == null)
        {
            var fx = Instantiate(GameLogic.Singleton<GameLogic.GameLogicMgr>.Instance.res.GetPrefab("Game_Laser")).transform;
            fx.SetParent(this.transform, false);
            fx.localEulerAngles = new Vector3(0, 0, 0);
            fxCtrl = fx.GetComponent<ParticleCtrl>();
        }

        this.SetLength(width, length);
    }

    /// <summary>
    /// Example: width 1.5, length 1.5 and offset 0.8 give corners (-0.75,0.8), (-0.75,2.3),
    /// (0.75,2.3) and (0.75,0.8); the fifth point closes the outline.
    /// </summary>
    public void SetLength(float width, float length)
    {
        if(this.oHitPoints == null) this.oHitPoints = new Vector2[5];
        if(this.hitPoints == null) this.hitPoints = new Vector2[5];

        var hW = width * 0.5f;
        var hH = length;

        this.oHitPoints[0] = new Vector2(-hW, 0f + offset);
        this.oHitPoints[1] = new Vector2(-hW, hH + offset);
        this.oHitPoints[2] = new Vector2(hW, hH + offset);
        this.oHitPoints[3] = new Vector2(hW, 0f + offset);
        this.oHitPoints[4] = this.oHitPoints[0];

        this.UpdateHitPoints();
    }

    /// <summary>
    /// The tint alpha snaps to zero and then tweens to the default over 0.5s, so the fade always
    /// starts from transparent.
    /// </summary>
    public void StartFlame()
    {
        this._isFlameOn = true;
        this.fxCtrl.FadeIn(0.5f);
        var defaultColor = fxRenderer.material.GetColor("_TintColor");
        var toColor = defaultColor;
        toColor.a = 0;
        fxRenderer.material.SetColor("_TintColor", toColor);
        toColor.a = m_defaultAlpha;
        fxRenderer.material.DOColor(toColor, "_TintColor", 0.5f);
    }

    /// <summary>
    /// The tint tweens from its current alpha down to zero over 0.5s.
    /// </summary>
    public void StopFlame()
    {
        this._isFlameOn = false;
        this.fxCtrl.FadeOut(0.5f);
        var toColor = fxRenderer.material.GetColor("_TintColor");
        toColor.a = 0;
        fxRenderer.material.DOColor(toColor, "_TintColor", 0.5f);
    }

    /// <summary>
    /// Returns false while the flame is off; otherwise it returns the first edge hit in outline
    /// order.
    /// </summary>
    public bool CollideWithSegment(Vector2 point1, Vector2 point2, out Vector3 intersection)
    {
        if (!_isFlameOn) 
        {
            intersection = Vector3.zero;
            return false;
        }

        var currentThrowerPosition = flamethrower.position;
        // Uses exact float comparison, so any change in position or angle refreshes the cached
        // points.
        var isThrowerMoving = currentThrowerPosition.x != throwerPosition.x || currentThrowerPosition.y != throwerPosition.y || flamethrower.rotationAngle != throwerRotationAngle;
        if(isThrowerMoving) UpdateHitPoints();

        var len = hitPoints.Length;
        for (int i = 0; i < len; i++)
        {
            var p1 = hitPoints[i];
            var p2 = hitPoints[(i + 1) % len];

            Vector2 tempIntersection;
            if (iMath.SegmentsIntersection(point1, point2, p1, p2, out tempIntersection))
            {
                intersection = tempIntersection;
                return true;
            }
        }
        
        intersection = Vector3.zero;
        return false;
    }

    /// <summary>
    /// Refreshes the points before drawing the closed outline in red, skipped until Init has set
    /// the thrower.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        if(this.flamethrower == null) return;

        UpdateHitPoints();

        var c = Gizmos.color;
        Gizmos.color = Color.red;

        var pointLen = hitPoints.Length - 1;
        for (int i = 0; i < pointLen; ++i)
        {
            var p2 = hitPoints[i];
            var p = hitPoints[i + 1];

            Gizmos.DrawLine(p2, p);
        }

        Gizmos.color = c;
    }
}
