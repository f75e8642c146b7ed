/*
 * Keeps a pool of bonus objects thrown into the level and reacts when one is caught or missed.
 * SetBonuses rebuilds the pool from level data and StartGame caches the level stats. ThrowBonus,
 * which is also registered on GameHelper.Game, builds a position, force and delay; GenerateBonus
 * waits out the delay and then launches a pooled bonus. Each bonus reports back through
 * OnBonusCought or OnBonusMissed, which start power-ups, record stats and drive the miss counter
 * behind the touch reminder.
 */
using GameCore;

using UnityEngine;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;

namespace GameLogic
{

    public class BonusController
    {
        /// <summary>
        /// One entry per enabled level bonus. Weight is the only value GetRandomBonus draws on, and
        /// SetBonuses gives every entry 100.
        /// </summary>
        private class BonusSettings
        {
            public BonusType type;
            public float percentage;
            public int weight;

            public BonusSettings(BonusType type, float percantage, int weight)
            {
                this.type = type;
                this.percentage = percantage;
                this.weight = weight;
            }
        }

        /// <summary>
        /// Carries one throw from ThrowBonus to GenerateBonus. The delay is in seconds and is
        /// waited out before the bonus is taken from the pool.
        /// </summary>
        private class BonusThrowData
        {
            public BonusType type;
            public Vector3 position;
            public Vector3 force;
            public float delay;

            public BonusThrowData(BonusType type, Vector3 position, Vector3 force, float delay)
            {
                this.type = type;
                this.position = position;
                this.force = force;
                this.delay = delay;
            }
        }

        /// <summary>
        /// Both properties read GameController.active on every access, so they follow whichever
        /// controller is active when called. powerUpController dereferences it and throws if none
        /// is active.
        /// </summary>
        public GameController gameController { get { return GameController.active; } }
        public PowerUpController powerUpController { get { return GameController.active.powerUpContoller; } }

        //Bonus
 
        private LevelStats levelStats;
        private List<Star> stars;


        [Header("Settings")]
        public float bonusGenerateDelay = 0.1f;
        public float bonusGenerateZ = -2f;
        public Vector3 bonusGenerateForceMin = new Vector3(1.5f, 4f, -0.5f);
        public Vector3 bonusGenerateForceMax = new Vector3(2.5f, 8f, -1f);

        private List<BonusController.BonusSettings> bonusSettings;
        private const long InfiniteCapValueForModifier = Int64.MaxValue;
        private List<Bonus> bonuses = new List<Bonus>(5);
        private Transform bonusContainer;
        private List<BonusController.BonusSettings> tmpQuickList = new List<BonusController.BonusSettings>(5);

        /// <summary>
        /// Starts at -1 so that, with the helper on, the first miss counts up to 0. A catch sets it
        /// back to 0.
        /// </summary>
        private int _bonusMissCount = -1;
        private bool interactionEnable;

        //Tutorial
        private bool isTutorialEnabled;
        private bool isBonusTouchTutorialEnabled;
        private bool isBonusTouchReminderEnabled;
        private List<BonusController.BonusSettings> tmpBonuses = new List<BonusController.BonusSettings>(5);

        //"Help player to pick bonus" fields
        private bool bonusTouchHelperEnabled;
        private int bonusMissCountForTouchReminder;
        private int bonusMissCountForResetTouchTutorial;

        public BonusController()
        {
            GameHelper.Game.ThrowBonus = ThrowBonus;
        }

        /// <summary>
        /// Must run before any bonus is thrown, caught or missed, because GenerateBonus,
        /// OnBonusCought and OnBonusMissed all call into levelStats.
        /// </summary>
        public void StartGame()
        {
            stars = gameController.starCtrl.stars;
            levelStats = gameController.levelStats;
        }

