/*
 * Gathers gameplay statistics for one level. Update advances four timers while they are running.
 * The class also keeps slice and slash counts, combos, stage fail counts, bonus and booster
 * counts, and per-object collision counts. Per-stage data lives in arrays sized to one stage, so
 * every single-stage accessor reads index 0 and each "InLevel" total sums over that one slot. The
 * private handlers for level and stage events start and stop the timers and reset counters;
 * Dispose detaches them from EventManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelStats
{
    private GameController gameController;

    public float levelPlayTime = 0;
    public float levelCompleteTime = 0;
    public float stagePlayTime = 0;
    public float stageCompleteTime = 0;
    /// <summary>
    /// Public but exposed again through a read-only property. LevelComplete sets it and
    /// ClearAllData zeroes it.
    /// </summary>
    public int _totalLevelCoinRewards = 0;

    /// <summary>
    /// Counts are keyed by object name. collidedObjects is zeroed on a stage fail and on a restart,
    /// while collidedObjectsInLevel is zeroed only on a restart. Zeroing keeps the keys with a
    /// value of 0.
    /// </summary>
    public Dictionary<string, int> slicedObjects = new Dictionary<string, int>(5);
    public Dictionary<string, int> collidedObjects = new Dictionary<string, int>(5);
    public Dictionary<string, int> collidedObjectsInLevel = new Dictionary<string, int>(5);

    /// <summary>
    /// Set to true by level and stage start. Set to false by level complete, stage fail and stage
    /// complete.
    /// </summary>
    private bool isTimerRunning;
    private int _saveMeAppearCountBeforeLevelStageFailOrComplete;

    /// <summary>
    /// These flags are set on completion so that the next start also zeroes the complete time.
    /// Without a completion the complete time keeps growing: a stage that fails after 10 s and then
    /// starts again has stagePlayTime 0 but stageCompleteTime still at 10.
    /// </summary>
    private bool clearLevelVariablesAfterLevelStart;
    private bool clearStageVariablesAfterLevelStart;

    /// <summary>
    /// Each slot in these arrays is one stage. The constructor makes one slot, and the single-stage
    /// methods use index 0.
    /// </summary>
    private int[] _sliceCounts;
    private int[] _slashCounts;
    private int[] _maxCombos;
    private int[] _stageFailCounts;
    private float[] _remaningShapePercentages;
    private int[] _remainingSlashCounts;
    private BonusType[] _activeBonusesWhenStageComplete;
    private BoosterType[] _activeBoostersWhenStageComplete;
    private Dictionary<BoosterType, int>[] _boosterUseCount;
    private Dictionary<BonusType, int>[] _bonusThrowCounts;
    private Dictionary<BonusType, int>[] _bonusUseCounts;
    private Dictionary<BonusType, int>[] _bonusMissCounts;

    private string energyItemKey;
    private int energyCount;
    private int _analEnergyLoseCount;
    private int _analSliceCount;
    private int _analSlashCount;

    public int totalLevelCoinRewards
    {
        get { return _totalLevelCoinRewards; }
    }

    public int saveMeAppearCountBeforeLevelFailOrComplete
    {
        get { return _saveMeAppearCountBeforeLevelStageFailOrComplete; }
    }

    #region Analytics

    private Dictionary<string, int> _analSlicedObjects = new Dictionary<string, int>(5);
    
    private Dictionary<string, int> _analCollidedObjects = new Dictionary<string, int>(5);

    private Dictionary<BoosterType, int> _analBoosterUseCount = new Dictionary<BoosterType, int>(10);

    private Dictionary<BonusType, int> _analBonusThrowCounts = new Dictionary<BonusType, int>(10);
    private Dictionary<BonusType, int> _analBonusUseCounts = new Dictionary<BonusType, int>(10);
    private Dictionary<BonusType, int> _analBonusMissCounts = new Dictionary<BonusType, int>(10);

    #endregion

    /// <summary>
    /// Builds every per-stage array with stageCount slots and a dictionary in each slot holding every enum key at 0.
    /// </summary>
    public LevelStats(GameController controller)
    {
        this.gameController = controller;

        // With stageCount fixed at 1, every "InLevel" sum or maximum equals the value for stage 0.
        var stageCount = 1;
        _sliceCounts = new int[stageCount];
        _slashCounts = new int[stageCount];
        _maxCombos = new int[stageCount];
        _stageFailCounts = new int[stageCount];
        _remainingSlashCounts = new int[stageCount];
        _remaningShapePercentages = new float[stageCount];
        _boosterUseCount = new Dictionary<BoosterType, int>[stageCount];
        _bonusThrowCounts = new Dictionary<BonusType, int>[stageCount];
        _bonusUseCounts = new Dictionary<BonusType, int>[stageCount];
        _bonusMissCounts = new Dictionary<BonusType, int>[stageCount];
        _activeBonusesWhenStageComplete = new BonusType[stageCount];
        _activeBoostersWhenStageComplete = new BoosterType[stageCount];

        for (var i = 0; i < stageCount; i++)
        {
            _sliceCounts[i] = 0;
            _slashCounts[i] = 0;
            _maxCombos[i] = 0;
            // 1 stands for the whole shape still remaining.
            _remaningShapePercentages[i] = 1;
            _remainingSlashCounts[i] = 0;
            _stageFailCounts[i] = 0;

            _boosterUseCount[i] = new Dictionary<BoosterType, int>();
            _bonusThrowCounts[i] = new Dictionary<BonusType, int>();
            _bonusUseCounts[i] = new Dictionary<BonusType, int>();
            _bonusMissCounts[i] = new Dictionary<BonusType, int>();

            // Every enum value is preloaded with 0, so the getters' indexers find every key.
            foreach (BonusType type in Enum.GetValues(typeof (BonusType)))
            {
                _bonusUseCounts[i][type] = 0;
                _bonusThrowCounts[i][type] = 0;
                _bonusMissCounts[i][type] = 0;
            }
            foreach (BoosterType type in Enum.GetValues(typeof (BoosterType)))
                _boosterUseCount[i][type] = 0;

            _activeBonusesWhenStageComplete[i] = BonusType.None;
            _activeBoostersWhenStageComplete[i] = BoosterType.None;
        }
    }

    /// <summary>
    /// The _isDisposed guard lets the finalizer and an explicit Dispose call both run, while the
    /// unsubscription happens only once.
    /// </summary>
    ~LevelStats()
    {
        this.Dispose();
    }

    private bool _isDisposed;

    public void Dispose()
    {
        if (!_isDisposed)
        {
            _isDisposed = true;

            EventManager.OnStageStart -= OnStageStart;
            EventManager.OnStageFailed -= OnStageFailed;
            EventManager.OnStageCompleted -= OnStageCompleted;

            EventManager.OnLevelStart -= OnLevelStarted;
            EventManager.OnLevelCompleted -= OnLevelCompleted;
            EventManager.OnLevelRestarted -= OnLevelRestarted;

            EventManager.OnPlayerCollided -= OnPlayerCollided;
        }
    }

    /// <summary>
    /// All four timers advance together and only while running. Two calls with 0.5 add 1 to each
    /// timer.
    /// </summary>
    public void Update(float delta)
    {
        if (isTimerRunning)
        {
            levelPlayTime += delta;
            levelCompleteTime += delta;
            stagePlayTime += delta;
            stageCompleteTime += delta;
        }
    }

    #region Logging

    /// <summary>
    /// Each call counts one slash and adds slice to the slice count. ShapeSliced(3, x) called twice
    /// gives 2 slashes and 6 slices.
    /// </summary>
    public void ShapeSliced(int slice, float slicePercent)
    {
        _slashCounts[0]++;
        _sliceCounts[0] += slice;
    }

    public void ObjectSliced(string objectName, int slice)
    {
    }

    public int GetSliceCount()
    {
        return _sliceCounts[0];
    }

    /// <summary>
    /// Adds up every stage slot; with one slot this equals GetSliceCount.
    /// </summary>
    public int GetTotalSliceCountInLevel()
    {
        int totalSlices = 0;

        for (int i = 0; i < _sliceCounts.Length; i++)
        {
            totalSlices += _sliceCounts[i];
        }

        return totalSlices;
    }

    public int GetSlashCount()
    {
        return _slashCounts[0];
    }

    public int GetTotalSlashCountInLevel()
    {
        int totalSlashes = 0;

        for (int i = 0; i < _slashCounts.Length; i++)
        {
            totalSlashes += _slashCounts[i];
        }

        return totalSlashes;
    }

    public int GetRemainingSlashCountWhenStageComplete()
    {
        return _remainingSlashCounts[0];
    }

    public float GetRemainingShapePercentage()
    {
        return _remaningShapePercentages[0];
    }

    /// <summary>
    /// This overwrites the stored combo without comparing, so the stored value is always the last
    /// one passed in.
    /// </summary>
    public void SetMaxCombo(int combo)
    {
        _maxCombos[0] = combo;
    }

    public int GetMaxCombo()
    {
        return _maxCombos[0];
    }

    /// <summary>
    /// Starts from 0, so negative combos are never returned.
    /// </summary>
    public int GetMaxComboInLevel()
    {
        var maxCombo = 0;

        for (int i = 0; i < _maxCombos.Length; i++)
        {
            var comboInStage = _maxCombos[i];
            if (maxCombo < comboInStage)
                maxCombo = comboInStage;
        }

        return maxCombo;
    }

    public int GetStageFailCount()
    {
        return _stageFailCounts[0];
    }

    /// <summary>
    /// Updates both dictionaries in the same way. An unseen name is added with collideCount, and a
    /// known name has collideCount added to its total. Calling ("saw", 1) twice stores 2 in each.
    /// </summary>
    public void CollidedWithObject(string objectName, int collideCount)
    {
        if (collidedObjects.ContainsKey(objectName))
            collidedObjects[objectName] += collideCount;
        else
            collidedObjects.Add(objectName, collideCount);

        if (collidedObjectsInLevel.ContainsKey(objectName))
            collidedObjectsInLevel[objectName] += collideCount;
        else
            collidedObjectsInLevel.Add(objectName, collideCount);
    }

    /// <summary>
    /// A stage fail is counted only when shieldCount is 0 or less.
    /// </summary>
    private void OnPlayerCollided()
    {
        if (gameController.powerUpContoller.shieldCount <= 0)
        {
            _stageFailCounts[0]++;
        }
    }

    public void BonusThrowed(BonusType type)
    {
    }

    public int GetTotalBonusThrowCount()
    {
        int total = 0;
        // Before any clear every value is 0 and this sum is 0.
        foreach (var bType in _bonusThrowCounts[0].Values)
            total += bType;

        return total;
    }

    public int GetTotalBonusThrowCountInLevel()
    {
        int total = 0;

        foreach (var stage in _bonusThrowCounts)
        {
            foreach (var bType in stage.Values)
                total += bType;
        }

        return total;
    }

    public int GetBonusThrowCount(BonusType type)
    {
        // Every BonusType key is added at construction, so the indexer finds it.
        return _bonusThrowCounts[0][type];
    }

    /// <summary>
    /// The indexer is safe on every slot because constructor keys are never removed; the clear
    /// methods only set them to 0.
    /// </summary>
    public int GetBonusThrowCountInLevel(BonusType type)
    {
        int totalCount = 0;
        foreach (var stage in _bonusThrowCounts)
        {
            totalCount += stage[type];
        }

        return totalCount;
    }

    public void BonusUsed(BonusType type)
    {
    }

    public int GetTotalBonusUseCount()
    {
        int total = 0;
        foreach (var bType in _bonusUseCounts[0].Values)
            total += bType;

        return total;
    }

    public int GetTotalBonusUseCountInLevel()
    {
        int total = 0;

        foreach (var stage in _bonusUseCounts)
        {
            foreach (var bType in stage.Values)
                total += bType;
        }

        return total;
    }

    public int GetBonusUseCount(BonusType type)
    {
        return _bonusUseCounts[0][type];
    }

    public int GetBonusUseCountInLevel(BonusType type)
    {
        int total = 0;

        foreach (var stage in _bonusUseCounts)
        {
            total += stage[type];
        }

        return total;
    }

    public void BonusMissed(BonusType type)
    {
    }

    public int GetTotalBonusMissCount()
    {
        int total = 0;
        foreach (var bType in _bonusMissCounts[0].Values)
            total += bType;

        return total;
    }

    public int GetTotalBonusMissCountInLevel()
    {
        int total = 0;

        foreach (var stage in _bonusMissCounts)
        {
            foreach (var bType in stage.Values)
                total += bType;
        }

        return total;
    }

    public int GetBonusMissCount(BonusType type)
    {
        return _bonusMissCounts[0][type];
    }

    public int GetBonusMissCountInLevel(BonusType type)
    {
        int total = 0;

        foreach (var stage in _bonusMissCounts)
        {
            total += stage[type];
        }

        return total;
    }


    public void BoosterUsed(BoosterType type)
    {
    }

    public int GetTotalBoosterUseCount()
    {
        int total = 0;
        foreach (var bType in _boosterUseCount[0].Values)
            total += bType;

        return total;
    }

    public int GetTotalBoosterUseCountInLevel()
    {
        int total = 0;

        foreach (var stage in _boosterUseCount)
        {
            foreach (var bType in stage.Values)
                total += bType;
        }

        return total;
    }

    public int GetBoosterUseCount(BoosterType type)
    {
        // Every BoosterType key is added at construction; the clear methods zero existing keys
        // but never add new ones.
        return _boosterUseCount[0][type];
    }

    /// <summary>
    /// Sums one booster type across all stage slots.
    /// </summary>
    public int GetBoosterUseCountInTotal(BoosterType type)
    {
        int total = 0;

        foreach (var stage in _boosterUseCount)
        {
            total += stage[type];
        }

        return total;
    }

    public BonusType GetActiveBonusTypeWhenStageComplete()
    {
        return _activeBonusesWhenStageComplete[0];
    }

    public BoosterType GetActiveBoosterTypeWhenStageComplete()
    {
        return _activeBoostersWhenStageComplete[0];
    }

    #endregion

    #region Analytics

    public void LevelComplete(int totalCoinRewards)
    {
        _totalLevelCoinRewards = totalCoinRewards;
    }

    /// <summary>
    /// Overwrites the stage-0 snapshot. ClearAllData resets it to 0, 1 and None, while
    /// ClearStageData leaves it unchanged.
    /// </summary>
    public void StageComplete(int remainingSlashCount, float remainingShapePercent, BonusType activeBonus,
        BoosterType activeBooster)
    {
        _remainingSlashCounts[0] = remainingSlashCount;
        _remaningShapePercentages[0] = remainingShapePercent;
        _activeBonusesWhenStageComplete[0] = activeBonus;
        _activeBoostersWhenStageComplete[0] = activeBooster;
    }

    public void SendStatistics()
    {
    }
    #endregion

    #region Events Handle Methods

    /// <summary>
    /// levelPlayTime resets at every start. levelCompleteTime resets only when a level completion
    /// came before this start.
    /// </summary>
    void OnLevelStarted()
    {
        isTimerRunning = true;
        levelPlayTime = 0;

        if (clearLevelVariablesAfterLevelStart)
        {
            levelCompleteTime = 0;
            clearLevelVariablesAfterLevelStart = false;
        }

        _saveMeAppearCountBeforeLevelStageFailOrComplete = 0;
    }

    private void OnLevelCompleted()
    {
        isTimerRunning = false;
        clearLevelVariablesAfterLevelStart = true;
    }

    void OnLevelRestarted()
    {
        // UpdateAnalyticsData runs before ClearAllData, so it sees the counts before they are
        // zeroed.
        UpdateAnalyticsData();

        ClearAllData();
    }

    void OnStageStart()
    {
        isTimerRunning = true;
        stagePlayTime = 0;

        if (clearStageVariablesAfterLevelStart)
        {
            stageCompleteTime = 0;
            clearStageVariablesAfterLevelStart = false;
        }

        _saveMeAppearCountBeforeLevelStageFailOrComplete = 0;
    }

    /// <summary>
    /// A fail stops the timers and clears stage counters. The stage fail count and the completion
    /// snapshot survive.
    /// </summary>
    private void OnStageFailed()
    {
        isTimerRunning = false;

        UpdateAnalyticsData();
        ClearStageData();
    }

    /// <summary>
    /// Completion clears no counters, so stage values stay readable until a fail or a restart.
    /// </summary>
    private void OnStageCompleted()
    {
        isTimerRunning = false;
        clearStageVariablesAfterLevelStart = true;

        UpdateAnalyticsData();
    }

    #endregion

    private void UpdateAnalyticsData()
    {
    }

    private void ClearStageData()
    {
        _sliceCounts[0] = 0;
        _slashCounts[0] = 0;
        _maxCombos[0] = 0;

        // The keys are copied into a list first, because changing a Dictionary while enumerating
        // its Keys can throw InvalidOperationException.
        var boostersInUse = new List<BoosterType>(_boosterUseCount[0].Keys);
        foreach (var key in boostersInUse)
        {
            _boosterUseCount[0][key] = 0;
        }

        // Writes 0 to every enum key again, matching the state left by the constructor.
        foreach (BonusType type in Enum.GetValues(typeof (BonusType)))
        {
            _bonusUseCounts[0][type] = 0;
            _bonusThrowCounts[0][type] = 0;
            _bonusMissCounts[0][type] = 0;
        }

        ClearCommonData();
    }

    /// <summary>
    /// Resets every stage slot, the coin reward and the level collision counts. Unlike
    /// ClearStageData, it also zeroes the stage fail counts and the completion snapshot.
    /// </summary>
    private void ClearAllData()
    {
        _totalLevelCoinRewards = 0;

        for (int i = 0; i < _sliceCounts.Length; i++)
        {
            _sliceCounts[i] = 0;
            _slashCounts[i] = 0;
            _maxCombos[i] = 0;
            _remaningShapePercentages[i] = 1;
            _remainingSlashCounts[i] = 0;
            _stageFailCounts[i] = 0;
            _activeBonusesWhenStageComplete[i] = BonusType.None;
            _activeBoostersWhenStageComplete[i] = BoosterType.None;
        }

        for (int j = 0; j < _boosterUseCount.Length; j++)
        {
            var boostersInUse = new List<BoosterType>(_boosterUseCount[j].Keys);
            foreach (var key in boostersInUse)
            {
                _boosterUseCount[j][key] = 0;
            }
        }

        for (int k = 0; k < _bonusUseCounts.Length; k++)
        {
            foreach (BonusType type in Enum.GetValues(typeof (BonusType)))
            {
                _bonusUseCounts[k][type] = 0;
                _bonusThrowCounts[k][type] = 0;
                _bonusMissCounts[k][type] = 0;
            }
        }

        var collidedObjectsInLevelKeys = new List<string>(collidedObjectsInLevel.Keys);
        foreach (string key in collidedObjectsInLevelKeys)
        {
            collidedObjectsInLevel[key] = 0;
        }

        ClearCommonData();
    }

    /// <summary>
    /// Shared by both clear paths. It zeroes the values but keeps the object-name keys.
    /// </summary>
    private void ClearCommonData()
    {
        var slicedObjectsKeys = new List<string>(slicedObjects.Keys);
        foreach (string key in slicedObjectsKeys)
        {
            slicedObjects[key] = 0;
        }

        var collidedObjectsKeys = new List<string>(collidedObjects.Keys);
        foreach (string key in collidedObjectsKeys)
        {
            collidedObjects[key] = 0;
        }
    }

    public void SaveMePopupOpened()
    {
        // Reset to 0 by both level start and stage start.
        _saveMeAppearCountBeforeLevelStageFailOrComplete++;
    }
}
