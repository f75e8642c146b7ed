/*
 * Adds a flame cycle to the chain-star enemy: each logic update counts a timer down and, when it
 * runs out, flips the flame flag and draws the next wait. Body and tail pieces come from prefabs
 * as DragonChild objects, and detaching also removes the dragon from its own controller.
 */
using UnityEngine;

public class Dragon:BaseChainStar
{

	// Life Circle

	public void Init(GameController controller, BoundaryShape shape, Transform parent, Vector2 position, float velocityAngle, PathData pathData, MoveableRotateType rotateType, float rotateSpeed, float moveSpeed)
	{
			
	}

	private DragonChild CreateBody(Vector2 position, float angle, float scale, MoveableRotateType rotateType, float rotateSpeed, float moveSpeed)
	{
		// Body and tail are built the same way: the prefab copy is initialised under the
		// boundary's othersContainer, inherits debug mode and is named after this dragon.
		GameObject body = GameObject.Instantiate(this.prefabBody);
		DragonChild script = body.GetComponent<DragonChild>();

		script.Init(this.gameController, this._boundaryShape, this._boundaryShape.othersContainer, position, angle, scale, rotateType, rotateSpeed, moveSpeed);
		
		if(this._isDebugMode)
			script.isDebugMode = true;		
		
		body.name = this.name + " - Body";

		return script;
	}

	private DragonChild CreateTail(Vector2 position, float angle, float scale, MoveableRotateType rotateType, float rotateSpeed, float moveSpeed)
	{
		GameObject tail = GameObject.Instantiate(this.prefabTail);
		DragonChild script = tail.GetComponent<DragonChild>();

		script.Init(this.gameController, this._boundaryShape, this._boundaryShape.othersContainer, position, angle, scale, rotateType, rotateSpeed, moveSpeed);

		if(this._isDebugMode)
			script.isDebugMode = true;

		tail.name = this.name + " - Tail";

		return script;
	}
		
	// Update

	protected override void UpdateLogic(float delta)
	{
		base.UpdateLogic(delta);

		// The timer starts at zero, so the first update turns the flames on.
		this.nextFlameActionTime -= delta;
		if (this.nextFlameActionTime <= 0.0f)
		{
			this.SetFlames(!this.isFlameOn);
			// isFlameOn already holds the new state here, so a flame just lit gets 0.15–0.25 s
			// before going out, and a flame just put out waits 3–5 s.
			this.nextFlameActionTime = this.GetNextFlameActionTime(!this.isFlameOn);
		}
	}

	void SetFlames(bool status)
	{		
		var flames = this.flames;
		
		this.isFlameOn = status;
	}

	float GetNextFlameActionTime(bool forTurnOn)
	{
		if (forTurnOn)
			return Random.Range(3f, 5f);
		else
			return Random.Range(0.15f, 0.25f);
	}

	// Remove

	override public void Detach()
	{
		// The base detach runs first, then dragonCtrl drops this dragon.
		base.Detach();
		this.gameController.dragonCtrl.DetachObject(this);
	}
			
	#region Serializable Fields	

	[Header("Dragon - Linked Objects")]
	public ParticleSystem[] flames;
		
	[Header("Dragon - Prefabs")]
	public GameObject prefabBody;
	public GameObject prefabTail;

	#endregion

	#region Dragon Animation

	bool isFlameOn;
	float nextFlameActionTime;

	#endregion
}
