/*
 * Drives a slashable health bar. Each drop in the remaining fraction cuts the lost span off the
 * UISliceBar as its own quad, launches that quad with a physics impulse and leaves a white glow
 * copy of it in place. The fraction lives in _remainderPercentage. SetPercentageWithSlice lowers
 * it and spawns the pieces, and ResetBar tweens the drawn bar back to full. The background glow
 * follows the fraction and is hidden on stage end or game reset, events it hears only while
 * enabled.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class BambooBar : MonoBehaviour {

    [Header ("血条")]
    public GameObject bar;
    [Header ("背景")]
    public GameObject bg;
    [Header ("背景框")]
    public GameObject bgGlow;
    [Header ("切割的白条材质")]
    private Material _glowMaterial;


    /// <summary>
    /// These four fields are not serialized, so their code defaults always apply whatever the
    /// Inspector shows. slicePower picks a point between each min and max.
    /// </summary>
    [System.NonSerialized]
    [Header("切块冲力")]
    public Vector3 sliceForceMin = new Vector3 (2f,2f);
    [System.NonSerialized]
    public Vector3 sliceForceMax = new Vector3 (4f, 4f);
    [System.NonSerialized]
    public float sliceTorqueMin = -4f;
    [System.NonSerialized]
    public float sliceTorqueMax = 4f;

    [Space(10)]
    public float barOffsetInWorldPoint = 0f;
    public float lastSlashBarOffsetInWorldPoint = 0f;

    public AudioClip percentageNoticeSound;

    [System.NonSerialized]
    public float _percentAnim = 0f;
	
	private static bool m_bFirstSlice = true;

    protected UISliceBar uiHpBar;
    private float _remainderPercentage;
    
    public float remainderPercentage
    {
        get {
            return _remainderPercentage;
        }
    }
    
    private int removedSliceBarCount = 0;

    protected RemovedSliceBar lastRemovedPiece;
    
    protected virtual void Awake() {
        uiHpBar = bar.GetComponent<UISliceBar>();
    }
    
    protected virtual void OnDestroy() {
        UnregisterEvents();
        
        // The material is created with new Material in Start, so it is not freed with the object
        // and must be destroyed here.
        if(_glowMaterial != null)
        {
            Destroy(_glowMaterial);
            _glowMaterial = null;
        }
    }
    protected virtual void Start() {
        soundManager = SoundManager.Instance;
        _glowMaterial = new Material(Shader.Find("Game/SliceBar/White"));
    }
    private SoundManager soundManager;
    private void OnEnable() {
        EventManager.OnStageCompleted += OnStageCompleted;
        EventManager.OnStageFailed    += OnStageFailed;
        EventManager.OnGameReset      += OnGameReset;
    }
    private void OnDisable() {
        UnregisterEvents();
    }
    
    private void UnregisterEvents()
    {
        EventManager.OnStageCompleted -= OnStageCompleted;
        EventManager.OnStageFailed    -= OnStageFailed;
        EventManager.OnGameReset      -= OnGameReset;
    }

    public virtual void Init() {
        uiHpBar.Init();
        InitGlow();
        CheckGlow(1);
    }

    public virtual void ResetBar() {
        // Nothing happens when the bar is already full. Otherwise the tween moves the public
        // _percentAnim field, found by its name string, from the old fraction to 1 in max(1 - old,
        // 0.2) seconds: 0.7 s from 0.3, or 0.2 s from 0.95. Renaming the field breaks the tween.
        if (_remainderPercentage != 1) {
            _percentAnim = _remainderPercentage;
            _remainderPercentage = 1f;
            removedSliceBarCount = 0;
            float time = Mathf.Max ( 1f - _percentAnim, 0.2f);
            
            HOTween.To (this, time, new TweenParms ().Prop ("_percentAnim", 1f).OnUpdate (() => {
                uiHpBar.SetPercent (_percentAnim);
            }));

            HideGlow(false);
        }
    }

    /// <summary>
    /// Corners 2 and 3 and their UVs are read before UpdatePercent and again after it. The quad
    /// therefore spans from the shrunken bar's new edge back to its old edge, which is exactly the
    /// span just lost. Reading only after the update would give a zero-width piece.
    /// </summary>
    protected RemovedSliceBar CreateSlice(float percentage, float slicePower) {
        Vector3[] v0 = new Vector3[4];
        Vector2[] uv0 = new Vector2[4];

        v0[2] = uiHpBar.points[2];
        v0[3] = uiHpBar.points[3];
        uv0[2] = uiHpBar.uv[2];
        uv0[3] = uiHpBar.uv[3];
        uiHpBar.UpdatePercent(percentage);
        v0[0] = uiHpBar.points[3];
        v0[1] = uiHpBar.points[2];
        uv0[0] = uiHpBar.uv[3];
        uv0[1] = uiHpBar.uv[2];

        GameObject go = new GameObject("RemovedSliceBar_" + removedSliceBarCount);
        go.layer  = base.gameObject.layer;
        RemovedSliceBar slice = go.AddComponent<RemovedSliceBar>();
        slice.Init(v0, uv0, uiHpBar.img);
        Transform t = go.transform;
        t.SetParent(base.transform.parent, false);
        t.position = uiHpBar.transform.position;
        t.localScale = uiHpBar.transform.localScale;
        // Mathf.Lerp clamps slicePower to the range zero to one. With the defaults, a power of 0.5
        // gives an impulse of (3, 3) and no torque.
        slice.rigidbody.AddForce(new Vector2(Mathf.Lerp(sliceForceMin.x, sliceForceMax.x, slicePower), Mathf.Lerp(sliceForceMin.y, sliceForceMax.y, slicePower)), ForceMode2D.Impulse);
        slice.rigidbody.AddTorque(Mathf.Lerp(sliceTorqueMin, sliceTorqueMax, slicePower), ForceMode2D.Impulse);
        
        GameObject go2 = new GameObject("RemovedSliceBarGlow_" + removedSliceBarCount);
        go2.layer  = base.gameObject.layer;
        RemovedSliceBarGlow sliceGlow = go2.AddComponent<RemovedSliceBarGlow>();
        sliceGlow.Init(v0, uv0, uiHpBar.img, _glowMaterial);
        Transform t2 = go2.transform;
        t2.SetParent(base.transform.parent, false);
        t2.position = uiHpBar.transform.position;
        t2.localScale = uiHpBar.transform.localScale;
        
        removedSliceBarCount++; 
        return slice;
    }
    
    protected void Enlarge(float percentage) {
    }

    /// <summary>
    /// The glow shows only for fractions in (0, 0.5]. Zero and any value above one half hide it, so
    /// Init's call with 1 starts it hidden.
    /// </summary>
    protected void CheckGlow(float remaingPercentage) {
        if (remaingPercentage <= 0.5f && remaingPercentage > 0) {
            ShowGlow(remaingPercentage);
        } else {
            HideGlow( true);
        }
    }
    private bool isGlowVisible = false;
    private void ShowGlow(float remainingPercentage) {
        Utility.CustomSetActive(bgGlow, true);
        if (isGlowVisible == false) {
            isGlowVisible = true;
        }
    }

    private void HideGlow(bool withAnimation) {
        Utility.CustomSetActive(bgGlow, false);
        if (isGlowVisible == true) {
            isGlowVisible = false;
        }
    }

    private void OnStageCompleted() {
        HideGlow(true);
    }

    private void OnStageFailed() {
        HideGlow(true);
    }

    private void OnGameReset() {
        HideGlow(false);
    }
    
    /// <summary>
    /// Multiplies bgGlow's existing x and y scale by the form's scale divided by a fixed divisor.
    /// Because it multiplies the current scale, each further Init call compounds it.
    /// </summary>
    private void InitGlow()
    {
        GameCore.UI.CUIForm form = GameLogic.UIMgr.Get(GameLogic.UUID.Game).GetView().uiform;
        Vector3 localScale = form.transform.localScale/0.007496f;
        Transform trans = bgGlow.transform;
        localScale *= (Vector2)trans.localScale;
        trans.localScale = localScale;
    }

    public void Reset(float targetPercentage) {
        SetTargetPercentage(targetPercentage, 0.6f);
    }

    public void SetPercentageWithSlice(float p, float slicePower) {
        // bar should be seen always
        if ( p > 0 && p < 0.05f)
        {
            // For example, 0.02 is drawn as 0.05, while zero itself stays zero.
            p = 0.05f;
        }
        
        // same but no need to update
        if (_remainderPercentage == p) {
            return;
        }
        
        _remainderPercentage = p;
        
        // m_bFirstSlice is static and shared by all bars. Until the first delayed piece has been
        // cut, each call defers its piece by a frame, and several calls in that frame each start
        // their own coroutine.
        if (m_bFirstSlice)
        {
            StartCoroutine(DelayCreateSlice(p, slicePower));
            return;
        }
        
        
        CreateSlice(p, slicePower);
        CheckGlow(p);
                
    }

    public IEnumerator DelayCreateSlice(float p, float slicePower)
    {
        yield return 1;
        CreateSlice(p, slicePower);
        CheckGlow(p);
        m_bFirstSlice = false;
    }

    /// <summary>
    /// Only stores the fraction: no piece is cut, no tween runs and nothing is redrawn. The next
    /// SetPercentageWithSlice compares against this stored value.
    /// </summary>
    public void SetTargetPercentage(float percentage, float animDelay = 0f) {
        _remainderPercentage = percentage;
    }

    public bool ShouldSaveMe() {
        return _remainderPercentage < 0.5f;
    }
}
