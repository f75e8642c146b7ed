/*
 * Switches an Image between a circle and a rectangle mask material and writes the cut-out position
 * and size into that material's shader properties, moving a target RectTransform to the same spot
 * and size.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 对UI设置动态裁剪的mask
/// </summary>
public class UIMask_Touch : MonoBehaviour
{
    public enum enType
    {
        Circle,
        Rectangle
    }

    public enType type = enType.Circle;
    public RectTransform _target;
    public Material _matCircle;
    public Material _matRectangle;

    Image imgSelf;

    /// <summary>
    /// imgSelf is cached here, so SetType and the SetMask methods only work after Awake has run.
    /// </summary>
    void Awake()
    {

        imgSelf = GetComponent<Image>();

        SetType(type);
    }

    public void SetType(enType t)
    {
        this.type = t;
        switch (t)
        {
            case enType.Circle:
                imgSelf.material = _matCircle;
                break;
            case enType.Rectangle:
                imgSelf.material = _matRectangle;
                break;
        }
    }

    /// <summary>
    /// 设置圆形镂空
    /// </summary>
    public void SetMaskCircle(Vector2 uiPos, float radius)
    {
        SetType(enType.Circle);
        _matCircle.SetVector("_MaskPos", uiPos);
        _matCircle.SetFloat("_MaskRadius", radius);

        _target.anchoredPosition = uiPos;
        // The target spans the circle's diameter, so radius 50 gives a 100 by 100 rect.
        _target.sizeDelta = new Vector2(radius * 2, radius * 2);
    }

    /// <summary>
    /// 设置矩形镂空
    /// </summary>
    public void SetMaskRectangle(Vector2 uiPos, Vector2 size)
    {
        SetType(enType.Rectangle);
        _matRectangle.SetVector("_MaskPos", uiPos);
        _matRectangle.SetVector("_MaskSize", size);

        _target.anchoredPosition = uiPos;
        _target.sizeDelta = size;
    }

}
