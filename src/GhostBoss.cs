/*
 * A boss star that beeps while warning, then fades its icon and shadow out and back in, over and
 * over, through its skill phase. SkillStar's cycle calls the DoEnter overrides. Entering skill
 * stops the inner core with StartExplodeAnim as the callback, and that method turns ghosting on.
 * From then on, UpdateSkill flips the visibility every cfg.flashFrequency seconds. Show runs one
 * alpha tween, and each step of it starts colour tweens on both materials. All of these tweens are
 * tagged with this object, so a single DOTween.Kill cancels them. Returning to idle fades the star
 * back in and plays an effect at its position.
 */
using DG.Tweening;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;
using GameLogic;

public class GhostBoss : SkillStar
{
    private AudioClip soundBeep;
    private AudioClip soundExplode;
    private GameObject objWarn;
    private float lastBeepTime;
    private CGhostStar cfg;
    private GameObject objRoot;

    private float m_ghostTick = 0;
    private bool m_isGhost = false;
    private bool m_isGhostOn = false;
    private Color m_color = Color.white;

    private Material m_iconMat;
    private Material m_shadowMat;
    private float animDuration = 0.5f;

    public override void SetCfg(CShapeObject cfg)
    {
        base.SetCfg(cfg);
        this.cfg = cfg as CGhostStar;
        GameRes res = Singleton<GameLogicMgr>.Instance.res;
        soundBeep = res.GetAudio("boss_warn");
        soundExplode = res.GetAudio("boss_skill");
        objRoot = transform.Find("Root").gameObject;
        m_ghostTick = 0;
        if (m_iconMat == null)
        {
            // Renderer.material gives each renderer its own material instance, so the fades change
            // only this star. Both materials are fetched once and reused on later SetCfg calls.
            m_iconMat = transform.Find("Root/Icon").GetComponent<MeshRenderer>().material;
            m_shadowMat = transform.Find("Root/Shadow").GetComponent<SpriteRenderer>().material;
        }

        // This caps each fade at a third of the flash period: a flashFrequency of 0.9 gives 0.3,
        // while 3 leaves it at 0.5. The cap can only ever lower animDuration.
        if (animDuration > this.cfg.flashFrequency / 3)
        {
            animDuration = this.cfg.flashFrequency / 3;
        }
    }

    protected override void UpdateSkill(float delta)
    {
        base.UpdateSkill(delta);
        switch (state)
        {
            case enState.warn:
                if (Time.time - lastBeepTime > 0.1f)
                {
                    lastBeepTime = Time.time;
                    _soundManager.Play(soundBeep);
                }
                break;

            case enState.skill:
                if (m_isGhost)
                {
                    m_ghostTick += delta;
                    // The tick resets to 0 instead of subtracting the period, so any time past
                    // flashFrequency is dropped.
                    if (m_ghostTick >= cfg.flashFrequency)
                    {
                        m_ghostTick = 0;
                        // StartExplodeAnim fades the star out and leaves m_isGhostOn true, so the
                        // first flip fades it back in and each later flip alternates.
                        Show(m_isGhostOn);
                        m_isGhostOn = !m_isGhostOn;
                    }
                }
                break;
        }
    }

    protected override void DoEnterWarn()
    {
        base.DoEnterWarn();
        ShowBeepingFx(true);
    }

    protected override void DoEnterSkill()
    {
        base.DoEnterSkill();

        _SetInnerCoreSpeedFactor(0, 1, StartExplodeAnim);

        Transform fx = GameLogic.EffectTools.Play3D("fx_boss_ghost_cx", 3);
        var p = fx.position;
        var p1 = transform.position;
        // The effect takes the star's x and y but keeps its own z.
        p1.z = p.z;
        fx.position = p1;
    }

    protected override void DoEnterIdle()
    {
        base.DoEnterIdle();
        DOTween.Kill(this);
        Show(true);
        Transform fx = GameLogic.EffectTools.Play3D("fx_boss_ghost_xs", 3);
        var p = fx.position;
        var p1 = transform.position;
        p1.z = p.z;
        fx.position = p1;
    }

    private void StartExplodeAnim()
    {
        m_isGhost = true;
        m_ghostTick = 0;
        m_isGhostOn = false;
        GameHelper.Game.Shake(0.125f, 0.75f);
        _soundManager.Play(soundExplode);

        _SetInnerCoreSpeedFactor(1, 1);
        ShowBeepingFx(false);
        m_isGhostOn = true;
        Show(false);
    }
    private void Show(bool isOn)
    {
        float value = 1;
        // Any fade still running is cancelled, so the new one starts from the alpha snapped just
        // below.
        DOTween.Kill(this);

        if (isOn)
        {
            m_color.a = 0;
            value = 1;
        }
        else
        {
            m_color.a = 1;
            value = 0;
        }

        DOTween.To(() => m_color.a, (float v) =>
        {
            m_color.a = v;
            // Each update of the alpha tween starts a new 0.5-second colour tween on the material
            // toward the current m_color.
            m_iconMat.DOColor(m_color, "_Color", 0.5f).SetEase(Ease.InOutCubic).SetId(this).Play();
            m_shadowMat.DOColor(m_color, "_Color", 0.5f).SetEase(Ease.InOutCubic).SetId(this).Play();
        }, value, animDuration).SetId(this).Play();
    }

    private void ShowBeepingFx(bool isOn)
    {
        if (objWarn == null)
        {
            GameObject warn = Singleton<GameLogicMgr>.Instance.res.GetPrefab("Doom Star Beeping");
            if (warn != null)
            {
                objWarn = Instantiate(warn) as GameObject;
                Transform _transform = objWarn.transform;
                _transform.SetParent(transform);
                _transform.localPosition = Vector3.zero;
            }
        }

        Utility.CustomSetActive(objWarn, isOn);
    }
}
