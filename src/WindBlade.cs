/*
 * Drives a moving pod carrying a chain of blades that orbit it at _radius, with each blade smaller
 * than the one before. A dashed line from the centre turns with the chain, and a trail follows the
 * last blade. UpdateTransform lays the blades out from the rotation angle; UpdateLogic moves the
 * pod and rebuilds each blade's rectangle outline from the blade transforms. Segment queries test
 * these outlines, while only the pod's own small radius bounces off the boundary. Kick and Detach
 * stop the pod and throw its parts away as physics bodies.
 */
using UnityEngine;
using System;
using Holoville.HOTween;
using miraTo;
using GameLogic;
using Vectrosity;
using PigeonCoopToolkit.Effects.Trails;

public class WindBlade : MoveableObject {
    public enum SpearStatus
    {
        Normal,
        Kicked
    };

    /// <summary>
    /// The pod's own bounce radius; the blades are left out of boundary collision.
    /// </summary>
    public static readonly float podRadius = 0.15f;

    private SpearStatus _status;

    public void Init(GameController controller, BoundaryShape shape, Transform parent, Vector2 position, float length, float angle, int bladeCount, MoveableRotateType rotationType, float rotateSpeed, float moveSpeed, PathData pathData = null)
    {
    }

    private Transform[] blades;
    PigeonCoopToolkit.Effects.Trails.SmoothTrail trail;

    [NonSerialized]
    public bool isDebugMode;

    #region Settings
    [Header("Settings")]
    public float bladeScale = 1.2f;
    public float bladeScaleDown = 0.1f;
    #endregion

    #region Materials
    [Header("Materials")]
    public Material lineMaterial;
    #endregion

    #region Prefabs
    [Header("Prefabs")]
    public GameObject bladePrefab;
    public GameObject trailPrefab;
    #endregion

    private int _bladeCount = 5;

    private Vector2 bladeSize = Vector2.zero;

    /// <summary>
    /// oBladePoints holds each blade's outline around its own centre, and bladePoints holds the
    /// same outlines rotated and moved into the pod's space.
    /// </summary>
    private ShapePoint[][] bladePoints;
    private ShapePoint[][] oBladePoints;
    
    private float _radius;
	private float _unitAngle;

    /// <summary>
    /// The gap left along the orbit between one blade and the next.
    /// </summary>
    public float bladeSpace;

    /// <summary>
    /// Blade i is scaled by bladeScale minus i times bladeScaleDown, so the defaults give 1.2, 1.1,
    /// 1.0, 0.9 and 0.8. Each outline is a closed rectangle of that scaled size. The dashed line
    /// runs from 0.1 to _radius minus 0.2 along x, and the trail sits on the last, smallest blade.
    /// </summary>
    void CreateBlades()
    {
        blades = new Transform[_bladeCount];

        for (int i = 0; i < _bladeCount; i++)
        {
            blades[i] = GameObject.Instantiate(bladePrefab).transform;
            blades[i].localScale = new Vector3(bladeScale - i * bladeScaleDown, bladeScale - i * bladeScaleDown, bladeScale - i * bladeScaleDown);
            blades[i].parent = transform;
        }

        // Dividing by bladeScale takes the first blade's scale back out, giving the size at scale
        // 1.
        bladeSize = blades[0].GetComponent<MeshRenderer>().bounds.size / bladeScale;

        bladePoints = new ShapePoint[_bladeCount][];
        oBladePoints = new ShapePoint[_bladeCount][];

        for (int i = 0; i < _bladeCount; i++)
        {
            float curScale = bladeScale - i * bladeScaleDown;

            oBladePoints[i] = new ShapePoint[5];
            oBladePoints[i][0] = new ShapePoint(-bladeSize.x * 0.5f * curScale, bladeSize.y * 0.5f * curScale, ShapePointType.Normal, 0, false);
            oBladePoints[i][1] = new ShapePoint(bladeSize.x * 0.5f * curScale, bladeSize.y * 0.5f * curScale, ShapePointType.Normal, 1, false);
            oBladePoints[i][2] = new ShapePoint(bladeSize.x * 0.5f * curScale, -bladeSize.y * 0.5f * curScale, ShapePointType.Normal, 2, false);
            oBladePoints[i][3] = new ShapePoint(-bladeSize.x * 0.5f * curScale, -bladeSize.y * 0.5f * curScale, ShapePointType.Normal, 3, false);
            oBladePoints[i][4] = new ShapePoint(-bladeSize.x * 0.5f * curScale, bladeSize.y * 0.5f * curScale, ShapePointType.Normal, 4, false);

            // Cloned so that rewriting bladePoints does not change the array holding the reference
            // outlines.
            bladePoints[i] = (ShapePoint[])oBladePoints[i].Clone();
        }

        VectorLine debugLine = new VectorLine("Dashline", new Vector3[] { new Vector3(0.1f, 0.0f, 0.0f), new Vector3(_radius - 0.2f, 0.0f, 0.0f) }, new Material(lineMaterial), Config.dashlineThickness, LineType.Continuous);
        debugLine.textureScale = 1.0f;
        debugLine.material.color = new Color(1f, 1f, 1f, 0.5f);
		debugLine.Draw3D();
        line = debugLine.vectorObject.transform;
        line.parent = transform;

        trail = GameObject.Instantiate(trailPrefab).GetComponent<SmoothTrail>();
        trail.transform.parent = blades[_bladeCount - 1].transform;
        trail.transform.localPosition = new Vector3(-0.1f, 0, 0);
        trail.Emit = true;

        UpdateBlades();
    }