        /// <summary>
        /// Rebuilds the pool for a level. Old settings and bonus objects are dropped, then each
        /// enabled entry gets one inactive instance and a settings row. Entries whose prefab is not
        /// registered are skipped, so right after this call bonuses and bonusSettings have the same
        /// length and order.
        /// </summary>
        public void SetBonuses(int level, List<LevelBonusData> data, bool unlockBonus = true)
        {
            if (bonusSettings == null)
            {
                bonusSettings = new List<BonusController.BonusSettings>();
            }
            else
            {
                bonusSettings.Clear();
            }

            if (bonuses.Count > 0)
            {
                foreach (var bonus in bonuses)
                {
                    GameObject.Destroy(bonus.gameObject);
                }
                bonuses.Clear();
            }

            if (bonusContainer == null)
            {
                bonusContainer = new GameObject("- Bonuses").transform;
            }

            foreach (var bonusData in data)
            {
                if (bonusData.enabled)
                {
                    var type = bonusData.type;
                    var bonus = CreateBonus(type);

                    if (bonus != null)
                    {
                        bonus.gameObject.SetActive(false);
                        bonuses.Add(bonus);
                        bonusSettings.Add(new BonusController.BonusSettings(type, bonusData.percentage, 100));
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the prefab in GameLogicMgr's GameRes under "bonus_" plus the type, and returns
        /// null if none was loaded. Otherwise it instantiates the prefab under the container and
        /// wires the catch and miss callbacks.
        /// </summary>
        private Bonus CreateBonus(BonusType type)
        {
            var prefab = Singleton<GameLogicMgr>.Instance.res.GetBonusPrefab(type);
            if (prefab == null)
            {
                return null;
            }

            var bonusGameObject = GameObject.Instantiate(prefab);
            bonusGameObject.transform.parent = bonusContainer;
            bonusGameObject.name = "Bonus - " + type;
            var bonus = bonusGameObject.GetComponent<Bonus>();

            bonus.Init(OnBonusCought, OnBonusMissed);

            return bonus;
        }

        /// <summary>
        /// Reuses the first inactive pooled instance of the requested type, switching it on and
        /// resetting it. Only when none is free is a new instance created and added, so the pool
        /// grows to the largest number of one type in flight at once.
        /// </summary>
        private Bonus GetBonus(BonusType type)
        {
            foreach (var bonus in bonuses)
            {
                var go = bonus.gameObject;
                if (!go.activeSelf && bonus.type == type)
                {
                    go.SetActive(true);
                    bonus.ResetAll();
                    return bonus;
                }
            }

            var newBonus = CreateBonus(type);
            bonuses.Add(newBonus);

            return newBonus;
        }

        /// <summary>
        /// Weighted pick: sums the weights, rolls an integer in [0, total) and walks the list
        /// adding weights until the roll is at most the running sum. With two entries of weight
        /// 100, a roll of 150 passes the first (sum 100) and returns the second (sum 200).
        /// </summary>
        private BonusController.BonusSettings GetRandomBonus(List<BonusController.BonusSettings> bonuses)
        {
            int totalWeight = 0;
            foreach (var item in bonuses)
            {
                totalWeight += item.weight;
            }

            if (totalWeight > 0)
            {
                var random = UnityEngine.Random.Range(0, totalWeight);
                var weight = 0;

                foreach (var item in bonuses)
                {
                    weight += item.weight;

                    if (random <= weight)
                    {
                        return item;
                    }
                }
            }

            // Reached when the weights sum to zero, including an empty list. A None entry with
            // weight 0 is returned instead of null.
            return new BonusController.BonusSettings(BonusType.None, 0, 0);
        }

        public void StopNewGeneratedBonuses()
        {
        }

        private async void GenerateBonus(BonusController.BonusThrowData data)
        {
            if (data.delay > 0)
            {
                await Task.Delay(TimeSpan.FromSeconds(data.delay));
            }

            var type = data.type;
            var bonus = GetBonus(type);
            // A bonus launched while interaction is off stays inactive until SetInteractionEnabled
            // switches every pooled bonus on.
            bonus.isActive = interactionEnable;

            if (isBonusTouchTutorialEnabled)
            {
                bonus.BonusTouchTutorialEnabled();
            }
            else if (isBonusTouchReminderEnabled)
            {
                bonus.RemindBonusTouch();
            }

            bonus.Throw(data.position, data.force);

            levelStats.BonusThrowed(type);
            EventManager.BonusThrowed(bonus);
        }

        /// <summary>
        /// 使用护盾
        /// </summary>
        void UseShieldBonus()
        {
        }

        public void SetInteractionEnabled(bool enabled)
        {
            if (interactionEnable != enabled)
            {
                interactionEnable = enabled;

                foreach (var bonus in bonuses)
                {
                    bonus.isActive = enabled;
                }
            }
        }

        public void OnBonusCought(Bonus bonus)
        {
            var type = bonus.type;

            // Each listed type starts its matching power-up with true. None or any other type
            // starts nothing, but the miss counter reset, stats and event below still run.
            switch (type)
            {
                case BonusType.Bomb:
                    powerUpController.UseBombPowerUp(true);
                    break;
                case BonusType.Buddha:
                    powerUpController.UseBuddhaPowerUp(true);
                    break;
                case BonusType.Ice:
                    powerUpController.UseIcePowerUp(true);
                    break;
                case BonusType.Bamboo:
                    powerUpController.UseBambooPowerUp(true);
                    break;
                case BonusType.Shield:
                    powerUpController.AddShieldPowerUp(true);
                    break;
            }

            SetBonusMissCount(0);
            levelStats.BonusUsed(type);
            EventManager.BonusUsed(bonus);
        }

        public void OnBonusMissed(Bonus bonus)
        {
            SetBonusMissCount(_bonusMissCount + 1);
            levelStats.BonusMissed(bonus.type);
        }

        private void SetBonusMissCount(int count)
        {
            // Does nothing when the helper is off or the count is unchanged. With a reminder
            // threshold of 3 and no reset threshold, counts 0 to 2 clear the reminder and 3 or
            // more set it. Because counting starts at -1, that is the fourth miss in a row, and a
            // catch (count 0) clears it again.
            if (bonusTouchHelperEnabled && _bonusMissCount != count)
            {
                _bonusMissCount = count;

                if (bonusMissCountForResetTouchTutorial > 0 && count >= bonusMissCountForResetTouchTutorial)
                {
                }
                else if (bonusMissCountForTouchReminder > 0 && count >= bonusMissCountForTouchReminder)
                {
                    if (!isBonusTouchReminderEnabled)
                    {
                        isBonusTouchReminderEnabled = true;
                    }
                }
                else
                {
                    isBonusTouchReminderEnabled = false;
                }
            }
        }

        private void OnEnable()
        {

        }

        private void OnDisable()
        {
            UnregisterEvents();
        }

        private void OnDestroy()
        {
            UnregisterEvents();
        }

        private void UnregisterEvents()
        {

            
        }

        public void ThrowBonus(BonusType type, Vector3 point, Vector3 shapeForce)
        {
            // Only x and y of the hit point are kept. z is replaced by bonusGenerateZ so every
            // bonus starts on the same depth plane.
            var bonusGeneratePosition = new Vector3(point.x, point.y, bonusGenerateZ);
            Vector3 bonusGenerateForce;

            var timeVariation = bonusGenerateForceMax.y - bonusGenerateForceMin.y;
            timeVariation += bonusGenerateForceMin.y;
            if (isBonusTouchTutorialEnabled)
            {
                timeVariation *= 0.75f;
            }

            bonusGenerateForce = new Vector3(0, 5, -1);

            // In the touch tutorial the delay is a fixed 0.2 s; otherwise bonusGenerateDelay (0.1
            // s by default) is used.
            var data = new BonusController.BonusThrowData(
                type, 
                bonusGeneratePosition, 
                bonusGenerateForce, 
                isBonusTouchTutorialEnabled ? 0.2f : bonusGenerateDelay);

            GenerateBonus(data);

        }
    }
}
