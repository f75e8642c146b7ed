/*
 * Renders a sprite as one textured quad built in Awake and sways it indefinitely. A looping yoyo
 * HOTween tween moves _animRatio between 0 and 1. On each update, two corner vertices of one face
 * are offset from their rest positions. face chooses the pair: Top shifts the upper corners
 * sideways and lifts them, while Left and Right shift a side pair vertically and push it
 * horizontally. Enabling the component resumes its tween, and disabling pauses it.
 */
using UnityEngine;
using miraTo;
using Holoville.HOTween;

[RequireComponent(typeof(MeshRenderer), typeof(MeshFilter))]
public class Plant : MonoBehaviour
{
    [Header("Sprite")]
    public Vector2 pivot = new Vector2(0.5f, 0.5f);
    public Sprite sprite;
    [Header("Sprite")]
    private Vector3 center;
    private Vector3[] oPoints;
    private Vector3[] points;

    [Header("Animation")]
    public PlantAnimFace face;

    public float animDurationMin = 1.25f;
    public float animDurationMax = 1.75f;

    public float skewAmount = 0.1f;
    public float scaleAmount = 0.1f;
    private int animSign = 1;

    [System.NonSerialized]
    public float _animRatio;

    private int i1;
    private int i2;

    private MeshFilter meshFilter;
    private MeshRenderer meshRenderer;
    private MeshBuilder meshBuilder;

    void Awake()
    {
        meshFilter = GetComponent<MeshFilter>();
        meshRenderer = GetComponent<MeshRenderer>();

        CreateMesh();

        // Rest positions. Every update offsets from these, so motion never accumulates between
        // frames.
        oPoints = new Vector3[points.Length];
        for (int i = 0; i < points.Length; ++i)
        {
            oPoints[i] = points[i];
        }

        // Corners follow CreateMesh order: 0 bottom-left, 1 top-left, 2 top-right, 3 bottom-right.
        // If face matches none of these branches, both indices stay 0.
        if (face == PlantAnimFace.Top)
        {
            i1 = 1;
            i2 = 2;
        }
        else if (face == PlantAnimFace.Right)
        {
            i1 = 3;
            i2 = 2;
        }
        else if (face == PlantAnimFace.Left)
        {
            i1 = 0;
            i2 = 1;
        }
    }

    void Start()
    {
        PlayAnimation();
    }

    void CreateMesh()
    {
        Texture2D texture = sprite.texture;

        bool haveMips = texture.mipmapCount > 1;

        // With mipmaps, UVs are divided by iMath.NextPOT of each dimension instead of the raw
        // texture size.
        float textureWidth = haveMips ? iMath.NextPOT(texture.width) : texture.width;
        float textureHeight = haveMips ? iMath.NextPOT(texture.height) : texture.height;

        float x = sprite.rect.x;
        float y = sprite.rect.y;
        float width = sprite.rect.width;
        float height = sprite.rect.height;

        Vector2[] uvs = new Vector2[4];
        // Example: rect x 64 and width 128 on a 256-wide texture give u from 0.25 to 0.75.
        uvs[0].x = x / textureWidth;
        uvs[0].y = y / textureHeight;
        uvs[1].x = uvs[0].x;
        uvs[1].y = (y + height) / textureHeight;
        uvs[2].x = (x + width) / textureWidth;
        uvs[2].y = uvs[1].y;
        uvs[3].x = uvs[2].x;
        uvs[3].y = uvs[0].y;

        Vector2 size = new Vector2(width*Config.pixelToPointRatio, height*Config.pixelToPointRatio);

        meshRenderer.material.mainTexture = sprite.texture;

        meshBuilder = new MeshBuilder();

        // The pivot shifts the quad's origin. With size 2x4 and pivot (0.5, 0.5), the bottom-left
        // corner lands at (-1, -2), centring the quad.
        center = new Vector3((-size.x) * pivot.x, (-size.y) * pivot.y, 0);

        points = new Vector3[4];
        points[0] = center;
        points[1] = new Vector3(center.x, center.y + size.y, 0);
        points[2] = new Vector3(center.x + size.x, center.y + size.y, 0);
        points[3] = new Vector3(center.x + size.x, center.y, 0);

        MeshTools.BuildQuad(meshBuilder, points[0], points[1], points[2], points[3], uvs[0], uvs[1], uvs[2], uvs[3]);

        meshFilter.sharedMesh = meshBuilder.CreateMesh();
    }

    void PlayAnimation()
    {
        // Each plant picks a random sway direction.
        animSign = (Random.Range(0, 2) != 0) ? 1 : -1;
        HOTween.To(this, Random.Range(animDurationMin, animDurationMax), new TweenParms().Prop("_animRatio", 1f).Ease(EaseType.EaseInOutSine).OnUpdate(OnAnimUpdate).Loops(-1, LoopType.Yoyo));
    }

    void OnAnimUpdate()
    {
        // Maps _animRatio 0..1 to -1..1. Example: 0.25 with sign 1 gives -0.5, so skew is
        // -0.5×skewAmount and scale is 0.5×scaleAmount. Scale peaks at both ends of the swing and
        // is zero in the middle.
        float newAmount = (_animRatio * 2 - 1) * animSign;
        float skew = skewAmount * newAmount;
        float scale = scaleAmount * Mathf.Abs(newAmount);

        if (face == PlantAnimFace.Top)
        {
            points[i1].x = oPoints[i1].x + skew;
            points[i2].x = oPoints[i2].x + skew;

            points[i1].y = oPoints[i1].y + scale;
            points[i2].y = oPoints[i2].y + scale;
        }
        else
        {
            points[i1].y = oPoints[i1].y + skew;
            points[i2].y = oPoints[i2].y + skew;

            points[i1].x = oPoints[i1].x + scale;
            points[i2].x = oPoints[i2].x + scale;
        }
        // Assigning through mesh rather than sharedMesh gives this renderer its own mesh copy on
        // first access, so the built shared mesh is not altered.
        meshFilter.mesh.vertices = points;
    }

    void OnEnable()
    {
        HOTween.Play((object)this);
    }

    void OnDisable()
    {
        HOTween.Pause(this);
    }
}
