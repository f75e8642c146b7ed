/*
 * Keeps global static delegate slots through which game code can publish and receive lifecycle,
 * speed, collision, power-up and camera-shake events without holding references to each other.
 * Because the slots are static, a handler added with += stays attached until it is removed with
 * -=, and a plain = assignment replaces all earlier handlers. Shake is the only method, and it
 * forwards its arguments to the _Shake slot.
 */
using System;
using UnityEngine;

public class GameHelper
{
    public static class Game
    {
        /// <summary>
        /// Every slot starts as null and stays null until something subscribes, so invoking an
        /// empty slot without a null check throws.
        /// </summary>
        public static Action Awake;
        public static Action Start;
        public static Action OnEnable;
        public static Action OnDisable;
        public static Action OnDestroy;
        public static Action Update;
        public static Action LateUpdate;
        public static Action StartGame;
        public static Action<float> SetGameSpeed_1;
        public static Action<float, float> SetGameSpeed_2;
        public static Action<Vector2, float> SliceCollidedWithIron;
        public static Action<Vector3> PlayerHadDamage;
        public static Action<Star, bool> ExplodeStarByPowerUp;
        public static Action UpdateIronObjectCount;
        public static Action<Star, Vector3> PlayerCollidedWithStar;
        public static Action OnBuddhaPowerUpStart;
        public static Action OnBuddhaPowerUpZenModeDidFinish;
        public static Action OnBuddhaPowerUpDidFinish;
        public static Action OnBuddhaPowerUpZenModeInterrupted;
        public static Action OnBuddhaPowerUpInterrupted;
        public static Action OnBuddhaPowerUpTimerRewinded;
        public static Action OnBuddhaPowerUpZenModeStart;
        public static Action<Star> ChageStarToBambooByPowerUp;
        public static Action<Star> FreezeStarByPowerUp;
        public static Action<BaseObstacle> DestroyObstacleByThunderbolt;
        public static Action OnPowerSlashPowerUpDidFinished;
        public static Action OnPowerSlashPowerUpStart;
        public static Action OnPowerSlashPowerUpInterrupted;
        public static Action OnDragonBreathPowerUpUsed;
        public static Action<bool> OnExtraSlashPowerUpUsed;
        public static Action OnPowerUpShowStart;
        public static Action OnExtraBambooPowerUpUsed;
        public static Action OnExtraSwordPowerUpUsed;
        public static Action OnPowerUpShowEnd;
        public static Action<BaseObstacle> DetachObject;
        /// <summary>
        /// The five parameters follow the same order as Shake's parameters.
        /// </summary>
        public static Action<float, float, bool, float, bool> _Shake;
        public static Action<BonusType, Vector3, Vector3> ThrowBonus;

        /// <summary>
        /// The defaults fill the missing arguments, so Shake(0.5f, 1f) calls _Shake(0.5f, 1f,
        /// false, 0f, false); _Shake must be assigned before this runs, or the call throws
        /// NullReferenceException.
        /// </summary>
        public static void Shake(float magnitude, float time, bool shakeBackground = false,
            float maxMagnitudeTime = 0f, bool useUnsacledTime = false)
        {
            _Shake(magnitude, time, shakeBackground, maxMagnitudeTime, useUnsacledTime);
        }
    }
}
