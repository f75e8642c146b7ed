/*
 * Draws a two-point line with Vectrosity at a fixed z offset from a shape's z, then blinks it by
 * switching its material's alpha and finally hides its GameObject. The constructor creates the
 * line once, and each Warning call reuses it for a new segment.
 */
using UnityEngine;
using Vectrosity;
using Holoville.HOTween;

using miraTo;

public class SlashDashline
{
    VectorLine line;
    GameObject _gameObject;
    public GameObject gameObject { get { return _gameObject; } }

    Vector3[] linePoints = new Vector3[2];

    Material _material;

    const float zOffset = 0.15f;
    const float cutRatio = 0.075f;

    public SlashDashline(float shapeZ, Material lineMaterial)
    {
        // Both points get z = shapeZ - 0.15, and only x and y change afterwards.
        linePoints[0].z = linePoints[1].z = shapeZ - zOffset;

        line = new VectorLine("Slash Dashline", linePoints, lineMaterial, Config.dashlineThickness, LineType.Continuous);
        line.textureScale = 1f;

        _gameObject = line.vectorObject;
        _material = _gameObject.GetComponent<Renderer>().material;
    }

    public void Warning(Vector2 point1, Vector2 point2)
    {
        // The transform is reset so the points are drawn exactly as given.
        Transform t = line.vectorObject.transform;
        t.localPosition = Vector3.zero;
        t.localScale = Vector3.one;
        t.rotation = Quaternion.identity;

        // Both ends are pulled inward by cutRatio, e.g. points (0,0) and (2,0) become (0.075,0)
        // and (1.925,0).
        Vector2 offset = (point2 - point1).normalized * cutRatio;
        linePoints[0].x = point1.x + offset.x;
        linePoints[0].y = point1.y + offset.y;
        linePoints[1].x = point2.x - offset.x;
        linePoints[1].y = point2.y - offset.y;

        line.Draw3D();
        PlayWarningAnimation();
    }

    /// <summary>
    /// Zero-duration tweens act as instant switches: opaque, wait 0.035 s, transparent, wait 0.035
    /// s, repeated 8 times for about 0.56 s. The sequence carries the game tween id, and on
    /// completion the line is hidden.
    /// </summary>
    void PlayWarningAnimation()
    {
        TweenParms parms;
        SequenceParms sequenceParms;
        Tweener tween1, tween2;
        Sequence sequence;
        float s = 0.035f;

        parms = new TweenParms();
        parms.Prop("color", new Color(1f, 1f, 1f, 1f));
        tween1 = HOTween.To(_material, 0f, parms);

        parms = new TweenParms();
        parms.Prop("color", new Color(1f, 1f, 1f, 0f));
        tween2 = HOTween.To(_material, 0f, parms);

        sequenceParms = new SequenceParms();
        sequenceParms.IntId(Config.tweenIdGame);
        sequenceParms.OnComplete(OnAnimationDidFinish);
        sequence = new Sequence(sequenceParms);
        sequence.Append(tween1);
        sequence.AppendInterval(s);
        sequence.Append(tween2);
        sequence.AppendInterval(s);
        sequence.loops = 8;
        sequence.loopType = LoopType.Restart;
        sequence.Play();
    }

    void OnAnimationDidFinish()
    {
        _gameObject.SetActive(false);
    }
}
