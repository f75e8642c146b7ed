/*
 * Runs the in-level power-ups. Each Use or Add method either applies its effect at once for a
 * bonus, or first spends an inventory item through PlayerData.UseItem. The success callback then
 * runs the effect, and the failure callback opens a buy screen. Lasting effects appear as HUD
 * timers and counters, instantiated from hidden prefabs under hudContain and found again by
 * GameObject name. EventManager's pause, stage and level events pause, resume, trim or clear those
 * icons. The Buddha power-up links a HUD timer to shape slices, rewinding it until it switches to
 * a longer Zen mode. StartGame must run before the star, obstacle, atlas and sound lookups are
 * used.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using GameCore;
using GameLogic;

public class PowerUpController : MonoBehaviour {
    private GameSoundManager soundManager;

    #region [ Bonus Booster Effects ]
    /// <summary>
    /// Shields the player currently holds. The HUD counter label mirrors this value but is stored
    /// separately, and the add and use methods keep the two in step.
    /// </summary>
    private int _shieldCount;
    //The maximum time which is activated when player keep to use Buddha Power-Up
    private int buddhaBonusExtendedDurationMaxUseCount;
    //The factor of the sliced percentage of Shape size to use when do rewind timer
    private float buddhaBonusShapeSlicePercentFactor; 
    //The maximum time-rewinf-duration of one timer when player sliced one shape inside, but this didn't mean that the maximum rewind time is 3 seconds. The maximum rewind time is buddhaBonusZenModeDuration + buddhaBonusMaxGainedTimeWhenSlice.    
    private float buddhaBonusMaxGainedTimeWhenSlice;
    //The total time-rewinf-duration to change timer icon to Zen Mode, but this didn't mean that the maximum rewind time is 3 seconds. The maximum rewind time is buddhaBonusZenModeDuration + buddhaBonusMaxGainedTimeWhenSlice.    
    private float buddhaBonusGainTimeToStartZenMode;
    //The duration of Zen Mode
    private float buddhaBonusZenModeDuration;

    /// <summary>
    /// Counts Buddha uses and feeds the extended-duration lerp in DoUseBuddhaPowerUp; only
    /// StartGame sets it back.
    /// </summary>
    private int buddhaUseCount;
    private int shieldUseCount;
    /// <summary>
    /// Sum of time gained from slices during the current Buddha run. Once it reaches
    /// buddhaBonusGainTimeToStartZenMode, the timer switches to Zen mode. It is reset when a run
    /// starts and when a stage completes.
    /// </summary>
    private float totalRewinedTimeInBuddha;
    /// <summary>
    /// True while the Buddha timer runs its Zen duration. During that time slices add no time and
    /// UseBuddhaPowerUp is ignored, until the timer finishes or is interrupted.
    /// </summary>
    private bool _isBuddhaZenModeActive;

    private BonusType _activeBonus;
    #endregion

    private BoosterType _activeBooster;

    #region [ Update Time relevant ]
    public static readonly float buddhaTimeFactor = 0.3f;

    // Duration values are in sec
    private static readonly float buddhaExtendedDuration = 5f;
    private static readonly float buddhaDuration = 3f;
    public static readonly float powerSlashDuration = 60f;    

    /// <summary>
    /// Timers and counters are found by their GameObject name, which PowerUpHudIcon.Init sets to
    /// these strings. Lookups return the first icon with a matching name.
    /// </summary>
    public const string buddhaTimerName = "BuddhaTimer";
    public const string powerSlashTimerName = "PowerSlashTimer";
    #endregion

    #region [ Power-up FX ]    
    public const string shieldCounterName = "ShieldCounter";

    /// <summary>
    /// Timers and counters are also kept together in hudIcons as one shared order; every add and
    /// remove updates both lists.
    /// </summary>
    private List<PowerUpHudTimer> timers = new List<PowerUpHudTimer> ();
    private List<PowerUpHudCounter> counters = new List<PowerUpHudCounter> ();
    private List<PowerUpHudIcon> hudIcons = new List<PowerUpHudIcon> ();

    #endregion

    #region [ Thunderbolt PowerUp ]
    /// <summary>
    /// The obstacle picked by UseThunderboltPowerUp, left blinking until it is confirmed or
    /// cancelled. Stage start and ResetAll also drop this reference.
    /// </summary>
    private BaseObstacle selectedObstacle;
    private List<Star> stars;
    private List<IronEdge> ironEdges;
    private List<Obstacle_Normal> obstacles;

    private bool isTutorialModeEnabled;
    private BaseObstacle selectedObstacleForTutorial;
    private bool isTunderboltConfirmTutorialEnabled;
    #endregion

    #region [ Unity Inspector Varibales ]
    public RectTransform hudContain;

    [Header("Prefabs")]
    public GameObject timerPrefab;    
    public GameObject counterPrefab;

    public GameObject powerupShowPrefab;
    #endregion    

    #region [ Sounds ]
    [Header("Sounds")]
    public AudioClip buddhaSound;
    #endregion

    private bool willShowPowerSlashInfo; 

    #region [ Properties / Accessors ]

    public GameController gameController {
        get { return GameController.active; }            
    }

    public BoosterType activeBooster {
        get { return _activeBooster; }
    }

    public BonusType activeBonus {
        get { return _activeBonus; }
    }

    public int shieldCount {
        get { return _shieldCount; }
    }

    public bool isBuddhaZenModeActive {
        get { return _isBuddhaZenModeActive; }            
    }

    /// <summary>
    /// Game atlas fetched in StartGame. Every HUD icon takes its sprite from it, so an icon added
    /// before StartGame calls SetSprite on a null reference.
    /// </summary>
    private GameCore.CAtlasData atlas;
    #endregion

    #region [ Lifecycle Methods ]
    /// <summary>
    /// Hides the three template prefabs so only their copies appear. AddTimer reactivates each
    /// timer clone, while callers of AddCounter activate counters themselves.
    /// </summary>
    private void Awake() {
        Utility.CustomSetActive(timerPrefab, false);        
        Utility.CustomSetActive(counterPrefab, false);        
        Utility.CustomSetActive(powerupShowPrefab, false);
    }

    /// <summary>
    /// Returns the controller to a no-booster, no-shield state for a restart. Impermanent icons are
    /// destroyed and the remaining timers resumed, since a stage completion may have paused them.
    /// The Thunderbolt selection reference is dropped. The game is told of a power slash
    /// interruption on every call.
    /// </summary>
    public void ResetAll() {
        _activeBooster = BoosterType.None;
        GameHelper.Game.OnPowerSlashPowerUpInterrupted();

        _shieldCount = 0;

        RemoveImpermanentHudIcons();
        Resume();
        selectedObstacle = null;

        _isBuddhaZenModeActive = false;            
    }

    /// <summary>
    /// Caches the atlas, the sound manager and the star, iron-edge and obstacle lists from the
    /// active GameController, then sets the Buddha tuning values. The Use methods read these lists,
    /// so this must run before them.
    /// </summary>
    public void StartGame() {
        atlas = CSingleton<CAtlasMgr>.Instance.Get(enAtlas.Game);

        soundManager = gameController.soundManager;
        stars = gameController.starCtrl.stars;
        ironEdges = gameController.ironCtrl.ironEdges;
        obstacles = gameController.obsCtrl.obstacles;

        buddhaBonusExtendedDurationMaxUseCount = 1;
        buddhaBonusShapeSlicePercentFactor = 7.5f; 
        buddhaBonusMaxGainedTimeWhenSlice = 1.5f;
        buddhaBonusGainTimeToStartZenMode = 2.25f;
        buddhaBonusZenModeDuration = 10f;

        buddhaUseCount = 5;
        shieldUseCount = 5;
    }
    #endregion

    #region [ Power-up Acitvation ]
    /// <summary>
    /// Explodes one random explodable star and returns true if one was picked. The game-wide
    /// explodableStarCount must exceed 1, so with exactly one explodable star only a tip pops up.
    /// For a non-bonus use, the explosion waits for UseItem's success callback. However, success is
    /// set as soon as a star is picked, whichever callback later runs.
    /// </summary>
    public bool UseBombPowerUp(bool isBonus) {
        bool success = false;

        const int destroyableStarLimiter = 1;

        if (gameController.starCtrl.explodableStarCount > destroyableStarLimiter) {    
            int starCount = stars.Count;                
            // Collects the stars whose own explodable flag is set. This list can be empty even
            // when the controller's count passed, and then nothing happens and false is returned.
            List<Star> availabeStars = new List<Star>(starCount);
            Star star = null;
            for (int i=0; i<starCount; i++) {
                star = stars[i];
                if (star.explodable) {
                    availabeStars.Add(star);
                }
            }

            starCount = availabeStars.Count;
            if (starCount > 0) {
                System.Random rand = new System.Random();

                const int explodeStarCount = 1;                
                for (int i=1; i<=explodeStarCount; i++ ) {
                    // Next excludes its upper bound, so with 4 candidates the index is 0 to 3.
                    int randomIndex = rand.Next(0, starCount);
                    if (isBonus) {
                        GameHelper.Game.ExplodeStarByPowerUp(availabeStars[randomIndex], isBonus);
                    }
                    else {
                        // The lambda captures randomIndex and the candidate list, so the star
                        // picked now is the one exploded when the item use succeeds.
                        CSingleton<PlayerData>.Instance.UseItem(2002, 1, ()=>{
                            GameHelper.Game.ExplodeStarByPowerUp(availabeStars[randomIndex], isBonus);
                        }, ()=>{
                            //No item
                            CSingleton<PlayerData>.Instance.GetItemById(2002);
                            UIMgr.Get(UUID.BuyItem).Call("ShowBuyItem2", 109);
                        });
                    }
                }

                success = true;
            }
        }
        else {
            UIMgr.Get(UUID.PopupTips).Call("PopupTips", "Explodable Star is less!");
        }

        return success;
    }

    // Return nothing    
    public void UseBuddhaPowerUp(bool isBonus) {
        // Ignored while Zen mode runs. A bonus use applies at once; otherwise one item is spent
        // first, and a tip plus the buy screen appear when the player has none.
        if (!_isBuddhaZenModeActive) {
            if(isBonus) {
                DoUseBuddhaPowerUp();
            }
            else {
                CSingleton<PlayerData>.Instance.UseItem(2003, 1, ()=>{
                    DoUseBuddhaPowerUp();
                }, ()=>{
                    //No item
                    UIMgr.Get(UUID.PopupTips).Call("PopupTips", "Item is not enough!");
                    CSingleton<PlayerData>.Instance.GetItemById(2004);
                    UIMgr.Get(UUID.BuyItem).Call("ShowBuyItem2", 110);
                });
            }
        }
    }
    /// <summary>
    /// Starts a Buddha timer, or restarts the running one, and counts the use. The lerp branch runs
    /// only when buddhaUseCount is at most the max count of 1. A count of 0 gives 5 s and a count
    /// of 1 gives 3 s. StartGame sets the count to 5, so after it the duration is buddhaDuration, 3
    /// s.
    /// </summary>
    private void DoUseBuddhaPowerUp() {

        float duration = buddhaDuration;

        if (buddhaBonusExtendedDurationMaxUseCount > 0 && buddhaUseCount <= buddhaBonusExtendedDurationMaxUseCount) {
            duration = Mathf.Lerp(buddhaExtendedDuration, buddhaDuration, (float)buddhaUseCount/(float)buddhaBonusExtendedDurationMaxUseCount);
        }

        // Only a fresh run adds the timer and subscribes to slices. The finish and interrupt
        // handlers unsubscribe, so each run holds one subscription. A repeat use during a run
        // calls RewindTimer(0) on the existing timer and keeps the slice total.
        if (_activeBonus != BonusType.Buddha) {
            AddTimer(buddhaTimerName, duration, atlas, "time_cd_icon", buddhaSound, OnBuddhaPowerUpDidFinished, OnBuddhaPowerUpInteruppted, OnBuddhaPowerUpTimerRewinded, false, false);
            GameHelper.Game.OnBuddhaPowerUpStart();

            totalRewinedTimeInBuddha = 0;

            EventManager.OnShapeSliced += OnShapeSliced;
        }
        else {
            PowerUpHudTimer timer = FindTimer(buddhaTimerName);
            if (timer != null) {
                timer.RewindTimer(0);
            }
        }

        // Set after the check above, so the next call treats the run as active and takes the
        // rewind branch.
        _activeBonus = BonusType.Buddha;            

        buddhaUseCount ++;
    }

    /// <summary>
    /// Clears the active bonus and ends Zen mode first if it ran. Then it reports the finish and
    /// drops the slice subscription. The interrupted handler below does the same with the interrupt
    /// notifications.
    /// </summary>
    private void OnBuddhaPowerUpDidFinished(PowerUpHudTimer timer) {
        _activeBonus = BonusType.None;
        if (_isBuddhaZenModeActive) {
            _isBuddhaZenModeActive = false;
            GameHelper.Game.OnBuddhaPowerUpZenModeDidFinish();
        }

        GameHelper.Game.OnBuddhaPowerUpDidFinish();

        EventManager.OnShapeSliced -= OnShapeSliced;
    }

    private void OnBuddhaPowerUpInteruppted(PowerUpHudTimer timer) {
        _activeBonus = BonusType.None;
        if (_isBuddhaZenModeActive) {
            _isBuddhaZenModeActive = false;                
            GameHelper.Game.OnBuddhaPowerUpZenModeInterrupted();
        }

        GameHelper.Game.OnBuddhaPowerUpInterrupted();

        EventManager.OnShapeSliced -= OnShapeSliced;
    }

    private void OnBuddhaPowerUpTimerRewinded(PowerUpHudTimer timer) {
        GameHelper.Game.OnBuddhaPowerUpTimerRewinded();
    }

    // Add Special Time On special situation in buddha
    // @param normalized percentage
    private void OnShapeSliced(float percentage) {
        // Counts only while Buddha runs outside Zen mode. Slices of at most 0.002 gain nothing;
        // otherwise the gain is percentage times 7.5, capped at 1.5 s. For example, 0.1 gives 0.75
        // s, and 0.3 gives 2.25 s, capped to 1.5 s.
        if (_activeBonus == BonusType.Buddha && _isBuddhaZenModeActive == false) {
            float gainedTime = percentage > 0.002f ? percentage*buddhaBonusShapeSlicePercentFactor : 0;

            if (gainedTime > buddhaBonusMaxGainedTimeWhenSlice) {
                gainedTime = buddhaBonusMaxGainedTimeWhenSlice;
            }

            PowerUpHudTimer timer = FindTimer(buddhaTimerName);
            if (timer != null) {                
                // Gains add up within one run, and Zen mode needs a total of 2.25 s. Three slices
                // of 0.1 give totals of 0.75, 1.5 and 2.25. The first two pass the timer's time
                // minus 0.75 to RewindTimer, and the third starts Zen mode instead.
                totalRewinedTimeInBuddha += gainedTime;
                if (totalRewinedTimeInBuddha < buddhaBonusGainTimeToStartZenMode) {
                    timer.RewindTimer(timer.time - gainedTime);
                }
                else {
                    GameLogic.GameRes res = GameLogic.Singleton<GameLogic.GameLogicMgr>.Instance.res;
                    // Zen mode swaps the timer icon and restarts the timer with the 10 s Zen
                    // duration. The flag set next stops further gains and blocks UseBuddhaPowerUp.
                    timer.ChangeIcon(res.GetSprite("Buddha Zen Timer"), true);
                    timer.StartTimerWithNewDuration(buddhaBonusZenModeDuration);
                    _isBuddhaZenModeActive = true;

                    GameHelper.Game.OnBuddhaPowerUpZenModeStart();
                }

                // The gong plays for every counted slice while the Buddha timer exists, including
                // slices that gained nothing.
                soundManager.Play("Buddha Bonus Rewind Gong", 0.5f);
            }
        }
    }

    /// <summary>
    /// Adds one shield and returns true at once on both paths. A non-bonus add takes effect only in
    /// UseItem's success callback.
    /// </summary>
    public bool AddShieldPowerUp(bool isBonus, bool fastIntro = false) {
        if (isBonus) {
            DoAddShieldPowerUp();
        }
        else {
            CSingleton<PlayerData>.Instance.UseItem(2004, 1, ()=>{
                DoAddShieldPowerUp();
            }, ()=>{
                //No item
                CSingleton<PlayerData>.Instance.GetItemById(2004);
                UIMgr.Get(UUID.BuyItem).Call("ShowBuyItem2", 110);
            });
        }
        
        return true;
    }
    /// <summary>
    /// On the first shield, creates the counter at HUD position 0 with a count of 1 and activates
    /// it. Then it raises the held count and writes it to the label. Example: with no counter and 0
    /// shields, the result is a counter at 1 and _shieldCount 1; a second add makes both 2.
    /// </summary>
    private void DoAddShieldPowerUp() {
        EffectTools.Play2D ("fx_dunpai", 3f);
        SoundManager.Instance.Play("fx_shield_use", 1f);

        PowerUpHudCounter counter = GetCounter(shieldCounterName);
        if (counter == null) {
            counter = AddCounter(shieldCounterName, 0, 1, atlas, "icon_shield", false, true);
            counter.gameObject.SetActive(true);
        }
        _shieldCount ++;
        counter.count = shieldCount;

        // play sound
        soundManager.Play("Booster Shield Intro", 1.0f);

        // Listeners get the new total only after the counter has been updated.
        EventManager.ShieldCountChanged(_shieldCount);
    }

    // Try to use shield
    public void UseShieldPowerUp() {
        // Does nothing without shields. Otherwise the held count and the label both drop, and at 0
        // ChangeCounterNumber removes the counter. With 2 shields, two uses take the label to 1
        // and then destroy it; the next add builds a new counter.
        if (_shieldCount > 0) {
            _shieldCount--;

            int count = CountOnCounter(shieldCounterName);
            if (count > 0) {
                ChangeCounterNumber(shieldCounterName, --count);
            }

            UIMgr.Get (UUID.Game).Call ("Shield_Use_Animation");
           
            // play sound
            soundManager.Play("Booster Shield Break", 1.0f);

            shieldUseCount++;

            EventManager.ShieldCountChanged(_shieldCount);
        }
    }

    // Return nothing
    public void UseBambooPowerUp(bool isBonus) {
        // Turns one random star into bamboo. The star must allow the change, be in Normal status
        // and not be a Bomb star. If no star qualifies, nothing happens.
        int starCount = stars.Count;
        if (starCount > 0) {
            List<Star> availabeStars = new List<Star>(starCount);

            Star star = null;
            for(int i=0; i<starCount; i++) {
                star = stars[i];
                if (star.changableToBamboo && star.coreStatus == Star.StarStatus.Normal && star.type != Star.enType.Bomb) {
                    availabeStars.Add(star);
                }
            }

            starCount = availabeStars.Count;
            if (starCount > 0) {
                System.Random rand = new System.Random();
                for (int i=1; i <= 1; i++) {
                    int randomIndex = rand.Next(0, starCount);
                    GameHelper.Game.ChageStarToBambooByPowerUp(availabeStars[randomIndex]);
                }
            }
        }
    }

    // Return nothing
    public void UseIcePowerUp(bool isBonus) {
        // Freezes one random star that is freezable and in Normal status; with none, nothing
        // happens.
        int starCount = stars.Count;
        if (starCount > 0) {
            List<Star> availabeStars = new List<Star>(starCount);

            Star star = null;
            for(int i=0; i<starCount; i++) {
                star = stars[i];
                if (star.freezable && star.coreStatus == Star.StarStatus.Normal) {
                    availabeStars.Add(star);
                }
            }

            starCount = availabeStars.Count;
            if (starCount > 0) {
                if (isTutorialModeEnabled == false || isTutorialModeEnabled == true) {
                    System.Random rand = new System.Random();
                    for (int i=1; i<= 1; i++) {
                        int randomIndex = rand.Next(0, starCount);

                        GameHelper.Game.FreezeStarByPowerUp(availabeStars[randomIndex]);
                    }
                }   
                else {
                    GameHelper.Game.FreezeStarByPowerUp(availabeStars[0]);
                }
            }
        }
    }

    /// <summary>
    /// Returns false only when the game reports no removable iron objects. Otherwise it returns
    /// true, even when neither lookup finds an obstacle and nothing blinks.
    /// </summary>
    public bool UseThunderboltPowerUp() {
        if(gameController.removeableIronObjectCount == 0) {
            return false;
        }

        // Iron edges are checked first. The biggest obstacle is only looked up when there are no
        // iron edges. The choice blinks until it is confirmed or cancelled.
        selectedObstacle = GetLongestIronEdge();
        if (selectedObstacle == null) {
            selectedObstacle = GetBiggestObstacle();
        }
        if (selectedObstacle != null) {
            selectedObstacle.StartBlink();
        }

        return true;
    }

    public void ConfirmThunderboltPowerUpSelection() {
        // Hands the current selection to the game for destruction and clears the reference.
        GameHelper.Game.DestroyObstacleByThunderbolt(selectedObstacle);
        selectedObstacle = null;
    }

    public void CancelThunderboltPowerUp() {
        DeselectObstacle();
        selectedObstacle = null;
    }

    /// <summary>
    /// Compares squared lengths, so no square root is taken, and an equal length keeps the earlier
    /// edge. Example: squared lengths 4, 9, 9 pick the second edge.
    /// </summary>
    private IronEdge GetLongestIronEdge() {
        if (ironEdges.Count == 0) {   
            return null;
        }

        IronEdge longestIron = ironEdges[0];
        IronEdge metIron = null;
        for (int i=1; i<ironEdges.Count; i++) {
            metIron = ironEdges[i];
            if (longestIron.lengthSqr < metIron.lengthSqr) {
                longestIron = metIron;
            }
        }

        return longestIron;
    }

    /// <summary>
    /// Copies every obstacle and returns the one whose shape has the largest current area, keeping
    /// the earlier one on ties. An empty obstacle list gives null.
    /// </summary>
    private BaseObstacle GetBiggestObstacle() {       
        int obstaclesCount = obstacles.Count;            
        if (obstaclesCount == 0) {            
            return null;
        }

        List<Obstacle_Normal> effectiveObstacles = new List<Obstacle_Normal>(obstaclesCount);

        foreach(Obstacle_Normal obstacle in obstacles) {
            effectiveObstacles.Add(obstacle);
        }


        int effectiveObstaclesCount = effectiveObstacles.Count;
        if(effectiveObstaclesCount == 0) {
            return null;
        }

        Obstacle_Normal biggestOne = effectiveObstacles[0];
        float biggestArea = biggestOne.shape.currentArea;
        for(int i=1; i<effectiveObstaclesCount; i++) {
            float metArea = effectiveObstacles[i].shape.currentArea;
            if (biggestArea < metArea) {
                biggestOne =effectiveObstacles[i];
                biggestArea = metArea;
            }
        }

        return biggestOne;
    }

    /// <summary>
    /// Stops the blink with a 0.5 argument and clears the selection; with no selection it does
    /// nothing.
    /// </summary>
    private void DeselectObstacle() {
        if(selectedObstacle == null) {
            return;
        }

        selectedObstacle.StopBlink(0.5f);
        selectedObstacle = null;
    }

    // Return true if activate booster
    public bool UsePowerSlashPowerUp(bool isBonus) {
        // Refuses while any booster is active. A non-bonus use returns true before UseItem's
        // callbacks run, so the booster is set only if the item use succeeds.
        if(activeBooster != BoosterType.None){
            return false;
        }

        if (isBonus) {
            DoUsePowerSlashPowerUp();
        }
        else {
            CSingleton<PlayerData>.Instance.UseItem(2001, 1, ()=>{
                DoUsePowerSlashPowerUp();
            }, ()=>{
                //No item
                CSingleton<PlayerData>.Instance.GetItemById(2001);
                UIMgr.Get(UUID.BuyItem).Call("ShowBuyItem2", 111);
            });
        }

        return true;
    }
    /// <summary>
    /// Marks PowerSlash as the active booster and shows its HUD counter at position 0. While the
    /// booster is active, UsePowerSlashPowerUp refuses further uses; ResetAll sets it back to None.
    /// </summary>
    private void DoUsePowerSlashPowerUp() {
        _activeBooster = BoosterType.PowerSlash;     

        PowerUpHudCounter counter = AddCounter(powerSlashTimerName, 0, 1, atlas, "icon_dao", false, true);
        counter.gameObject.SetActive(true);

        GameHelper.Game.OnPowerSlashPowerUpStart();

        EffectTools.Play2D ("fx_shuodao", 3f);
        SoundManager.Instance.Play ("fx_use_shuodao", 1f);
    }

    private void OnPowerSlashBoosterDidFinish(PowerUpHudTimer timer) {
        _activeBooster = BoosterType.None;
        GameHelper.Game.OnPowerSlashPowerUpDidFinished();
    }

    private void OnPowerSlashBoosterInterrupted(PowerUpHudTimer timer) {
        _activeBooster = BoosterType.None;
        GameHelper.Game.OnPowerSlashPowerUpInterrupted();
    }


    public bool UseDragonBreathPowerUp()
    {
        GameHelper.Game.OnDragonBreathPowerUpUsed();
        return true;
    }

    /// <summary>
    /// Without the show animation, the game is told at once with false. With it,
    /// OnPowerUpShowAnimDidFinish reports ExtraSlash with true after the animation ends.
    /// </summary>
    public bool UseExtraSlashPowerUp(bool showAnimation, Vector3 slashCounterPosition)
    {
        Debug.Log("UseExtraSlashPowerUp: " + showAnimation);
        if (showAnimation == false)
        {
            GameHelper.Game.OnExtraSlashPowerUpUsed(false);
        }
        return true;
    }

    /// <summary>
    /// Runs when a booster's show animation ends and applies the HUD change or game event that
    /// waited for it.
    /// </summary>
    public void OnPowerUpShowAnimDidFinish(BoosterType boosterType) {
        switch (boosterType) {
        case BoosterType.None:
            break;

        case BoosterType.Shield: 
            // A counter that is still hidden is revealed; one already shown is set to the shields
            // held, which the add has already counted.
            if (_shieldCount > 0) {
                PowerUpHudCounter counter = GetCounter(shieldCounterName);
                if (counter != null) {
                    GameObject labelObject = counter.gameObject;
                    if (labelObject.activeSelf == false) {
                        labelObject.SetActive(true);
                    }
                    else {
                        ChangeCounterNumber(shieldCounterName, _shieldCount);
                    }
                }
            }
            break;

        case BoosterType.PowerSlash:
            PowerUpHudTimer timer = FindTimer(powerSlashTimerName);
            if (timer != null) {
                timer.gameObject.SetActive(true);

                if (willShowPowerSlashInfo) {
                    willShowPowerSlashInfo = false;
                }
            }
            break;

        case BoosterType.ExtraBamboo:
            GameHelper.Game.OnExtraBambooPowerUpUsed();
            break;

        case BoosterType.ExtraSlash:
            GameHelper.Game.OnExtraSlashPowerUpUsed(true);
            break;

        case BoosterType.ExtraSword:
            GameHelper.Game.OnExtraSwordPowerUpUsed();
            break;

        case BoosterType.Thunderbolt:
            break;

        case BoosterType.DragonBreath:
            break;
        }
    }

    public void OnPowerUpShowAllAnimDidFinish() {
        GameHelper.Game.OnPowerUpShowEnd();
    }
    #endregion

    #region [ Timer / Counter Methods ]
    /// <summary>
    /// Instantiates the timer prefab under hudContain with worldPositionStays false, so it takes
    /// the container's local layout. It then activates the clone, initialises it with its callbacks
    /// and registers it in both timers and hudIcons. Each call creates a new timer, even if one
    /// with the same name exists.
    /// </summary>
    private PowerUpHudTimer AddTimer(string name, 
                                  float duration, 
                                  GameCore.CAtlasData atlas,
                                  string sptName,
                                  AudioClip soundFx,
                                  Action<PowerUpHudTimer> onTimerEndMethod,
                                  Action<PowerUpHudTimer> onTimerInterruptedMethod,
                                  Action<PowerUpHudTimer> onTimerRewindMethod,    
                                  bool liveWholeLevel,
                                  bool afterPowerUpShowAnim) {

        GameObject go = GameObject.Instantiate(timerPrefab) as GameObject;
        Utility.CustomSetActive(go, true);
        go.transform.SetParent(hudContain, false);

        PowerUpHudTimer timer = go.GetComponent<PowerUpHudTimer>();
        timer.Init(name, duration, atlas, sptName, soundFx, this, onTimerEndMethod, onTimerInterruptedMethod, onTimerRewindMethod, afterPowerUpShowAnim);
        timer.liveWholeLevel = liveWholeLevel;

        timers.Add(timer);
        hudIcons.Add(timer);

        return timer;
    }

    /// <summary>
    /// Accepts null, so callers can pass a FindTimer result directly. It unregisters the timer from
    /// both lists before destroying it.
    /// </summary>
    public void RemoveTimer(PowerUpHudTimer timer) {
        if (timer == null) {
            return;
        }

        timers.Remove(timer);
        hudIcons.Remove(timer);

        timer.DestroyGameObject();

        ReorderHudIcons();
    }

    /// <summary>
    /// Stops every timer not marked liveWholeLevel; the stopped timers stay in the lists.
    /// </summary>
    public void StopImpermanentTimers() {
        for (int i=0; i<timers.Count; i++) {
            PowerUpHudTimer timer = timers[i];
            if (timer.liveWholeLevel == false) {
                timer.StopTimer();
            }
        }
    }

    /// <summary>
    /// Searches linearly by GameObject name and returns the first match, or null.
    /// </summary>
    private PowerUpHudTimer FindTimer(string name) {
        foreach (PowerUpHudTimer t in timers) {
            if (t.name == name) {
                return t;
            }
        }

        return null;
    }

    /// <summary>
    /// Passes index -1, so the counter is appended to the end of hudIcons.
    /// </summary>
    private PowerUpHudCounter AddCounter(string name, int count, CAtlasData atlas, string sptName, bool liveWholeLevel, bool afterPowerUpShowAnim) {
        return AddCounter(name, -1, count, atlas, sptName, liveWholeLevel, afterPowerUpShowAnim);
    }

    /// <summary>
    /// An index of -1 appends the icon; any other value inserts it at that position in hudIcons and
    /// reorders. Unlike AddTimer, this leaves the clone inactive as copied from the hidden prefab,
    /// so callers call SetActive(true).
    /// </summary>
    private PowerUpHudCounter AddCounter(string name, int index, int count, CAtlasData atlas, string sptName, bool liveWholeLevel, bool afterPowerUpShowAnim) {
        GameObject go = Instantiate(counterPrefab) as GameObject;
        go.transform.SetParent(hudContain, false);
        go.transform.localScale = Vector3.one;

        PowerUpHudCounter counter = go.GetComponent<PowerUpHudCounter>();
        counter.Init(name, count, atlas, sptName, this, afterPowerUpShowAnim);
        counter.liveWholeLevel = liveWholeLevel;

        if (index == -1) {
            hudIcons.Add(counter);
        }
        else {
            hudIcons.Insert(index, counter);
        }

        counters.Add(counter);

        if (index != -1) {
            ReorderHudIcons();
        }

        return counter;
    }

    /// <summary>
    /// Unregisters and destroys the counter; PowerUpHudCounter.Disapear goes through here.
    /// </summary>
    public void RemoveCounter(PowerUpHudCounter counter) {
        counters.Remove(counter);
        hudIcons.Remove(counter);

        counter.DestroyGameObject();

        ReorderHudIcons();
    }

    /// <summary>
    /// Sets a counter's value and removes the counter once the value reaches 0 or below. It returns
    /// that counter, already destroyed in that case, or null if no counter has the name.
    /// </summary>
    private PowerUpHudCounter ChangeCounterNumber(string name, int count) {
        PowerUpHudCounter counter = GetCounter(name);
        if (counter != null) {
            counter.count = count;
            if (count <= 0) {
                counter.Disapear();
            }
        }
        return counter;
    }

    private bool CountersCountains(string name) {
        foreach (PowerUpHudCounter c in counters) {
            if (c.name == name) {
                return true;
            }
        }

        return false;
    }

    public PowerUpHudCounter GetCounter(string name) {
        foreach (PowerUpHudCounter c in counters) {
            if (c.name == name) {
                return c;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns 0 when no counter has the name, so a missing counter reads the same as an empty one.
    /// </summary>
    private int CountOnCounter(string name) {
        foreach (PowerUpHudCounter c in counters) {
            if (c.name == name) {
                return c.count;
            }
        }

        return 0;
    }

    /// <summary>
    /// Destroys every timer and counter regardless of liveWholeLevel and empties all three lists.
    /// It runs on level completion and from Clear.
    /// </summary>
    public void RemoveAllHudIcons() {
        foreach (PowerUpHudTimer t in timers) {
            t.DestroyGameObject();
        }

        foreach (PowerUpHudCounter c in counters) {
            c.DestroyGameObject();
        }

        timers.Clear();
        counters.Clear();
        hudIcons.Clear();
    }

    /// <summary>
    /// Removes only icons not marked liveWholeLevel. After each removal, i steps back so the
    /// element that slid into slot i is checked. With timers [A, B] both impermanent, A is removed
    /// at i=0, i returns to 0, and B is removed next.
    /// </summary>
    public void RemoveImpermanentHudIcons() {
        if (timers.Count == 0 && counters.Count == 0) {
            return;
        }            

        for (int i=0; i<timers.Count; i++) {
            PowerUpHudTimer timer = timers[i];
            if (timer.liveWholeLevel == false) {
                timers.Remove(timer);
                hudIcons.Remove(timer);
                timer.DestroyGameObject();
                i--;
            }
        }

        for (int i=0; i<counters.Count; i++) {
            PowerUpHudCounter counter = counters[i];
            if (counter.liveWholeLevel == false) {
                counters.Remove(counter);
                hudIcons.Remove(counter);
                counter.DestroyGameObject();
                i--;
            }
        }

        ReorderHudIcons();            
    }

    private void ReorderHudIcons () {
        // 功能已经屏蔽
    }


    #endregion

    #region [ Helper Methods ]

    public void Clear() {
        RemoveAllHudIcons();
    }      

    #endregion

    #region [ Game Event Receiver ]
    private void Pause() {
        foreach (PowerUpHudTimer t in timers) {
            t.PauseTimer();
        }
    }

    private void Resume() {
        foreach (PowerUpHudTimer t in timers) {
            t.ResumeTimer();
        }
    }

    /// <summary>
    /// At stage end, removes the Buddha timer and resets the slice total, then pauses the remaining
    /// timers until OnStageStart resumes them.
    /// </summary>
    private void OnStageCompleted() {
        RemoveTimer(FindTimer(buddhaTimerName));

        totalRewinedTimeInBuddha = 0;

        Pause();
    }

    private void OnStageStart() {
        selectedObstacle = null;            
        Resume();
    }

    private void OnLevelRestarted() {
        ResetAll();
    }

    private void OnLevelCompleted() {
        RemoveAllHudIcons();
    }

    private void OnTutorialStart(string tutorialName) {
        isTutorialModeEnabled = true;
    }

    private void OnTutorialComplete(string tutorialName) {
        isTutorialModeEnabled = false;
    }
    #endregion

    #region [ Event Wire-up ]
    /// <summary>
    /// Subscribes to game-flow events while enabled. OnDisable and OnDestroy both unsubscribe, and
    /// removing a handler that is not subscribed has no effect, so running both does no harm.
    /// </summary>
    private void OnEnable() {
        EventManager.OnGamePause += Pause;
        EventManager.OnGameResume += Resume;
        EventManager.OnStageStart += OnStageStart;
        EventManager.OnStageCompleted += OnStageCompleted;
        EventManager.OnLevelRestarted += OnLevelRestarted;        
        EventManager.OnLevelCompleted += OnLevelCompleted;
        EventManager.OnTutorialStart += OnTutorialStart;
        EventManager.OnTutorialComplete += OnTutorialComplete;
    }

    private void OnDisable() {
        UnregisterEvents ();
    }

    private void OnDestroy() {
        UnregisterEvents ();
    }
    private void UnregisterEvents() {
        EventManager.OnGamePause -= Pause;
        EventManager.OnGameResume -= Resume;
        EventManager.OnStageStart -= OnStageStart;
        EventManager.OnStageCompleted -= OnStageCompleted;
        EventManager.OnLevelRestarted -= OnLevelRestarted;
        EventManager.OnLevelCompleted -= OnLevelCompleted;
        EventManager.OnTutorialStart -= OnTutorialStart;
        EventManager.OnTutorialComplete -= OnTutorialComplete;
    }
    #endregion
}

/// <summary>
/// HUD counter with an integer label. Setting count updates the label only when the value changes.
/// </summary>
public class PowerUpHudCounter : PowerUpHudIcon {
    private int _count;
    [SerializeField]
    private Text	label;

    private bool playQuickAppearAnimation;

    public int count {
        get { return _count; }
        set { SetCount(value, true); }
    }

    // Init ( name, count, sprite )
    public void Init(string counterName, int count, CAtlasData atlas, string sptName, PowerUpController powerUpController, bool quickAppearAnimation) {

        // Runs the base Init for name, controller and sprite, then sets the starting count.
        // Because _count starts at 0, a starting count of 0 would leave the prefab's label text;
        // the controller's calls pass 1.
        Init(counterName, atlas, sptName, powerUpController);
        this.playQuickAppearAnimation = quickAppearAnimation;

        SetCount(count, false);
    }

    void Awake() {
    }

    void Start () {
    }

    #region - Private / Internal Methods

    /// <summary>
    /// Compares against the current value, so writing the same value again leaves the label
    /// untouched. An example is the shield add writing 1 to a counter created at 1.
    /// </summary>
    private void SetCount(int newCount, bool withAnimation) {
        if (newCount != count) {
            _count = newCount;
            label.text = _count.ToString();
        }
    }

    /// <summary>
    /// Hands removal to the controller, so the counter leaves the controller's lists before its
    /// GameObject is destroyed.
    /// </summary>
    public void Disapear() {
        controller.RemoveCounter(this);
    }

    #endregion
}

/// <summary>
/// Shared base for HUD timers and counters. It names the GameObject, keeps the owning controller
/// and sets the icon sprite.
/// </summary>
public abstract class PowerUpHudIcon : MonoBehaviour {
    [SerializeField]
    private Image icon;
    protected PowerUpController controller;

    protected bool _isActive = true;

    public bool isActive {
        get { return _isActive; }
    }

    public virtual Vector3 size {
        get { return Vector3.zero; }
    }
    
    // Powerup itself or slash counter by slash powerup is power-up hud
    [System.NonSerialized]
    public bool liveWholeLevel = false;

    public void Init(string iconName, CAtlasData atlas, string sptName, PowerUpController powerUpController) {

        // Setting name on a component renames its GameObject, which is what the controller's name
        // lookups match on.
        this.name = iconName;
        this.controller = powerUpController;

        atlas.SetSprite (icon, sptName, true, false);
    }

    /// <summary>
    /// The base version destroys the whole GameObject, which Unity carries out at the end of the
    /// frame.
    /// </summary>
    public virtual void DestroyGameObject() {
        GameObject.Destroy(this.gameObject);
    }
}
