/*
 * A dragon segment that reuses the chain-star behaviour.
 */
using UnityEngine;

public class DragonChild : BaseChainStar
{
	// Life Circle
	public void Init(GameController controller, BoundaryShape shape, Transform parent, Vector2 position, float velocityAngle, float scale, MoveableRotateType rotateType, float rotateSpeed, float moveSpeed)
	{
	}
		
	// Events

	override public void Freeze(float duration)
	{
		base.Freeze(duration);

		// Only a segment with no child becomes freezable, explodable and changeable to bamboo.
		if (this.child == null)
		{
			this._freezable = true;
			this._explodable = true;
			this._changableToBamboo = true;
		}
	}	
}
