/*
 * Carries out booster requests against the active GameController's PowerUpController and keeps the
 * per-level state they need. UseBooster dispatches on the type, counts successful bombs, and
 * raises EventManager.BoosterUsed on success. Thunderbolt takes two steps: a successful use
 * subscribes handlers for slicing and stage-end events, any of which cancels it, while the confirm
 * callback confirms it and unsubscribes. Game events update the counters that button checks read,
 * and OnGameLateReset clears them. Tuning values live in static fields that all instances share.
 */
using UnityEngine;
using System.Collections.Generic;
using GameLogic;

public class BoosterController
{
    public static int extraSlashCount = 3;
    public static float extraBambooPercent = 0.05f;
    public static float dragonBreathObstacleFireBreakTime;

    public static int extraSwordCount = 5;

    public static bool extraSwordAllowsResumeLevel = false;
    public static bool extraSwordFistTimeIsFree = false;
    public static int extraSwordFreeOfferDismissCount = 0;

    public static bool saveMeFistTimeIsFree = false;
    public static int saveMeFreeOfferDismissCount = 0;


    private LevelStats levelStats;

    private bool willBoosterPurchaseOk;
    /// <summary>
    /// A pending purchase: when the popup layer hides and the flag is set, this booster is used and
    /// both fields are cleared.
    /// </summary>
    private BoosterType willBoosterPurchase;

    private bool isSmokeBombTutorialCompleted;

    /// <summary>
    /// Counts only bombs whose power-up call succeeded; OnReset sets it back to zero.
    /// </summary>
    private int bombUseCountInLevel;
    /// <summary>
    /// The number of objects reported as burning, raised and lowered by fire-status events.
    /// </summary>
    private int burningObjectFireCount;

    /// <summary>
    /// A value of 0 or less means bombs are unlimited in a level; InitGame sets it to 0.
    /// </summary>
    private int settingsMaxBombUseCountInLevel;
    /// <summary>
    /// At least this many explodable stars must exist for the bomb check to pass.
    /// </summary>
    private int settingsBombNeededMinStarCount;
    /// <summary>
    /// With a value of 1, the shield check trips as soon as one shield is active.
    /// </summary>
    private int settingsMaxShieldUseCountSameTime;

    private static BoosterType[] preBoosterDisplayOrder = new BoosterType[]
    {
        BoosterType.Shield,
        BoosterType.ExtraSlash,
        BoosterType.ExtraBamboo,
    };

    /// <summary>
    /// Reads GameController.active on every access, so it always follows the controller that is
    /// active at that moment.
    /// </summary>
    public GameController gameController
    {
        get
        {
            return GameController.active;
        }
    }

    public PowerUpController powerUpController
    {
        get
        {
            return GameController.active.powerUpContoller;
        }
    }

    /// <summary>
    /// Must run before any button check, because it sets the limits those checks compare against.
    /// </summary>
    public void InitGame()
    {
        settingsMaxBombUseCountInLevel = 0;
        settingsBombNeededMinStarCount = 2;
        settingsMaxShieldUseCountSameTime = 1;

        // Set to true here, so boss smoke always enables dragon breath.
        isSmokeBombTutorialCompleted = true;

        InitBoosterSettings();
    }

    public void StartGame()
    {
        // Booster

        levelStats = gameController.levelStats;
    }

    private void InitBoosterSettings()
    {
    }

    /// <summary>
    /// Always returns an empty list and BoosterType.None.
    /// </summary>
    public void GetBoosters(out List<BoosterType> boosters, out BoosterType nowUnlocked)
    {
        boosters = new List<BoosterType>();
        nowUnlocked = BoosterType.None;
    }

    public static List<BoosterType> GetPreBoosters()
    {
        List<BoosterType> boosters = new List<BoosterType>();

        return boosters;
    }

    // Process Booster

    public bool UseBooster(BoosterType type, bool isTutorialMode = false)
    {
        // ok stays false unless a case's power-up call reports success. Only a successful use
        // reaches the bookkeeping and the BoosterUsed event.
        bool ok = false;

        switch (type)
        {
            case BoosterType.Shield:
                ok = powerUpController.AddShieldPowerUp(false, false);
                break;

            case BoosterType.Bomb:
                ok = powerUpController.UseBombPowerUp(false);
                if (ok)
                {
                    bombUseCountInLevel++;
                }
                break;

            case BoosterType.Thunderbolt:
                // The power-up call runs before the tutorial test, so in tutorial mode the
                // thunderbolt still starts. ok stays false there, though, and no cancel handlers
                // are attached.
                if (powerUpController.UseThunderboltPowerUp() && !isTutorialMode)
                {
                    // Attaches the handlers that cancel a pending thunderbolt when a shape is
                    // sliced or a stage or level ends.
                    ShowThunderboltConfirmPopup();
                    ok = true;
                }
                break;

            case BoosterType.PowerSlash:
                ok = powerUpController.UsePowerSlashPowerUp(false);
                break;

            case BoosterType.DragonBreath:
                ok = powerUpController.UseDragonBreathPowerUp();
                break;

            case BoosterType.Buddha:
                powerUpController.UseBuddhaPowerUp(false);
                break;
        }

        if (ok)
        {
            // Tutorial uses skip BoosterUsed but still raise the global event.
            if (!isTutorialMode)
            {
                BoosterUsed(type, 1);
            }

            EventManager.BoosterUsed(type);
        }

        return ok;
    }

