/*
 * While animate is set, swings the Y rotation each frame through ±multiplier degrees along a sine
 * of time.
 */
using UnityEngine;

public class SinusWiggle : MonoBehaviour 
{
	public float multiplier = 5f;
	public float timeFactor = 0.5f;
	public bool animate;
	
	void Update () 
	{
		if (animate)
		{
			transform.eulerAngles 
				= new Vector3(0, 
								Mathf.Sin(Time.time * timeFactor) * multiplier,
								0
							  );
		}
	}
}
