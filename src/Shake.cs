/*
 * Shakes the object's position randomly around where it stood when enabled. StartShake merges a
 * new request with a running one, keeping the larger magnitude and the longer time, and enables
 * the component. Update places the object at a random x,y offset whose radius ramps up or decays
 * as the shake progresses. When time runs out, Update restores the rest position and disables the
 * component. Reset stops early and also restores the position.
 */
using UnityEngine;
using DG.Tweening;

public class Shake : MonoBehaviour
{
    private Vector3 pos;
    private Vector3 defaultPos;

    private bool isShaking = false;
    
    private float _magnitude;
    private float curMagnitude;
    private float _time;
    private float curTime;
    
    private float _maxMagnitudeTime;

    private bool _useUnscaledTime;
    private float frameTime;

	public void StartShake(float magnitude, float time, float maxMagnitudeTime = 0f, bool useUnscaledTime = false)
	{
		// Compared with the current, already decayed values: a 0.2 request during a shake now at
		// 0.3 keeps 0.3.
		bool newMagnitude = curMagnitude < magnitude;
		bool newTime = curTime < time;

		if (newMagnitude)
		{
			_magnitude = curMagnitude = magnitude;
		}

		if (newTime)
		{
			_time = curTime = time;
		}

        // Once unscaled time is requested it stays on until the shake ends; a later scaled request
        // does not turn it off.
        if (!isShaking | useUnscaledTime)
        {
            _useUnscaledTime = useUnscaledTime;
        }

		// The peak point is replaced only on a fresh start or when the time is extended.
		if (!isShaking | newTime)
		{
			_maxMagnitudeTime = maxMagnitudeTime;
		}

		isShaking = true;
		// If the component was disabled, enabling it runs OnEnable, which records the rest
		// position.
		enabled = true;
	}

	public void Reset()
	{
		if (isShaking)
		{
			transform.position = defaultPos;

			isShaking = false;
			enabled = false;
		}
	}
	
    private void Update()
    {
        // A time factor rather than a delta: 1 in unscaled mode, otherwise timeScale.
        float dt = _useUnscaledTime ? 1f : Time.timeScale;

		if (curTime < 0f)
		{
			transform.position = defaultPos;

			curMagnitude = 0f;
			curTime = 0f;

			_time = 0f;
			_maxMagnitudeTime = 0f;

			isShaking = false;
			enabled = false;
		}
		else
		{
			bool run = true;
			// Under slowed time the position moves less often: frameTime refills to 1 and drains
			// by timeScale, so at 0.25 the object moves once every 5 frames.
			if (dt != 1f)
			{
				if (frameTime > 0f)
				{
					frameTime -= dt;
					run = false;
				}
				else
				{
					frameTime = 1f;
				}
			}

			if (run)
			{
				// Runs from 0 at the start to 1 at the end; with a total time of 1 and 0.25 left,
				// progress is 0.75.
				float progress = 1f - (curTime / _time);

				if (_maxMagnitudeTime == 0f)
				{
					curMagnitude = Mathf.Lerp(_magnitude, 0f, progress);
				}
				else
				{
					// _maxMagnitudeTime is the point in progress where the shake peaks: with 0.2,
					// the magnitude rises over the first 20 % and falls to 0 over the rest.
					if (progress < _maxMagnitudeTime)
					{
						curMagnitude = Mathf.Lerp(0f, _magnitude, progress / _maxMagnitudeTime);
					}
					else
					{
						curMagnitude = Mathf.Lerp(_magnitude, 0f, (progress - _maxMagnitudeTime) / (1f - _maxMagnitudeTime));
					}
				}

				// x and y are the random offset around the rest position, and z is kept from it.
				pos = defaultPos + (Vector3)(Random.insideUnitCircle * curMagnitude);
				pos.z = defaultPos.z;

				transform.position = pos;
			}
		}

        // Counts down in real seconds times the factor, which gives scaled time unless unscaled
        // mode is on; going below 0 ends the shake on the next frame.
        curTime -= Time.unscaledDeltaTime * dt;
    }

    //-----------------------------------------------------

    private void OnEnable()
    {
        defaultPos = transform.position;
    }

    [ContextMenu("Test")]
    private void Test()
    {
        (transform as RectTransform).DOShakeAnchorPos(1f, 100, 10).Play();
    }
}
