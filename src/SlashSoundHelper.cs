/*
 * Turns touch movement into slash and miss sounds for a GameSoundManager. The caller feeds it
 * touch start, move and end positions plus shape events. Miss tracking is off during a shape
 * intersection, and after a slice or an interrupted slash it is suspended until the finger turns
 * sharply. Movement is summed into missGestureLength as a vector, and a miss plays when that sum
 * is longer than minMissLength at a pause, a sharp turn or touch end. Each sound kind is limited
 * to one per 0.1 s of Time.time.
 */
using UnityEngine;

public class SlashSoundHelper
{
    Vector2 lastTouchPos = Vector2.zero;
    Vector2 missGestureLength = Vector2.zero;
    float lastTouchAngle = -1;

    private float lastMissTime = 0;
    private float touchWaitTime = 0;

    bool isMissSoundEnabled = true;

    bool isNeedChangeAngle = false;

    private const float minMissLength = 100;
    private const float minMissTime = 0.1f;

    // - Slash Sound ---
    private float lastSlashTime = 0;    // 用于计算最短刀声间隔
    private const float minSlashTime = 0.1f;
    int slashSoundIndex = 1;
    private GameSoundManager _soundManager;

    public SlashSoundHelper(GameSoundManager soundManager)
    {
        _soundManager = soundManager;
    }

    public void OnTouchStart(Vector2 position)
    {
        lastTouchPos = position;
        lastTouchAngle = -1;
        missGestureLength = Vector2.zero;
         isNeedChangeAngle = false;
        isMissSoundEnabled = true;
    }

    public void OnTouchMove(Vector2 touchPosition)
    {
        if (isMissSoundEnabled)
        {
            Vector2 deltaPosition = lastTouchPos - touchPosition;
            //触屏等待
            if (!isNeedChangeAngle && deltaPosition.x == 0f && deltaPosition.y == 0f)
            {
                // A move with no change counts as waiting. Once more than 0.2 s of still frames
                // pile up and the gesture is long enough, the miss plays. Still frames are not
                // counted while a slice waits for a direction change.
                touchWaitTime += Time.deltaTime;
                if (touchWaitTime > 0.2f && missGestureLength.magnitude > minMissLength)
                {
                    PlayMissSound();
                    touchWaitTime = 0f;
                    missGestureLength = Vector2.zero;
                }
            }
            else
            {
                touchWaitTime = 0f;
                float touchAngle = miraTo.iMath.Angle2D(1f, 0f, deltaPosition.x, deltaPosition.y);
                if (touchAngle < 0) touchAngle += 360;

                //是否是受虚假射线影响
                if (isNeedChangeAngle)
                {
                    // After a slice or interruption nothing is summed until two consecutive
                    // samples differ by more than 90 degrees. Summing resumes on the move after
                    // that.
                    if (Mathf.Abs(lastTouchAngle - touchAngle) > 90f)
                    {
                        isNeedChangeAngle = false;

                    }
                }
                else
                {
                    // 计算滑动手势
                    if (lastTouchAngle == -1 || Mathf.Abs(lastTouchAngle - touchAngle) < minMissLength)
                    {
                        // Deltas add as vectors, so back-and-forth motion cancels: (-30,0),
                        // (-30,0), (-50,0) sum to length 110, which passes 100, while (-60,0) then
                        // (60,0) sum to 0. When the angle change is too large, the sum plays a
                        // miss if long enough; otherwise it is kept and the turning delta is
                        // dropped.
                        missGestureLength += deltaPosition;
                    }
                    else if (missGestureLength.magnitude > minMissLength)
                    {
                        PlayMissSound();
                        missGestureLength = Vector2.zero;
                    }
                }

                    // 前后两次触摸的角度
                    lastTouchAngle = touchAngle;
            }
        }

        // Updated even while miss tracking is off, so the first move after re-enabling measures
        // from the latest position.
        lastTouchPos = touchPosition;
    }

    public void OnTouchEnd(Vector2 touchPosition)
    {
        if (missGestureLength.magnitude > minMissLength)
        {
            PlayMissSound();
        }
    }

    public void OnShapeIntersectionStart()
    {
        isMissSoundEnabled = false;
    }

    public void OnShapeIntersectionEnd()
    {
        isMissSoundEnabled = true;
        missGestureLength = Vector2.zero;
    }
    public void OnShapeSliced(float slashLength)
    {
        PlaySlashSound(slashLength);

        isNeedChangeAngle = true;
        missGestureLength = Vector2.zero;
    }

    //突然被打断 虚假射线
    public void OnSlashInteruppted()
    {
        isNeedChangeAngle = true;
        missGestureLength = Vector2.zero;
    }

    private void PlaySlashSound(float slashLength)
    {
        float curTime = Time.time;
        if (curTime - lastSlashTime > minSlashTime)
        {
            lastSlashTime = curTime;

            // A length above 3 gives base 4, above 1.25 gives 2, and anything else 0; an index
            // alternating 0 and 1 is added. Starting from index 1, two slices of length 2 play
            // sounds 2 then 3.
            int length = 0;
            if (slashLength > 3f)
            {
                length = 4;
            }
            else if (slashLength > 1.25f)
            {
                length = 2;
            }

            slashSoundIndex = slashSoundIndex == 0 ? 1 : 0;
            _soundManager.PlaySlashSound(length + slashSoundIndex);
        }
    }

    private void PlayMissSound()
    {
        float curTime = Time.time;
        if (curTime - lastMissTime > minMissTime)
        {
            lastMissTime = curTime;
            _soundManager.PlaySlashMiss();
        }
    }
}
