/*
 * UI graphic that covers its rect with its color and cuts a rectangular hole over a target
 * RectTransform, building the mesh itself. The hole corners are kept in _targetMin and _targetMax,
 * and changing them marks the graphic dirty so OnPopulateMesh rebuilds it. In touch mode, raycasts
 * pass through the hole. A click on the mask runs the callback given to SetTargetUI once.
 * SetTargetUI also places a looping hand animation and a tips text under the target.
 */
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 遮罩，用于TUTORIAL引导
/// </summary>
public class TutorialMask : MaskableGraphic, ICanvasRaycastFilter , IPointerClickHandler
{
    [SerializeField]
    private RectTransform _target;

    /// <summary>
    /// 触摸模式，被遮罩挖空的区域响应输入，否则全屏有效输入
    /// </summary>
    public bool isTouchMode;
    private System.Action callback = null;

    private Vector3 _targetMin = Vector3.zero;
    private Vector3 _targetMax = Vector3.zero;

    /// <summary>
    /// 设置遮罩目标控件
    /// </summary>
    /// <param name="target"></param>
    private void _SetTarget(RectTransform target)
    {
        _target = target;
        _RefreshView();
    }

    private void _SetTarget(Vector3 tarMin, Vector3 tarMax)
    {
        // Skips the rebuild when the corners are unchanged. Two zero corners mean no hole, and
        // OnPopulateMesh then draws the plain full quad.
        if (tarMin == _targetMin && tarMax == _targetMax) { return; }
        _targetMin = tarMin;
        _targetMax = tarMax;
        this.SetAllDirty();
    }

    /// <summary>  刷新视图 </summary>
    [ContextMenu("刷新")]
    public void _RefreshView()
    {
        if (null == _target)
        {
            _SetTarget(Vector3.zero, Vector3.zero);
            this.SetAllDirty();
            return;
        }

        // The hole is the target's rect recentered on its anchoredPosition. A 200x100 target at
        // (50, 0) gives corners (-50, -50) and (150, 50), which are used directly as local vertex
        // positions.
        var tarSz = _target.rect;
        tarSz.center = _target.anchoredPosition;
        _SetTarget(tarSz.min, tarSz.max);
    }

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        if (_targetMin == Vector3.zero && _targetMax == Vector3.zero)
        {
            base.OnPopulateMesh(vh);
            return;
        }

        vh.Clear();
        UIVertex ver = UIVertex.simpleVert;
        ver.color = this.color;
        var pivot = rectTransform.pivot;
        var parSz = rectTransform.rect;

        // Outer edges come from the pivot: a 1080x1920 rect with pivot (0.5, 0.5) spans -540 to
        // 540 across and -960 to 960 up.
        var left = -pivot.x * parSz.width;
        var bottom = -pivot.y * parSz.height;
        var right = (1f - pivot.x) * parSz.width;
        var top = (1f - pivot.y) * parSz.height;

        // Vertices 0 to 3 are the outer corners and 4 to 7 the hole corners, both ordered
        // top-left, top-right, bottom-right, bottom-left. The triangle pairs below fill the four
        // strips between them and leave the hole empty.
        ver.position = new Vector3(left, top);
        vh.AddVert(ver);
        ver.position = new Vector3(right, top);
        vh.AddVert(ver);
        ver.position = new Vector3(right, bottom);
        vh.AddVert(ver);
        ver.position = new Vector3(left, bottom);
        vh.AddVert(ver);

        ver.position = new Vector3(_targetMin.x, _targetMax.y);
        vh.AddVert(ver);
        ver.position = new Vector3(_targetMax.x, _targetMax.y);
        vh.AddVert(ver);
        ver.position = new Vector3(_targetMax.x, _targetMin.y);
        vh.AddVert(ver);
        ver.position = new Vector3(_targetMin.x, _targetMin.y);
        vh.AddVert(ver);

        //切割上方
        vh.AddTriangle(4, 0, 1);
        vh.AddTriangle(4, 1, 5);
        //切割右边
        vh.AddTriangle(5, 1, 2);
        vh.AddTriangle(5, 2, 6);
        //切割下面
        vh.AddTriangle(6, 2, 3);
        vh.AddTriangle(6, 3, 7);
        //切割左边
        vh.AddTriangle(7, 3, 0);
        vh.AddTriangle(7, 0, 4);
    }

    #region ICanvasRaycastFilter

    bool ICanvasRaycastFilter.IsRaycastLocationValid(Vector2 screenPos, Camera eventCamera)
    {
        // Returning false makes the raycast skip this graphic at that point. So in touch mode only
        // points inside the target reach what lies beneath; otherwise the whole mask takes the
        // input.
        if (!isTouchMode)
            return true;
        if (null == _target)
            return true;

        return !RectTransformUtility.RectangleContainsScreenPoint(_target, screenPos, eventCamera);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Cleared before running, so one click fires the callback once per SetTargetUI.
        var temp = callback;
        callback = null;
        if (null != temp)
            temp.Invoke();
    }
    #endregion

    //显示指定提示图标
    public void SetTargetUI(RectTransform t, string tips, System.Action callback)
    {
        this.callback = callback;
        var rect = t.rect;
        SetTargetUI(t.position, rect.size, tips, callback, false);
    }

    public void SetTargetUI(Vector3 uiPos, Vector2 size, string tips, System.Action callback,bool isLocalPos)
    {
        this.callback = callback;
        _target.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
        _target.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
        if (isLocalPos)
            _target.anchoredPosition = uiPos;
        else
            _target.position = uiPos;
        _SetTarget(_target);
        // Requires _target to have children named Hand, with an Image, and Tips, with a Text.
        var handObj = _target.Find("Hand");
        var hand = handObj.GetComponent<Image>();
        // The previous sequence uses the hand as its id, so killing it here keeps repeated calls
        // from stacking animations.
        DOTween.Kill(hand);
        var handPos = hand.rectTransform.anchoredPosition;
        handPos.y = -size.y-50;
        hand.rectTransform.anchoredPosition = handPos;

        var txtObj = _target.Find("Tips");
        var txt = txtObj.GetComponent<Text>();
        handPos = hand.rectTransform.anchoredPosition;
        handPos.y = -size.y - 100;
        txt.rectTransform.anchoredPosition = handPos;
        txt.text = tips;

        hand.color = Color.white;

        // The hand starts at y = -size.y - 50, moves to -size.y in 0.5 s, then fades out in 0.5 s,
        // and this repeats endlessly. SetUpdate(true) runs it on unscaled time, and
        // SetAutoKill(false) keeps it alive until the Kill above.
        var s = DOTween.Sequence();
        var tw = hand.rectTransform.DOAnchorPosY(-size.y, 0.5f).SetLoops(-1).SetEase(Ease.InOutSine);
        s.Append(tw);
        var tw2 = hand.DOFade(0, 0.5f);
        s.Append(tw2);
        s.SetLoops(-1).SetAutoKill(false).SetUpdate(true).SetId(hand).Play();
    }
}