    float GetBladeScale(int number, int totalCount)
    {
        if (bladeScale - totalCount * bladeScaleDown < bladeScale * 0.3f)
        {
            bladeScaleDown = bladeScale * 0.7f / totalCount;
        }

        return bladeScale - number * bladeScaleDown;
    }

    /// <summary>
    /// Each blade after the first moves further along the orbit by its own scaled width plus
    /// bladeSpace, divided by _unitAngle to get degrees. The offset is signed by the turn
    /// direction. Each blade is set on the circle and turned 90 degrees from the radius so that it
    /// lies along the orbit.
    /// </summary>
    void UpdateBlades()
    {
        float rotationAngle = _rotationAngle % 360.0f;

        //CW = 1, CCW = -1
        float rotateTypeAngle = _rotateType == MoveableRotateType.CW ? 1 : -1;

        float angle = 0;
        for (int i = 0; i < blades.Length; i++)
        {
            if (i > 0)
            {
                angle += rotateTypeAngle * (bladeSize.x * (bladeScale - bladeScaleDown * i) + bladeSpace) / _unitAngle;
            }

            float blAngle = rotationAngle + angle;
			float blAngleRad = blAngle * Mathf.Deg2Rad;
            blades[i].localPosition = new Vector3(Mathf.Cos(blAngleRad) * _radius, Mathf.Sin(blAngleRad) * _radius, 0);
            blades[i].localRotation = Quaternion.Euler(0, 0, blAngle - rotateTypeAngle * 90);
        }

        line.localRotation = Quaternion.Euler(0, 0, rotationAngle);
    }

	/// <summary>
	/// The blades are laid out again on every transform update, so UpdateBladePoints always reads
	/// the latest layout.
	/// </summary>
	protected override void UpdateTransform(float delta)
	{
        transform.localPosition = _position;

        UpdateBlades();
    }

	private Transform line;

	bool isBladePointsDirty;
    /// <summary>
    /// A path moves the pod; otherwise it only rotates, with zero displacement. The outlines are
    /// rebuilt only while moving, and the dirty flag also makes the next collision query rebuild
    /// them.
    /// </summary>
    protected override void UpdateLogic(float delta)
    {
        if (_isMoving)
        {
            if (path != null)
            {
                UpdatePositionByPath(delta, false);
            }
            else
            { 
                UpdateFreeMovementRotation(delta, Vector3.zero, 1.0f);
            }
			
			isBladePointsDirty = true;
            UpdateBladePoints();
        }
    }

    /// <summary>
    /// Works from the blade transforms last placed by UpdateBlades, so the outlines follow whatever
    /// layout that call produced.
    /// </summary>
    void UpdateBladePoints()
    {
        for (int i = 0; i < _bladeCount; i++) {
            for (int j = 0; j < oBladePoints[i].Length; j++) {
                // The outline is rotated by the blade's own angle, and
                // then moved to the centre plus the blade's offset.
                bladePoints[i][j] = ShapePoint.Rotate(oBladePoints[i][j], blades[i].localEulerAngles.z) + new Vector2(_position.x, _position.y) + new Vector2(blades[i].localPosition.x, blades[i].localPosition.y);
            }   
        }
    }
    
