/*
 * Places a wind particle effect at a screen edge from a direction, can stop its particles after a
 * set duration, and destroys the object when the game resets.
 */
using UnityEngine;

public class DragonBreathWind:MonoBehaviour
{
	public void Init(miraTo.Direction direction, float duration = -1)
	{
		// Any duration of zero or less, including the default −1, leaves the timer off.
		if (duration > 0)
		{
			this._isTImerRunning = true;
			this._duration = duration;
			this._time = 0;
		}

		UnityEngine.Camera cam = GameController.cameraPerspective;
		
        Vector3 screenPoint = new Vector3();

		// Right starts the wind at the left screen edge at half height; any other direction uses
		// the right edge and turns the object 180° about y. The z value of −camera z is the
		// distance from the camera that ScreenToWorldPoint uses.
		switch (direction)
		{
			case miraTo.Direction.Right:
				float z = Screen.height * 0.5f;
				var pos = cam.transform.position;
				screenPoint = new Vector3(0, z, -pos.z);
				
				break;

			default:
				float x = Screen.width;
				float y = Screen.height * 0.5f;
				var pos1 = cam.transform.position;
				screenPoint = new Vector3(x, y, -pos1.z);
				this.transform.Rotate(0, 180, 0);
				
				break;
		}

		this.transform.position = cam.ScreenToWorldPoint(screenPoint);
	}

	void Update()
	{
		if (this._isTImerRunning)
		{
			this._time += Time.deltaTime;
			if (this._time >= this._duration)
			{
				this._isTImerRunning = false;
				this.OnTimeIsUp();
			}
		}
	}

	void StopWindAnimation(float delay)
	{
		StartCoroutine(_StopWindAntimation(delay));
	}

	private System.Collections.IEnumerator _StopWindAntimation(float delay)
	{
		yield return new WaitForSeconds(delay);
		// Stop(true) also stops the child particle systems.
		this.GetComponent<ParticleSystem>().Stop(true);
	}

	#region Events

	void OnTimeIsUp()
	{
		this.StopWindAnimation(0.5f);
	}

	void OnCloudExitScreen()
	{
		this.StopWindAnimation(0.5f);	
	}

	void Reset()
	{
		GameObject.Destroy(this.gameObject);
	}

	#endregion

	#region Instance Event Registration

	void OnEnable()
	{
		EventManager.OnGameReset += this.Reset;	
	}

	void OnDisable()		
	{
		this.UnregisterEvents();
	}

	void OnDestroy()		
	{
		this.UnregisterEvents();		
	}

	void UnregisterEvents()
	{
		EventManager.OnGameReset -= this.Reset;	
	}

	#endregion

	private bool _isTImerRunning;
	private float _duration;
	private float _time;
}
