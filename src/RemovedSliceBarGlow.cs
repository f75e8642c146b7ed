/*
 * Draws a white glowing copy of a cut bar piece with the same quad geometry, using the shared
 * material passed to Init. It has no rigidbody, so it stays where the cut happened. In Start its
 * alpha jumps to 0.75, and a HOTween fade to zero over 0.7 s, after a 0.075 s delay, destroys the
 * object. A game reset destroys it at once.
 */
using UnityEngine;
using UnityEngine.UI;
using Holoville.HOTween;

[RequireComponent(typeof(Image))]
public class RemovedSliceBarGlow : BaseMeshEffect {
    private float startAlpha = 0.75f;
    private Holoville.HOTween.Tweener tweener;

    [System.NonSerialized]
    public Vector3[] points;
    [System.NonSerialized]
    public Vector2[] uv;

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
    /// Builds the same four-corner quad as RemovedSliceBar. It is skipped until Init supplies
    /// points.
    /// </summary>
    public override void ModifyMesh(VertexHelper vh) {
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

    public void Init(Vector3[] points, Vector2[] uv, Image img, Material mat) {
        this.points = points;
        this.uv = uv;
        this.img.sprite = img.sprite;

        // The material belongs to the creating bar, which destroys it; this object only references
        // it.
        this.img.material = mat;
        this.img.color = Color.white;
        img.SetVerticesDirty();
    }

    protected override void OnEnable() {
        EventManager.OnGameReset += DestroyGameObject;
    }

    protected override void OnDisable() {
        UnregisterEvents();
    }

    protected override void OnDestroy() {
        UnregisterEvents();
        KillHOTween();
    }

    private void UnregisterEvents() {
        EventManager.OnGameReset -= DestroyGameObject;
    }

    protected override void Start() {
        base.Start();

        Color c0 = img.color;
        c0.a = startAlpha;

        Color c1 = img.color;
        c1.a = 0f;

        img.color = c0;

        // HOTween sets the Image's color property by name on each step, so only alpha changes,
        // from c0's 0.75 to c1's 0.
        tweener = HOTween.To(img, 0.7f, new TweenParms().IntId(miraTo.Config.tweenIdGame).Prop("color", c1).Delay(0.075f).UpdateType(UpdateType.Update).OnComplete(DestroyGameObject));
    }

    private void DestroyGameObject() {
        Destroy(gameObject);
    }

    private void KillHOTween() {
        if (tweener != null) {
            HOTween.Kill(tweener);
            tweener = null;
        }
    }
}