    /// <summary>
    /// Only podRadius is used, so blades can reach past the boundary while the pod bounces.
    /// </summary>
    protected override Vector2 GetBoundaryShapeIntersectionVector(Vector2 position, float angle)
	{
		Vector2 retPosOffset = Vector2.zero;
		float t = 0;
		
		iMath.CircleSegmentIntersectionVector(_boundaryShape.shapePoints, true, position, podRadius, ref t, ref retPosOffset);

		return retPosOffset;
	}
	
	/// <summary>
	/// The contact point takes its z from the first blade's world position; when nothing is hit,
	/// its x and y are zero.
	/// </summary>
	public bool IsBladeCollideWithSegment(Vector2 point1, Vector2 point2, out Vector3 collidePoint)
    {
		if (isBladePointsDirty)
		{
			UpdateBladePoints();
			isBladePointsDirty = false;
		}
		
        IntersectionPoint intersection;
        bool collides = GetBladeSegmentIntersectionPoint(point1, point2, out intersection);
        collidePoint = new Vector3(intersection.x, intersection.y, blades[0].position.z);
        return collides;
    }

    /// <summary>
    /// Checks the blades in creation order, edge by edge with the index wrapping, using a tolerance
    /// of 0.1, and returns the first intersection it finds.
    /// </summary>
    public bool GetBladeSegmentIntersectionPoint(Vector2 point1, Vector2 point2, out IntersectionPoint intersection)
    {
        int l = bladePoints.Length;
        for (int i = 0; i < _bladeCount && i < l; ++i)
        {
            int pointCount = bladePoints[i].Length;
            int j = 0;
            for (; j < pointCount; j++)
            {
                ShapePoint point3 = bladePoints[i][j];
                ShapePoint point4 = bladePoints[i][(j + 1) % pointCount];

                if (iMath.SegmentsIntersection(point1, point2, point3, point4, out intersection, 0.1f))
                {
                    return true;
                }
            }
        }

        intersection = IntersectionPoint.zero;
        return false;
    }

    /// <summary>
    /// Runs once. Each blade flies off with its force scaled by a random 1 to 1.4 and its torque by
    /// a random 1 to 1.25. The pod itself takes the exact values and uses its first part as its
    /// model.
    /// </summary>
    public virtual void Kick(Vector3 force, Vector3 torque)
    {
        if (_status != SpearStatus.Kicked)
        {
            _status = SpearStatus.Kicked;
            Detach();

            if (shadow != null)
            {
                shadow.SetActive(false);
            }
			
			this.enabled = false;
			
			foreach (var blade in blades)
			{
				KickPart(blade.gameObject, blade.gameObject, force * UnityEngine.Random.Range(1.0f, 1.4f), torque * UnityEngine.Random.Range(1.0f, 1.25f));
			}
            
            KickPart(gameObject, parts[0], force, torque);
        }
    }

    /// <summary>
    /// Unparents the object, adds a Rigidbody if it has none, applies impulse force and torque, and
    /// attaches a Remover for the model.
    /// </summary>
    void KickPart(GameObject part, GameObject model, Vector3 force, Vector3 torque)
    {
        part.transform.parent = null;
        Rigidbody rigidbody = part.GetComponent<Rigidbody>();
        if (rigidbody == null)
        {
            rigidbody = part.AddComponent<Rigidbody>();
        }
        rigidbody.AddForce(force, ForceMode.Impulse);
        rigidbody.AddTorque(torque, ForceMode.Impulse);
        part.AddComponent<Remover>().model = model;
    }

    /// <summary>
    /// Not guarded by a flag. Each call stops motion, hides the line, stops the trail emitting and
    /// tells the blade controller.
    /// </summary>
    public void Detach()
    {
		this._isMoving = false;
        line.gameObject.SetActive(false);
        trail.Emit = false;

        _gameController.winBladeCtrl.DetachObject(this);
    }
}
