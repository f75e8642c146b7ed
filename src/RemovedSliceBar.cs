/*
 * Draws one flying piece cut from a health bar. The mesh effect replaces the Image's geometry with
 * a single quad built from the points and UVs handed to Init. Init also adds the Rigidbody2D that
 * the caller pushes, so rigidbody is null before Init. In Start, a DOTween fade to clear white
 * begins after 0.3 s and destroys the object when done, fading an attached ribbon alongside it. A
 * game reset destroys the piece at once.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[RequireComponent(typeof(Image))]
public class RemovedSliceBar : BaseMeshEffect {
    [System.NonSerialized]
    public Vector3[] points;
    [System.NonSerialized]
    public Vector2[] uv;
    private Image ribbon;

    private Tweener[] tweeners;

    private Rigidbody2D _rigidbody;
    public Rigidbody2D rigidbody {
        get
        {
            return _rigidbody;
        }
    }

    private Image _img;
    private Image img {
        get {
            if (_img == null) {
                _img = base.GetComponent<Image>();
            }
            return _img;
        }
    }

    /// <summary>
    /// points must hold four corners in order, and triangles 0-1-2 and 2-3-0 cover the quad. Until
    /// Init sets points, the mesh is left untouched.
    /// </summary>
    public override void ModifyMesh(VertexHelper vh)
    {
        if (points == null) {
            return;
        }

        Color32 color32 = img.color;
        vh.Clear();
        vh.AddVert(points[0], color32, uv[0]);
        vh.AddVert(points[1], color32, uv[1]);
        vh.AddVert(points[2], color32, uv[2]);
        vh.AddVert(points[3], color32, uv[3]);
        vh.AddTriangle(0, 1, 2);
        vh.AddTriangle(2, 3, 0);
    }

    protected override void Start()
    {
        base.Start();

        // The ribbon must be attached before Start runs to be faded; one attached later is never
        // tweened.
        tweeners = new Tweener[ribbon ? 2 : 1];
        tweeners[0] = img.DOColor(new Color(1, 1, 1, 0), 1.25f).SetId(miraTo.Config.tweenIdGame).SetDelay(0.3f).SetUpdate(UpdateType.Normal).OnComplete(DestroyGameObject);

        if (ribbon != null) {
            tweeners[1] = ribbon.DOColor(new Color(1, 1, 1, 0), 1.24f).SetId(miraTo.Config.tweenIdGame).SetDelay(0.3f).SetUpdate(UpdateType.Normal);
        }
    }

    protected override void OnEnable() {
        base.OnEnable();
        EventManager.OnGameReset += DestroyGameObject;
    }

    protected override void OnDisable() {
        base.OnDisable();
        UnregisterEvents();
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        UnregisterEvents();

        KillHOTween();
    }

    private void UnregisterEvents() {
        EventManager.OnGameReset -= DestroyGameObject;
    }

    public void Init(Vector3[] points, Vector2[] uv, Image img) {
        this.points = points;
        this.uv = uv;
        this.img.sprite = img.sprite;
        // This img is the parameter, so the source bar's image, not this one, is marked for a mesh
        // rebuild.
        img.SetVerticesDirty();

        _rigidbody = gameObject.AddComponent<Rigidbody2D>();
    }

    public void AttachRibbon(Transform aRibbon) {
        ribbon = aRibbon.GetComponent<Image>();
        aRibbon.SetParent(transform, true);
    }

    private void DestroyGameObject() {
        Destroy(gameObject);
    }

    private void KillHOTween() {
        if (tweeners != null) {
            foreach (Tweener t in tweeners) {
                // Passing false kills the tween without completing it, so OnComplete is not called
                // during destruction.
                DOTween.Kill(t, false);
            }
            tweeners = null;
        }
    }
}
