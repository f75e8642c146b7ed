/*
 * Wraps a Transform of particle systems as a slash effect. The constructor records each system's
 * base start sizes. Init places the effect in UI space over a world point, scales and rotates the
 * particles by slash length and angle, plays them, and hides the object after 1.5 s or when the
 * game resets.
 */
using UnityEngine;
using System.Collections;

using miraTo;

using Object = UnityEngine.Object;
using GameCore.UI;
using GameLogic;
using Holoville.HOTween;

public class SlashRay
{
    [SerializeField]
    SlashType _type;
    public SlashType type { get { return _type; } }

    protected float angle;
    [System.NonSerialized]
    public float z;

    public GameObject gameObject { get { return trans ? trans.gameObject : null; } }

    Transform trans;
    public Transform transform { get { return trans; } }

    public class ParticleParam
    {
        public ParticleSystem particle;
        public float startSizeX;
        public float startSizeY;
    }

    ParticleParam[] param;

    protected Vector2 scale = Vector2.one;
    public Vector2 minScale = new Vector2(0.5f, 0.5f);
    public Vector2 maxScale = new Vector2(0f, 0f);
    public Vector2 scaleFacor = new Vector2(0.25f, 0.25f);

    /// <summary>
    /// Base sizes are recorded once, so each Init scales from the originals instead of compounding
    /// earlier scaling.
    /// </summary>
    public SlashRay(SlashType type, Transform t)
    {
        this.trans = t;
        _type = type;
        var particles = t.GetComponentsInChildren<ParticleSystem>();
        this.param = new ParticleParam[particles.Length];
        for (int i = 0; i < particles.Length; i++)
        {
            ParticleParam p = new ParticleParam();
            ParticleSystem particle = particles[i];
            ParticleSystem.MainModule main = particle.main;
            p.particle = particle;
            p.startSizeX = main.startSizeXMultiplier;
            p.startSizeY = main.startSizeYMultiplier;
            this.param[i] = p;
        }
    }

    ~SlashRay()
    {
        UnsubscribeEvent();
    }

    protected virtual void SubscribeEvent()
    {
        EventManager.OnGameReset += Discard;
    }
    protected virtual void UnsubscribeEvent()
    {
        EventManager.OnGameReset -= Discard;
    }

    public void Init(Vector3 wordPos, float length, float rad)
    {
        SubscribeEvent();
        var ctrl = UIMgr.Get(GameLogic.UUID.Game) as GameLogic.GameCtrl;
        CUIForm uiform = ctrl.view.uiform;

        // Projects the world point through the main camera into local coordinates of the game UI
        // form's rect, using the form's camera.
        Vector2 pos = CUIUtils.World_To_UGUI_LocalPoint(Camera.main, uiform.GetCamera(), wordPos, uiform.transform as RectTransform);
        transform.localPosition = pos;

        // Clear, Simulate and Play act on the first system with children included.
        param[0].particle.Clear(true);
        // Width follows length / 7 and height is that value clamped to [0.3, 1]. E.g. length 3.5
        // gives 0.5 and 0.5, length 14 gives 2 and 1, and length 1 gives about 0.143 and 0.3.
        float scaleX = length / 7f;
        float scaleY = Mathf.Clamp(scaleX, 0.3f, 1f);

        for (int i = 0; i < param.Length; i++)
        {
            ParticleParam p = param[i];
            ParticleSystem.MainModule main = p.particle.main;
            main.startRotationZ = rad;
            main.startSizeX = p.startSizeX * scaleX;
            main.startSizeY = p.startSizeY * scaleY;
        }
        Utility.CustomSetActive(gameObject, true);
        // Simulating zero seconds with restart set rewinds the effect before Play.
        param[0].particle.Simulate(0f, true, true);
        param[0].particle.Play(true);

        // The coroutine runs on the active GameController because this class is not a
        // MonoBehaviour.
        GameController.active.StartCoroutine(OnSlashAnimDidFinish(1.5f));
    }

    protected Vector3 GetPosition(Vector2 point1, Vector2 point2)
    {
        return new Vector3((point1.x + point2.x) * 0.5f, (point1.y + point2.y) * 0.5f, z);
    }

    /// <summary>
    /// Angle of the vector from point2 to point1, measured against the +x axis by iMath.Angle2D.
    /// </summary>
    protected static float GetAngle(Vector2 point1, Vector2 point2)
    {
        return iMath.Angle2D(1f, 0f, point1.x - point2.x, point1.y - point2.y);
    }

    IEnumerator OnSlashAnimDidFinish(float delay)
    {
        yield return new WaitForSeconds(delay);
        Discard();
    }

    void Discard()
    {
        // The gameObject getter returns null when the transform is missing or destroyed, so both
        // the timer and the reset event stop here.
        if (gameObject == null) return;
        gameObject.SetActive(false);
    }
}