    private void CancelThunderbolt()
    {
        // The power-up is cancelled before the handlers are removed. Removing handlers that are
        // not attached does nothing, so a repeated cancel is harmless.
        powerUpController.CancelThunderboltPowerUp();
        CloseThunderboltConfirmPopup();
    }

    private bool UseExtraSlashBooster()
    {
        return UseExtraSlashBooster(false, Vector3.zero);
    }

    /// <summary>
    /// The pre-booster path. Passing false for dropItemCount uses the extra slash without calling
    /// BoosterUsed.
    /// </summary>
    public bool UseExtraSlashPreBooster(Vector3 slashCounterPosition, bool dropItemCount = true)
    {
        return UseExtraSlashBooster(true, slashCounterPosition, dropItemCount);
    }

    private bool UseExtraSlashBooster(bool isPreBooster, Vector3 slashCounterPosition, bool dropItemCount = true)
    {
        bool ok = powerUpController.UseExtraSlashPowerUp(isPreBooster, slashCounterPosition);
        if (ok && dropItemCount)
        {
            BoosterUsed(BoosterType.ExtraSlash, 1);
        }

        return ok;
    }

    private void OnStageFailed()
    {
        CancelThunderbolt();
    }

    private void OnStageCompleted()
    {
        CancelThunderbolt();
    }

    private void OnLevelCompleted()
    {
        CancelThunderbolt();
    }

    private void ShowThunderboltConfirmPopup(bool isTutorialMode = false)
    {
        // Each of these four handlers leads to CancelThunderbolt, which removes them again, so the
        // first such event ends the pending thunderbolt.
        EventManager.OnShapeSliced += OnShapeSliced;
        EventManager.OnStageFailed += OnStageFailed;
        EventManager.OnStageCompleted += OnStageCompleted;
        EventManager.OnLevelCompleted += OnLevelCompleted;
    }

    private void CloseThunderboltConfirmPopup()
    {
        EventManager.OnShapeSliced -= OnShapeSliced;
        EventManager.OnStageFailed -= OnStageFailed;
        EventManager.OnStageCompleted -= OnStageCompleted;
        EventManager.OnLevelCompleted -= OnLevelCompleted;
    }

    private void ShowPurchasePopup(BoosterType type)
    {
    }


    private void BoosterUsed(BoosterType type, int amount)
    {
    }

    private void UpdateBombButton()
    {
        // The check passes when there is no limit or the limit is not yet reached. For example,
        // with a limit of 3 and 2 bombs used it goes on to the star count; with 3 used it stops.
        if (settingsMaxBombUseCountInLevel <= 0 ||
            bombUseCountInLevel < settingsMaxBombUseCountInLevel)
        {
            int bombableStarCount = gameController.starCtrl.explodableStarCount;
            // With the default minimum of 2, one star falls into the first branch and two or more
            // fall into the second.
            if (bombableStarCount < settingsBombNeededMinStarCount)
            {
            }
            else
            {
            }
        }
    }

    private void UpdateThunderboltButton()
    {
        int rmObsCount = gameController.removeableIronObjectCount;
        if (rmObsCount <= 0)
        {
        }
    }

    private void UpdatePowerSlashButton()
    {
        if (gameController.sliceableIronObjectCount <= 0)
        {
        }
        else
        {
            // 127 is half of the full alpha of 255, chosen while power slash is the active
            // booster.
            int tempAlpha = powerUpController.activeBooster == BoosterType.PowerSlash ? 127 : 255;
        }
    }

    private void UpdateShieldButton()
    {
        // A limit of 0 turns the shield cap off.
        if (settingsMaxShieldUseCountSameTime > 0)
        {
            int count = powerUpController.shieldCount;
            if (count >= settingsMaxShieldUseCountSameTime)
            {
            }
        }
    }

    private void UpdateButtonsStatus()
    {
        UpdateBombButton();
        UpdateThunderboltButton();
        UpdatePowerSlashButton();
        UpdateShieldButton();
    }

    private void SetDragonBreathEnabled(bool enabled)
    {
    }

    // Button Callbacks
    public void OnConfirmPopupOkButtonPressed(BoosterType boosterType, bool isTutorialMode)
    {
        // Only thunderbolt has a confirm step; confirming records the use outside tutorials and
        // removes the cancel handlers.
        if (boosterType == BoosterType.Thunderbolt)
        {
            powerUpController.ConfirmThunderboltPowerUpSelection();
            if (!isTutorialMode)
            {
                BoosterUsed(BoosterType.Thunderbolt, 1);
            }

            CloseThunderboltConfirmPopup();
        }
    }

