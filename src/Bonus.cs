/*
 * Runs one throwable bonus pickup from launch to removal. Throw places and shrinks it, grows it to
 * full size over 0.5 s, starts CoTranslate to fly it along a gravity arc, and gives it a random
 * spin that Update applies each frame. Update removes the bonus as missed once it falls below the
 * screen. A touch on it calls Use, which stops the motion, plays the select effect and reports the
 * catch; the effect's tween then ends in Discard. Init must run before a miss or a catch, because
 * both callbacks are invoked directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HedgehogTeam.EasyTouch;
using GameLogic;
using DG.Tweening;

public class Bonus : MonoBehaviour
{
    [System.NonSerialized]
    public bool isActive = true;

    /// <summary>
    /// A field initializer, so it is read once when the component is created and keeps that camera
    /// afterwards.
    /// </summary>
    Camera cam = GameController.cameraPerspective;

    Renderer modelRenderer;
    Collider collider;

    Vector3 position;

    Vector3 startRotation;

    /// <summary>
    /// Spin in degrees per second about each local axis of the model; it stays zero until Throw
    /// picks values.
    /// </summary>
    Vector3 rotationSpeed = Vector3.zero;
    /// <summary>
    /// With these defaults the x range is -25 to -60, so the x spin is always negative, while y and
    /// z get a random sign in Throw.
    /// </summary>
    public Vector3 minRotationSpeed = new Vector3(-25.0f, 20.0f, 20.0f);
    public Vector3 maxRotationSpeed = new Vector3(-60.0f, 50.0f, 50.0f);

    /// <summary>
    /// Set by a successful Use; it stops the off-screen miss check in Update and ignores any later
    /// touches.
    /// </summary>
    bool isSelected;
    /// <summary>
    /// While set, Update skips the miss check, so a tutorial bonus is not removed when it leaves
    /// the screen.
    /// </summary>
    bool isBonusTouchTutorialEnabled;
    bool isBonusTouchReminderEnabled;

    /// <summary>
    /// Created by RemindBonusTouch and destroyed in Discard.
    /// </summary>
    Transform reminderHand;

    [Header("类型")]
    public BonusType type;

    [Header("Rotation Animation")]
    public bool rotationAnimSwapXY;

    [Header("模型")]
    public Transform model;


    /// <summary>
    /// Both are assigned only by Init.
    /// </summary>
    Action<Bonus> onBonusCought;
    Action<Bonus> onBonusMissed;

    /// <summary>
    /// Handle to the running CoTranslate; it is set to null wherever the coroutine is stopped, so
    /// stopping it more than once does nothing.
    /// </summary>
    Coroutine coTranslate;

    /// <summary>
    /// Created lazily by ShowTouchAnim as a child of the bonus and reused on later throws.
    /// </summary>
    public GameObject touchTipFx;
    /// <summary>
    /// Created lazily without a parent, so it can stay visible after Discard deactivates the bonus.
    /// </summary>
    [System.NonSerialized]
    public GameObject selectFx;


    void Awake()
    {
        // The model needs a Renderer, because Update reads its bounds height.
        modelRenderer = model.GetComponent<Renderer>();
        collider = GetComponent<Collider>();
        startRotation = model.localEulerAngles;
    }

    void OnEnable()
    {
        // Touch and reset handlers are attached only while the object is enabled, so a deactivated
        // pooled bonus ignores touches.
        SubscribeEvent();
    }

    void OnDisable()
    {
        UnsubscribeEvent();
    }

    void OnDestroy()
    {
        // Removing a handler that is not attached does nothing, so running this after OnDisable is
        // harmless.
        UnsubscribeEvent();
    }



    protected virtual void SubscribeEvent()
    {
        EasyTouch.On_TouchStart += On_TouchStart;
        // A game reset discards every enabled bonus in the same way as a miss, but without calling
        // the missed callback.
        EventManager.OnGameReset += Discard;
    }

    protected virtual void UnsubscribeEvent()
    {
        EasyTouch.On_TouchStart -= On_TouchStart;
        EventManager.OnGameReset -= Discard;
    }



    void Update()
    {
        float deltaTime = Time.deltaTime;

        // The spin continues while the select animation plays, because it runs before the
        // selection check.
        model.Rotate(rotationSpeed * deltaTime, Space.Self);

        if (!isSelected && !isBonusTouchTutorialEnabled)
        {
            if (isBonusTouchReminderEnabled && reminderHand != null)
            {
                // The hand is tilted -35 degrees when the bonus is right of world x = 0 and +35
                // degrees when it is left of or on it.
                float p = transform.position.x > 0.0f ? -35.0f : 35.0f;
                reminderHand.localRotation = Quaternion.Euler(0.0f, 0.0f, p);
            }

            // Bonus Removal Step

            position = transform.position;
            // The test point is raised by the model's full bounds height, so the bonus is removed
            // only after that higher point has left the screen.
            position.y += modelRenderer.bounds.size.y;

            // Screen y of 0 is the bottom edge, so a negative value means the point is below the
            // visible area.
            float y = cam.WorldToScreenPoint(position).y;
            if (y < 0)
            {
                // Missed deactivates the object, so Update stops running after this.
                Missed();
            }
        }
    }

    public void Throw(Vector3 position, Vector3 force)
    {
        // The touch hint is shown before the bonus moves, so it appears at the launch point.
        ShowTouchAnim();

        transform.position = position;

        // Force

        coTranslate = StartCoroutine(CoTranslate(force));

        // Scale

        transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
        // The id groups this tween with other game tweens, so DOTween can kill or pause them
        // together by that id.
        transform.DOScale(Vector3.one, 0.5f).SetId(miraTo.Config.tweenIdGame).SetUpdate(UpdateType.Normal).Play();

        // Rotation

        rotationSpeed.x = UnityEngine.Random.Range(minRotationSpeed.x, maxRotationSpeed.x);
        // Random.Range(0, 2) on ints returns 0 or 1, so each sign is a coin flip. For example, a
        // roll of 40 with a 1 gives a y spin of -40.
        rotationSpeed.y = UnityEngine.Random.Range(minRotationSpeed.y, maxRotationSpeed.y) * (UnityEngine.Random.Range(0, 2) == 0 ? 1 : -1);
        rotationSpeed.z = UnityEngine.Random.Range(minRotationSpeed.z, maxRotationSpeed.z) * (UnityEngine.Random.Range(0, 2) == 0 ? 1 : -1);

        // The swap moves the always-negative component onto y, for models whose spin axis is
        // turned.
        if (rotationAnimSwapXY)
        {
            float t = rotationSpeed.x;
            rotationSpeed.x = rotationSpeed.y;
            rotationSpeed.y = t;
        }
    }

    IEnumerator CoTranslate(Vector3 force)
    {
        while (true)
        {
            // The yield comes first, so the first move happens on the next frame, after Throw has
            // set the position.
            yield return null;

            Vector3 pos = transform.position;

            // Each frame moves the position by the current velocity and then adds half of gravity
            // to the velocity. With gravity (0, -9.81, 0), y velocity falls by about 4.9 units per
            // second each second. The loop never ends on its own; Use, Discard or ResetAll must
            // stop it.
            pos += Time.deltaTime * force;
            force += Physics.gravity * Time.deltaTime * 0.5f;

            transform.position = pos;
        }
    }

    public void BonusTouchTutorialEnabled()
    {
        isBonusTouchTutorialEnabled = true;
    }

    public void Init(Action<Bonus> onBonusCought, Action<Bonus> onBonusMissed)
    {
        this.onBonusCought = onBonusCought;
        this.onBonusMissed = onBonusMissed;
    }

    void Missed()
    {
        // The callback runs before Discard, while the bonus is still active and placed.
        onBonusMissed(this);
        Discard();
    }

    /// <summary>
    /// Ends a bonus in three ways: as the miss path, as the game-reset handler, and as the
    /// completion of the select shrink tween. Deactivating it fires OnDisable, which removes its
    /// event handlers.
    /// </summary>
    void Discard()
    {
        if (coTranslate != null)
        {
            StopCoroutine(coTranslate);
            coTranslate = null;
        }

        gameObject.SetActive(false);

        if (reminderHand != null)
        {
            Destroy(reminderHand.gameObject);
            reminderHand = null;
        }
    }

    public void DisableRingAnimation()
    {
    }

    /// <summary>
    /// Prepares a pooled bonus for another throw. It leaves activation and spin to the caller and
    /// to Throw.
    /// </summary>
    public void ResetAll()
    {
        isActive = true;
        isSelected = false;
        isBonusTouchTutorialEnabled = false;
        isBonusTouchReminderEnabled = false;

        collider.enabled = true;

        transform.localScale = Vector3.one;

        Utility.CustomSetActive(selectFx, false);

        if (coTranslate != null)
        {
            StopCoroutine(coTranslate);
            coTranslate = null;
        }
    }

    /// <summary>
    /// Returns None whenever Enum.Parse throws, for example on a null, empty or unknown name.
    /// Matching is case-sensitive.
    /// </summary>
    public static BonusType GetType(string type)
    {
        BonusType bonusType = BonusType.None;

        try
        {
            bonusType = (BonusType)Enum.Parse(typeof(BonusType), type);
            return bonusType;
        }
        catch (Exception)
        {
            return bonusType;
        }
    }

    private void On_TouchStart(Gesture gesture)
    {
        // Every enabled bonus receives every touch, so the picked-object comparison limits the
        // action to the bonus that was touched.
        if (isActive && !isSelected && gesture.GetCurrentPickedObject() == this.gameObject)
        {
            Use();
        }
    }

    /// <summary>
    /// Does the same as Use, but without the tutorial check.
    /// </summary>
    public void Use2()
    {
        isSelected = true;
        collider.enabled = false;

        if (coTranslate != null)
        {
            StopCoroutine(coTranslate);
            coTranslate = null;
        }

        ShowSelectAnim();

        onBonusCought(this);
    }

    public void Use()
    {
        // Until a saved "Tutorial_Bonus" key exists, a Buddha bonus in level 13 ignores Use and
        // stays in flight.
        if (!PlayerPrefs.HasKey("Tutorial_Bonus") &&
            GameController.active.levelData.levelID == 13 &&
            (type == BonusType.Buddha) 
            )
            return;

        isSelected = true;
        // The collider is disabled so that later picks cannot hit this bonus during its select
        // animation.
        collider.enabled = false;

        if (coTranslate != null)
        {
            StopCoroutine(coTranslate);
            coTranslate = null;
        }

        ShowSelectAnim();
        

        onBonusCought(this);
    }

    public void RemindBonusTouch()
    {
        GameRes res = GameLogicMgr.Instance.res;

        // The flag is set even when the prefab is missing; the tilt code in Update then does
        // nothing, because it checks reminderHand.
        isBonusTouchReminderEnabled = true;

        {
            GameObject prefab = res.GetPrefab("Bonus Reminder Hand");
            if (prefab != null)
            {
                reminderHand = (Instantiate(prefab) as GameObject).transform;
                reminderHand.parent = transform;
                reminderHand.localPosition = Vector3.zero;
                reminderHand.localScale = Vector3.one;
                // The hand prefab must have an Animator, because its "Start" trigger is set with
                // no null check.
                reminderHand.GetComponent<Animator>().SetTrigger("Start");
            }
        }
    }

    public void ShowTouchAnim()
    {
        if (touchTipFx == null)
        {
            GameObject instanceObject = GameObject.Instantiate(GameLogicMgr.Instance.res.GetPrefab("Bonus Show Animation"));
            touchTipFx = instanceObject;
            Transform tr = instanceObject.transform;
            // Passing false keeps the prefab's local values under the new parent; the next lines
            // then place it exactly on the bonus.
            tr.SetParent(this.transform, false);
            tr.position = this.transform.position;
            tr.localScale = Vector3.one;
            tr.localRotation = Quaternion.identity;
        }

        Utility.CustomSetActive(touchTipFx, true);
    }

    void ShowSelectAnim()
    {
        // The touch hint is hidden first, so the hint and the select effect never show together.
        Utility.CustomSetActive(touchTipFx, false);

        if (selectFx == null)
        {
            GameObject instanceObject = GameObject.Instantiate(GameLogicMgr.Instance.res.GetPrefab("Bonus Select Animation"));
            selectFx = instanceObject;
            Transform tr = instanceObject.transform;
            tr.localScale = Vector3.one;
            tr.localRotation = Quaternion.identity;
        }

        // selectFx has no parent, so it is moved to the bonus on every selection.
        selectFx.transform.position = this.transform.position;
        Utility.CustomSetActive(selectFx, true);

        // Both scale targets are fixed at call time, so a bonus at scale 1 grows to 1.3 over 0.15
        // s and then returns to 1 over 0.15 s.
        Tweener s1 = this.transform.DOScale(this.transform.localScale * 1.3f, 0.15f);
        // Discard runs at 0.3 s, when this tween completes. The sequence keeps going for another
        // 0.25 s, and only after that does it hide selectFx, at 0.55 s in total.
        Tweener s2 = this.transform.DOScale(this.transform.localScale, 0.15f).OnComplete(Discard);


        var seq = DOTween.Sequence().SetId(miraTo.Config.tweenIdGame).SetUpdate(UpdateType.Normal).OnComplete(() => 
        {
            Utility.CustomSetActive(selectFx, false);
        });

        seq.Append(s1);
        seq.Append(s2);

        seq.AppendInterval(0.25f);

        seq.Play();
    }

}
