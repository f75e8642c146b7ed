/*
 * Draws a red two-point line under this asset and places a label just past its end. The line's
 * material alpha follows the child sprites whenever the base class changes alpha.
 */
using UnityEngine;
using Vectrosity;
using Holoville.HOTween;

/// <summary>
/// 历练新手引导 - 错误的切割引导线
/// </summary>
public class TutorialWrongSlashAsset : TutorialAsset
{
    [Header("Linked Objects")]
    public GameObject labelContainer;       // 中央文本颜色会偏红


    [Header("Mateials")]
    public Material dashlineMaterial;       // 红色虚线

    // 虚线(错误的切割引导线)
    private VectorLine dashline = null;
    private Vector3[] dashlinePoints = null;


    protected override void Awake()
    {
        // Drawn before base.Awake because that call runs the UpdateAlpha override, which reads
        // dashline's material.
        Draw(new Vector2(-1.52f, 0), new Vector2(1.45f, 0));

        base.Awake();

        // append override settings
        _assetAnimShowTime = 1;
        _assetDuration = -1;
    }

    public void Draw(Vector2 startPoint, Vector2 endPoint)
    {
        // The direction from end to start, scaled to 0.3; the label subtracts it from the end
        // point. For example, (-1.52,0) to (1.45,0) puts the label at (1.75,0).
        Vector2 startToEndNormal = (startPoint - endPoint).normalized * 0.3f;

        // Dashline
        dashlinePoints = new Vector3[2]
        {
			startPoint,
			endPoint
        };
        // A new Material copy lets this line's alpha change without touching the shared
        // dashlineMaterial.
        dashline = new VectorLine("Slash Dashline", dashlinePoints, new Material(dashlineMaterial), miraTo.Config.dashlineThickness, LineType.Continuous);
        dashline.layer = LayerMask.NameToLayer(miraTo.Config.layerNameUI);
        dashline.textureScale = 1f;
        dashline.material.color = new Color(0.88235295f, 0, 0);       // #E10000
        dashline.Draw3D();
        dashline.vectorObject.transform.parent = this.transform;


        // Center Label
        labelContainer.transform.localPosition = endPoint - (Vector2)startToEndNormal;
    }


    protected override void UpdateAlpha(float alpha, float time, bool withAnimation = true, bool silence = false)
    {
        base.UpdateAlpha(alpha, time, withAnimation, silence);

        // The line's tween has no OnComplete, so the status still settles through the child
        // sprites alone.
        Color color = dashline.material.color;
        color.a = alpha;
        if (withAnimation == true)
        {
			HOTween.To(dashline.material, time, new TweenParms().Prop("color", color));
        }
        else
        {
            dashline.material.color = color;
        }
    }
}
