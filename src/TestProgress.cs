/*
 * Drives a BuildCircleMesh's angles each frame, advancing 30 degrees per second and wrapping to
 * zero past 380.
 */
using UnityEngine;

public class TestProgress : MonoBehaviour 
{
	public BuildCircleMesh circle;
	private float prog = 0;
	public bool startAngleInsteadOfEndAngle = false;
	public bool bothAngles = false;

	void Update () 
	{
		prog += Time.deltaTime * 30;
		if (prog > 380)
		{
			prog = 0;
		}

		if (startAngleInsteadOfEndAngle)
			circle.startAngle = prog;
		else if (bothAngles)
		{
			float proggie = prog;
			// In both-angles mode the arc narrows and then widens again; prog 90 and prog 270 both
			// give start 90 and end 270.
			if (proggie > 180)
			{
				proggie = 360 - prog;
			}
			circle.startAngle = proggie;
			circle.endAngle = 360 - proggie;
		}
		else	
			circle.endAngle = prog;
	}
}
