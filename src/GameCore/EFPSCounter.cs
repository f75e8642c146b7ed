/*
 * Counts frames on every Update and, once per measuring period, turns the count into a
 * frames-per-second figure. It also records the milliseconds since the previous Update.
 */
using UnityEngine;

namespace GameCore
{
    /*采用每帧更新计数，然后累加计算平均值的方法。
 *
 * 用法:
 *    EFPSCounter fpsMeasure = EFPSCounter.Create(timePeriod);
 *    fpsMeasure.Update();
 */

    public class EFPSCounter
    {
        public float FPSMeasurePeriod = 1.0f; // 计算FPS的间隔
        public int currentFPS = 60;

        private int FPSAccumulator = 0; // 帧数计数
        private float FPSNextPeriod = 0; // 到下次计算FPS的时间

        public static EFPSCounter Create(float period)
        {
            return new EFPSCounter(period);
        }

        protected EFPSCounter(float period)
        {
            FPSMeasurePeriod = period;
        }

        public float deltaTime;
        private float lastUpdateTime;

        public void Update()
        {
            FPSAccumulator++;
            // Real-time milliseconds since the previous call; on the first call this is measured
            // from 0.
            deltaTime = ((Time.realtimeSinceStartup - lastUpdateTime)) * 1000f;
            lastUpdateTime = Time.realtimeSinceStartup;

            // FPSNextPeriod starts at 0, so the first Update reports at once. For example, 30
            // frames over a 0.5 period gives 60.
            if (Time.realtimeSinceStartup > FPSNextPeriod)
            {
                currentFPS = (int)(FPSAccumulator / FPSMeasurePeriod);
                FPSAccumulator = 0;
                FPSNextPeriod += FPSMeasurePeriod;
            }
        }
    }
}
