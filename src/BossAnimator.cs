/*
 * Animates a boss made of UI images by swapping sprites by damage state, which runs from 0 at full
 * health to 3, the dead state. Hit turns the remaining health fraction into a state. During a 1.5
 * s attack the hits are queued, and when StopAttackMode ends the attack only the last one is
 * applied. While idle, Update counts down to a random eye animation that lasts 0.3 s, and
 * OnIdleAnimationDidFinish then schedules the next one. The sprite swaps for hits also play
 * throttled hit sounds or a random defeat sound.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class BossAnimator : MonoBehaviour
{
    #region Enum

    enum BaseAnimationType
    {
        Idle,
        Hit,
        Dead
    }

    enum IdleAnimationType
    {
        None,
        EyesClose,
        EyesLeft,
        EyesRight
    }

    #endregion

    #region Serializable

    [Header("Spirtes")]
    public Sprite[] body;
    public Sprite[] hits;
    public Sprite[] heads;
    public Sprite[] eyesClosed;
    public Sprite[] eyesLeft;
    public Sprite[] eyesRight;
    public Sprite[] attacks;

    [Header("Sounds")]
    public AudioClip[] soundHits;
    public AudioClip[] soundDefeats;

    [Header("Linked Objects")]
    public Image headRenderer;
    public Image eyesRenderer;
    public Image bodyRenderer;

    #endregion

    public GameSoundManager soundManager { get { return GameController.active.soundManager; } }

    /// <summary>
    /// The damage level, used as an index into the sprite arrays; heads and attacks need an entry
    /// for every state they are indexed with.
    /// </summary>
    int state;
    /// <summary>
    /// The health fraction from the last hit applied, starting at 1.0.
    /// </summary>
    float lastHitPointPercent = 1.0f;

    /// <summary>
    /// Seconds until the next idle animation. The countdown runs only when the boss is idle, not
    /// attacking, and not already playing an idle animation.
    /// </summary>
    float nextIdleAnimTime;

    bool isAttackMode;

    BaseAnimationType baseAnimType;
    IdleAnimationType idleAnimType;
    IdleAnimationType nextIdleAnimType;

    // Interactives
    int bossHitIndex;
    /// <summary>
    /// Used to play hit sounds no more than once every 0.1 s.
    /// </summary>
    float lastBossHitTime;

    /// <summary>
    /// Hits that arrive during attack mode; StopAttackMode applies the last one and clears the
    /// rest.
    /// </summary>
    List<float> hitList = new List<float>(4);

    // Settings
    const int maxState = 3;

    // Advance

    public void ResetAll()
    {
        // Returns the boss to full health and idle, and schedules a fresh idle animation. heads[0]
        // and body[0] must exist.
        state = 0;
        lastHitPointPercent = 1.0f;

        isAttackMode = false;
        hitList.Clear();

        ResetIdleAnimation();
        ResetBaseAnimation();
        SetNextIdleAnimation();

        headRenderer.sprite = heads[0];
        bodyRenderer.sprite = body[0];
    }

    void Awake()
    {
        headRenderer.sprite = heads[0];
        bodyRenderer.sprite = body[0];
    }

    void Start()
    {
        SetNextIdleAnimation();
    }

    void Update()
    {
        if (!isAttackMode)
        {
            if (baseAnimType == BaseAnimationType.Idle)
            {
                if (idleAnimType == IdleAnimationType.None)
                {
                    float deltaTime = Time.deltaTime;

                    nextIdleAnimTime -= deltaTime;

                    if (nextIdleAnimTime < 0.0f)
                    {
                        PlayRandomIdleAnim();
                    }
                }
            }
        }
    }

    void PlayRandomIdleAnim()
    {
        // The eye sprite changes only when the array has an entry for the current state; otherwise
        // the previous eye sprite stays.
        Utility.CustomSetActive(eyesRenderer.gameObject, true);

        idleAnimType = nextIdleAnimType;

        if (idleAnimType == IdleAnimationType.EyesClose)
        {
            if (eyesClosed.Length > state)
            {
                eyesRenderer.sprite = eyesClosed[state];
            }
        }
        else if (idleAnimType == IdleAnimationType.EyesLeft)
        {
            if (eyesLeft.Length > state)
            {
                eyesRenderer.sprite = eyesLeft[state];
            }
        }
        else if (idleAnimType == IdleAnimationType.EyesRight)
        {
            if (eyesRight.Length > state)
            {
                eyesRenderer.sprite = eyesRight[state];
            }
        }

        StartCoroutine(OnIdleAnimationDidFinish());
    }

    IEnumerator OnIdleAnimationDidFinish()
    {
        // The eye pose is held for 0.3 s. A boss that died in the meantime gets nothing scheduled.
        yield return new WaitForSeconds(0.3f);

        if (baseAnimType == BaseAnimationType.Dead)
        {
            yield break;
        }

        if (idleAnimType == IdleAnimationType.EyesClose)
        {
            // Half the time, a closed-eyes animation is followed by another closed-eyes animation.
            if (UnityEngine.Random.Range(0, 2) == 1)
            {
                baseAnimType = BaseAnimationType.Idle;

                nextIdleAnimTime = UnityEngine.Random.Range(0.5f, 0.1f);
                nextIdleAnimType = IdleAnimationType.EyesClose;
            }
            else
            {
                SetNextIdleAnimation();
            }
        }
        else
        {
            SetNextIdleAnimation();
        }

        // Cleared last, so Update starts the countdown again only after the next animation is
        // chosen.
        idleAnimType = IdleAnimationType.None;
    }

    void SetNextIdleAnimation()
    {
        baseAnimType = BaseAnimationType.Idle;

        nextIdleAnimTime = UnityEngine.Random.Range(0.5f, 1.5f);
        // IdleAnimationType has 4 names, so Random.Range(1, 4) on ints gives 1 to 3 and never
        // picks None.
        nextIdleAnimType = (IdleAnimationType)(UnityEngine.Random.Range(1, Enum.GetNames(typeof(IdleAnimationType)).Length));
    }

    void ResetIdleAnimation()
    {
        if (idleAnimType != IdleAnimationType.None)
        {
            idleAnimType = IdleAnimationType.None;
        }
    }

    public void StartAttackMode(bool once = false)
    {
        if (!isAttackMode && (baseAnimType != BaseAnimationType.Dead))
        {
            isAttackMode = true;

            // The state is clamped to the last attack sprite; for example, state 3 with three
            // attack sprites uses index 2.
            if (state >= attacks.Length)
            {
                state = (attacks.Length - 1);
            }

            Utility.CustomSetActive(eyesRenderer.gameObject, false);
            headRenderer.sprite = attacks[state];

            // The attack ends by itself after 1.5 s, through OnAttackAnimDidFinish.
            StartCoroutine(OnAttackAnimDidFinish());
        }
    }

    public void StopAttackMode()
    {
        if (isAttackMode)
        {
            isAttackMode = false;
            headRenderer.sprite = heads[state];

            if (baseAnimType != BaseAnimationType.Dead)
            {
                if (hitList.Count == 0)
                {
                    SetNextIdleAnimation();
                }
                else
                {
                    int lastElemIndex = (hitList.Count - 1);
                    // Only the newest fraction is applied, since it reflects the current health.
                    Hit(hitList[lastElemIndex]);
                    hitList.Clear();
                }
            }
        }
    }

    IEnumerator OnAttackAnimDidFinish()
    {
        yield return new WaitForSeconds(1.5f);
        StopAttackMode();
    }

    public void Hit(float hitPointPercent)
    {
        if (baseAnimType != BaseAnimationType.Dead)
        {
            if (isAttackMode)
            {
                hitList.Add(hitPointPercent);
            }
            else
            {
                ResetIdleAnimation();

                // The state is floor((1 - fraction) * 3). For example, 1.0 gives 0, 0.5 gives 1,
                // 0.3 gives 2 and 0.0 gives 3, which equals maxState and means Dead. This method
                // does not change any sprite; OnChangeHitSprite does that.
                float newState = (1.0f - hitPointPercent) / (1 / 3.0f);
                state = (int)newState;

                if (state < maxState)
                {
                    baseAnimType = BaseAnimationType.Hit;
                }
                else
                {
                    baseAnimType = BaseAnimationType.Dead;
                }

                float changedRatio = (lastHitPointPercent - hitPointPercent) / hitPointPercent;

                lastHitPointPercent = hitPointPercent;
            }
        }
    }

    public void Heal(float healPercent)
    {
        if (baseAnimType != BaseAnimationType.Dead)
        {
            ResetIdleAnimation();

            // Uses the same mapping as Hit. Unlike Hit, it swaps the sprites right away, and only
            // the body index is clamped.
            float newState = (1.0f - healPercent) / (1 / 3.0f);
            state = (int)newState;

            headRenderer.sprite = (isAttackMode) ? attacks[state] : heads[state];
            bodyRenderer.sprite = body[Mathf.Min(state, body.Length - 1)];
        }
    }

    void OnChangeHitSprite()
    {
        // Both indices are clamped, so the dead state 3 uses the last hit and body sprites when
        // fewer than four exist.
        headRenderer.sprite = hits[Mathf.Min(state, hits.Length - 1)];
        bodyRenderer.sprite = body[Mathf.Min(state, body.Length - 1)];

        if (soundManager != null)
        {
            if (baseAnimType == BaseAnimationType.Hit)
            {
                PlayHitSound();
            }
            else if (baseAnimType == BaseAnimationType.Dead)
            {
                PlayDefeatSound();
            }
        }
    }

    void OnBackHeadSprite()
    {
        headRenderer.sprite = heads[state];
    }

    void OnHitAnimationDidFinish()
    {
        // Idle scheduling resumes after a hit only if the boss is still alive.
        if (baseAnimType != BaseAnimationType.Dead)
        {
            SetNextIdleAnimation();
        }
    }

    #region Private Methods

    void ResetBaseAnimation()
    {
        BaseAnimationType t = baseAnimType;
        baseAnimType = BaseAnimationType.Idle;
    }

    /// <summary>
    /// The index is raised before the clip plays and wraps to 0 at the array length. With three
    /// clips the order is 1, 2, 0, 1, and so on.
    /// </summary>
    void PlayHitSound()
    {
        float now = Time.time;

        if (now - lastBossHitTime > 0.1f)
        {
            // Sound

            bossHitIndex++;
            if (bossHitIndex == soundHits.Length)
            {
                bossHitIndex = 0;
            }

            soundManager.Play(soundHits[bossHitIndex], 0.5f);

            // Ready for Next

            lastBossHitTime = now;
        }
    }

    void PlayDefeatSound()
    {
        // Random.Range on ints excludes the upper bound, so every defeat clip can be picked.
        soundManager.Play(soundDefeats[UnityEngine.Random.Range(0, soundDefeats.Length)], 1.0f);
    }

    #endregion
}