    public void OnConfirmPopupCancelButtonPressed(BoosterType type)
    {
        CancelConfirmPopup(type);
    }

    public void CancelConfirmPopup(BoosterType type)
    {
        if (type == BoosterType.Thunderbolt)
        {
            // Cancelling applies only to thunderbolt; other types pass through with no effect.
            CancelThunderbolt();
        }
    }


    // System Events

    private void OnStageReady()
    {
        // Runs all four button checks once the stage is ready.
        UpdateButtonsStatus();
    }

    private void OnExplodableStarCountChanged()
    {
        UpdateBombButton();
    }

    private void OnSliceableIronObjectCountChanged()
    {
        UpdatePowerSlashButton();
    }

    private void OnRemoveableIronObjectCountChanged()
    {
        UpdateThunderboltButton();
    }

    private void OnBossSmokeStart()
    {
        // Smoke enables dragon breath only after the smoke-bomb tutorial; InitGame marks that
        // tutorial as done.
        if (isSmokeBombTutorialCompleted)
        {
            SetDragonBreathEnabled(true);
        }
    }

    private void OnBossSmokeEnd()
    {
        SetDragonBreathEnabled(false);
    }

    private void OnObjectFireStatusChanged(MoveableObject obj, bool fireStatus)
    {
        // Dragon breath is enabled only when the burning count goes from 0 to 1. For example, two
        // objects catching fire enable it once and leave the count at 2. Lowering the count never
        // disables it here.
        if (fireStatus && (burningObjectFireCount == 0))
        {
            SetDragonBreathEnabled(true);
        }
        
        burningObjectFireCount += (fireStatus ? 1 : -1);
    }

    public void OnPowerSlashPowerUpStart()
    {
    }

    public void OnPowerSlashPowerUpDidFinished()
    {
    }

    private void OnShapeSliced(float slicePercentage)
    {
        // Any slice cancels a pending thunderbolt, whatever the slice percentage.
        CancelThunderbolt();
    }

    private void OnShieldCountChanged(int count)
    {
        UpdateShieldButton();
    }

    private void OnPopupLayerInvisible()
    {
        if (willBoosterPurchaseOk && willBoosterPurchase != BoosterType.None)
        {
            // Runs with isTutorialMode false, so a successful use is recorded as usual.
            UseBooster(willBoosterPurchase);

            willBoosterPurchaseOk = false;
            willBoosterPurchase = BoosterType.None;
        }
    }

    private void OnReset()
    {
        // Clears the per-level counters and any pending purchase on a late game reset.
        bombUseCountInLevel = 0;
        burningObjectFireCount = 0;

        willBoosterPurchase = BoosterType.None;
        willBoosterPurchaseOk = false;
    }

    // Event Registration

    void OnEnable()
    {
        // UnregisterEvents removes the same handlers. The thunderbolt handlers are added and
        // removed separately, by the popup methods.
        EventManager.OnStageReady += OnStageReady;
        EventManager.OnGameLateReset += OnReset;

        EventManager.OnExplodableStarCountChanged += OnExplodableStarCountChanged;

        EventManager.OnSliceableIronObjectCountChanged += OnSliceableIronObjectCountChanged;

        EventManager.OnRemoveableIronObjectCountChanged += OnRemoveableIronObjectCountChanged;

        EventManager.OnBossSmokeStart += OnBossSmokeStart;
        EventManager.OnBossSmokeEnd += OnBossSmokeEnd;

        EventManager.OnObjectActionFireStatusChanged += OnObjectFireStatusChanged;

        EventManager.OnShieldCountChanged += OnShieldCountChanged;

        EventManager.OnPopupLayerInvisible += OnPopupLayerInvisible;
    }

    void OnDisable()
    {
        // Both OnDisable and OnDestroy unregister; removing a handler that is not attached does
        // nothing, so doing it twice is harmless.
        UnregisterEvents();
    }

    void OnDestroy()
    {
        UnregisterEvents();
    }

    void UnregisterEvents()
    {
        EventManager.OnStageReady -= OnStageReady;
        EventManager.OnGameLateReset -= OnReset;

        EventManager.OnExplodableStarCountChanged -= OnExplodableStarCountChanged;

        EventManager.OnSliceableIronObjectCountChanged -= OnSliceableIronObjectCountChanged;

        EventManager.OnRemoveableIronObjectCountChanged -= OnRemoveableIronObjectCountChanged;

        EventManager.OnBossSmokeStart -= OnBossSmokeStart;
        EventManager.OnBossSmokeEnd -= OnBossSmokeEnd;

        EventManager.OnObjectActionFireStatusChanged -= OnObjectFireStatusChanged;

        EventManager.OnShieldCountChanged -= OnShieldCountChanged;

        EventManager.OnPopupLayerInvisible -= OnPopupLayerInvisible;
    }
}
