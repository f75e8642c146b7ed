/*
 * Creates the piece cut off a boundary shape and moves it away by hand each frame, without
 * physics, until it leaves the camera view. Init lays it over the parent, builds a Root, X and Z
 * transform chain and hangs the mesh under Z around its center. AddForce starts the coroutine that
 * drives that chain. While the Buddha bonus is active, or when it is used later, the materials
 * become transparent copies faded to half alpha.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using GameLogic;
using Holoville.HOTween;
using miraTo;

public class RemovedShape : DynamicShape
{
    private GameController gameController;
    private BoundaryShape boundaryShape;

    /// <summary>
    /// Set once the transparent copies are in place, so later fades reuse them instead of
    /// rebuilding the materials.
    /// </summary>
    private bool usesTransparentMaterials;
    private const float buddhaAlpha = 0.5f;
    Bounds bounds;

    public Transform root;
    public Transform rootX;
    public Transform rootZ;

    protected override void Awake()
    {
        base.Awake();

        EventManager.OnGameReset += OnGameExit;
        EventManager.OnGameExit += OnGameExit;
    }

    void OnDestroy()
    {
        EventManager.OnGameReset -= OnGameExit;
        EventManager.OnGameExit -= OnGameExit;
    }

    void OnDisable()
    {
        EventManager.OnBonusUsed -= OnBonusUsed;
    }

    /// <summary>
    /// Initializes the instanciated shape class
    /// </summary>
    /// <returns>The init.</returns>
    /// <param name="parentShape">Parent shape.</param>
    /// <param name="points">Points.</param>
    public RemovedShape Init(GameController controller, ShapePoint[] points, BoundaryShape parentShape, MeshCreatorSettings meshSettings, MeshCreator mainMeshCreator)
    {
        gameController = controller;
        boundaryShape = parentShape;

        gameObject.layer = parentShape.gameObject.layer;
        transform.parent = parentShape.transform.parent;
        transform.localPosition = parentShape.transform.localPosition;
        transform.localScale = parentShape.transform.localScale;
        transform.localRotation = parentShape.transform.localRotation;

        Init(points, parentShape.shapeMaterials, meshSettings, mainMeshCreator);

        // Root carries the flight position, X a swinging offset and tilt, and Z the spin; children
        // attached by AddChild also sit under Z and follow all three.
        root = new GameObject("Root").transform;
        root.SetParent(transform);
        rootX = new GameObject("X").transform;
        rootX.SetParent(root);
        rootZ = new GameObject("Z").transform;
        rootZ.SetParent(rootX);

        bounds = GetShapeBounds();
        Vector3 center = GetShapeCenter();
        root.position = center;
        // The bounds are kept relative to the center, so CheckVisiable moves them with Root by
        // adding root.position back.
        bounds.center -= center;
        Transform t = _shape.transform;
        t.SetParent(rootZ);
        // Offsetting the mesh by minus the center makes the X and Z rotations turn it about its
        // own center rather than its pivot.
        t.localPosition = -center;

        // A piece created while the bonus is already running fades at once, since OnBonusUsed only
        // covers bonuses used afterwards.
        if (controller != null && controller.powerUpContoller.activeBonus == BonusType.Buddha)
        {
            ChangeAlpha(buddhaAlpha, 0.25f);
        }

        return this;
    }

    private void OnBonusUsed(Bonus bonus)
    {
        if (bonus.type == BonusType.Buddha)
        {
            ChangeAlpha(buddhaAlpha, 0.25f);
        }
    }

    private void ChangeAlpha(float alpha, float time = 0)
    {
        ChangeMaterialsToTransparent();

        Material[] materials = _shape.GetComponent<Renderer>().materials;
        foreach (Material mat in materials)
        {
            Color color = mat.color;
            color.a = alpha;
            HOTween.To(mat, time, new TweenParms().Prop("color", color));
        }
    }

    private void ChangeMaterialsToTransparent()
    {
        GameRes res = GameLogicMgr.Instance.res;

        if (usesTransparentMaterials)
            return;

        Renderer renderer = _shape.GetComponent<Renderer>();
        Material[] currentMats = renderer.materials;

        Material defaultMaterial = res.GetMaterial("ShapeWood-Transparent");
        Material insideMaterial = res.GetMaterial("ShapeWood_Inside-Transparent");

        int len = currentMats.Length;
        Material[] newMats = new Material[len];

        // Slot 1 gets the inside material and slots 0 and 2 the default one; each is a new
        // instance that keeps the old slot's texture.
        if (len > 0)
        {
            newMats[0] = Instantiate(defaultMaterial);
            newMats[0].mainTexture = currentMats[0].mainTexture;
        }

        if (len > 1)
        {
            newMats[1] = Instantiate(insideMaterial);
            newMats[1].mainTexture = currentMats[1].mainTexture;
        }

        if (len > 2)
        {
            newMats[2] = Instantiate(defaultMaterial);
            newMats[2].mainTexture = currentMats[2].mainTexture;
        }

        renderer.materials = newMats;
        usesTransparentMaterials = true;
    }

    void OnEnable()
    {
        EventManager.OnBonusUsed += OnBonusUsed;
    }

    internal void AddForce(Vector3 splitForce, Vector3 splitTorque)
    {
        StartCoroutine(DoAnimation(splitForce, splitTorque));
    }

    private IEnumerator DoAnimation(Vector3 splitForce, Vector3 splitTorque)
    {
        float Distance = 1f;
        Vector3 p0 = Vector3.up * Distance;
        Vector3 p1 = -p0;
        Vector3 rx = new Vector3(0, 0, 0);
        Vector3 rz = new Vector3(0, 0, 0);
        float dir = (UnityEngine.Random.Range(0, 100) >> 1) == 0 ? 1 : -1;

        while (true)
        {
            // Visibility is tested only once the vertical speed is negative, so the piece is not
            // removed while it is still rising.
            if (splitForce.y < 0)
            {
                if (!CheckVisiable())
                {
                    Destroy(gameObject);
                    yield break;
                }
            }
            yield return null;

            Vector3 p = root.position;
            // The z speed is reset to -0.5 whenever it is not negative, so the piece always drifts
            // toward negative z.
            if (splitForce.z >= 0)
                splitForce.z = -0.5f;

            p += Time.deltaTime * splitForce;
            // Gravity acts on this hand-made velocity at half strength, and the new speed takes
            // effect on the next frame.
            splitForce += Physics.gravity * Time.deltaTime * 0.5f;
            root.position = p;
            rx.x += Time.deltaTime * 50;
            rz.y += Time.deltaTime * dir * 100;

            // Rotating -p0 about the view axis and adding p0 swings X around a point one unit
            // above Root: at 0 degrees the offset is (0,0,0), at 180 it is (0,2,0).
            p1 = Quaternion.AngleAxis(rz.y, Vector3.forward) * -p0;
            rootX.localPosition = p1 + p0;
            rootX.localEulerAngles = rx;
            rootZ.localEulerAngles = rz;
        }
    }

    public void AddChild(Transform t)
    {
        t.SetParent(rootZ);
    }

    private bool CheckVisiable()
    {
        Plane[] planes = GeometryUtility.CalculateFrustumPlanes(GameController.cameraPerspective);
        Bounds b = bounds;
        b.center += root.position;
        return GeometryUtility.TestPlanesAABB(planes, b);
    }

    void OnGameExit()
    {
        Destroy(gameObject);
    }
}
