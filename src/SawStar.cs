/*
 * Star drawn as a saw part and a yin-yang part. The saw takes the star's own rotation. The
 * yin-yang spins at its own speed, which while the star moves ramps toward +400 degrees per second
 * on a reversed path and toward -400 otherwise.
 */
using UnityEngine;
using miraTo;

public class SawStar : Star
{
    [Header("Ying Yang")]
    public float yingYangRotationAcc      = 15;
    public float yingYangRotationSpeedMax = 400;

	private Transform saw;
	private Transform yingYang;
    private float     yingYangRotationSpeed;
    private float     yingYangRotationAngle = 0;

	protected override void Awake()
	{
		base.Awake();

		// Relies on _parts holding the saw first and the yin-yang second.
		saw     = _parts[0].transform;
		yingYang = _parts[1].transform;
	}
	
	protected override void UpdateLogic(float delta)
	{
		base.UpdateLogic(delta);
		
		if (_isMoving)
		{
		    if (directionOnPath == Direction.Reverse)
		    {
                if (yingYangRotationSpeed < yingYangRotationSpeedMax)
                {
                    // The speed changes by 15 per update, not per second: from 0 it reaches the
                    // 400 cap on the 27th update.
                    yingYangRotationSpeed += yingYangRotationAcc;	

                    if (yingYangRotationSpeed > yingYangRotationSpeedMax)
                    {
                        yingYangRotationSpeed = yingYangRotationSpeedMax;
                    }
                }
		    }
		    else
		    {
		        if (yingYangRotationSpeed > -yingYangRotationSpeedMax)
                {
                    yingYangRotationSpeed -= yingYangRotationAcc;	

                    if (yingYangRotationSpeed < -yingYangRotationSpeedMax)
                    {
                        yingYangRotationSpeed = -yingYangRotationSpeedMax;
                    }
                }
		    }
		    
            // While the star is stopped, both the spin speed and the angle stay where they were.
            yingYangRotationAngle += yingYangRotationSpeed * delta;
		}
	}

	protected override void UpdateTransform(float delta)
	{
        // Only the position goes on the root transform; the rotation is applied to the saw part
        // and the shadow.
        transform.localPosition = _position;

        saw.localRotation      = _rotation;

        yingYang.localRotation =  Quaternion.Euler(0, 0, yingYangRotationAngle);

        if (shadow != null)
        {
            shadow.transform.localRotation = _rotation;
        }
	}
}
