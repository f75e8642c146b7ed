/*
 * Animates a map dragon: its eyes blink at random intervals, and a flame particle plays every 5–15
 * seconds.
 */
using UnityEngine;

public class MapDragonAnimation : MonoBehaviour
{
	private bool _isEyesOpen = true;
	private float _eyesAnimTime;

	private float _flameAnimTime;

	[Header("Linked Objects")]
	public GameObject eyeOff;

	public ParticleSystem flame;

	// Use this for initialization
	void Start ()
	{
		this.SetEyes (true);

		this._flameAnimTime = this.GetFlameAnimTime ();
	}

	// Update is called once per frame
	void Update ()
	{
		float delta = Time.deltaTime;
	
		// eyes animation
		this._eyesAnimTime -= delta;
		if (this._eyesAnimTime <= 0)
		{
			this.SetEyes(!this._isEyesOpen);
		}

		this._flameAnimTime -= delta;
		if (this._flameAnimTime <= 0) 
		{
			this.flame.Play ();
			// The flame timer is redrawn after each play, so every wait is a new random length.
			this._flameAnimTime = this.GetFlameAnimTime ();
		}
	}

	void SetEyes(bool open)
	{
		this._isEyesOpen = open;

		// Open eyes last 1–8 s and closed eyes 0.1–0.25 s; eyeOff is active only while the eyes
		// are closed.
		if (open) 
		{
			this.eyeOff.SetActive (false);

			this._eyesAnimTime = Random.Range (1.0f, 8.0f);
		} 
		else 
		{
			this.eyeOff.SetActive (true);

			this._eyesAnimTime = Random.Range (0.1f, 0.25f);
		}
	}

	float GetFlameAnimTime()
	{
		return Random.Range (5.0f, 15.0f);
	}
}
