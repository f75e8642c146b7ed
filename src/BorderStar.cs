/*
 * Links stars into chains: the head, with no mother, moves by the base Star logic, while each
 * later link is damped and steered back toward its mother once it strays past maxDistance.
 * Explode, ChangeTo and Freeze pass down to the tail. ChangeTo and Freeze then unlink the tail and
 * hand it to the star controller as a free star, so a chain comes apart one tail at a time.
 */
using GameLogic;
using System;
using UnityEngine;

public class BaseChainStar : Star {
	protected BaseChainStar mother;
	protected BaseChainStar child;

	protected float maxDistance;

	/// <summary>
	/// Counts this link and every link after it, so a star with no child returns 1.
	/// </summary>
	public int childCount{
		get{
			var target = this;
			var count = 0;
			do{ 
				++count;
				target = target.child;
			}while(target!=null);
			return count;
		}
	}

	public virtual void InitChild(BaseChainStar aMother, BaseChainStar aChild, float maxDistanceFromMother){
		mother = aMother;
		child = aChild;
		maxDistance = maxDistanceFromMother;
	}

	protected override void UpdateLogic(float delta) {
		if(_isMoving){
			if(mother==null){
				base.UpdateLogic(delta);
			}else{
				UpdateChildLogic(delta);
			}
		}
	}

	const float friction = 0.95f;
	const float insideFriction = 0.9f;

	protected void UpdateChildLogic(float delta){
		var motherPos = mother.position;
		var dis = Vector3.Distance(motherPos, _position);
		if(dis>=maxDistance){
			var vec = motherPos-_position;
			// Projects the velocity onto the direction to the mother; if that part points away, it
			// is removed so the link stops drifting further out.
			var onVec = vec*Vector3.Dot(vec, _velocity)/Vector3.SqrMagnitude(vec);
			if(Vector3.Dot(onVec, vec)<0f){
				_velocity -= onVec;
			}

			_velocity *= friction;
			// Pull strength grows with the overshoot and caps at 2: with maxDistance 1, a distance
			// of 1.5 gives 1.5 and any distance from 2 on gives 2; the result is then rescaled to
			// the mother's speed.
			var factor = Mathf.Min(1f+(dis-maxDistance)/maxDistance, 2f);
			var newv = _velocity+(motherPos-_position)*factor;
			_velocity = newv/Vector3.Magnitude(newv)*Vector3.Magnitude(mother.velocity);

		}else if(dis<maxDistance*0.5f){
			_velocity *= insideFriction;
		}else{
			_velocity *= friction;
		}

		var newPosition = _position;
		var moveTime = delta/5f;
		// Runs five sub-steps of delta/5, and only the last passes true as the second argument;
		// newPosition keeps the start point for the rotation below.
		for(var i=1; i<=5; ++i){
			bool isWaitingForFixedUpdate;
			GetFreeMovementPositionAndVelocity(
				moveTime,
				i==5,
				out _position,
				out _velocity,
				out isWaitingForFixedUpdate);
		}

		dis = Vector3.Distance(motherPos, _position);
		if(dis>maxDistance){
			// Moves the link back by the overshoot as a fraction of the way to the mother:
			// maxDistance 1 and distance 1.2 move it 0.2 of the way, leaving 0.96.
			_position += (motherPos-_position)*(dis-maxDistance);
		}

		UpdateFreeMovementRotation(
			delta,
			_position-newPosition,
			Mathf.Min(Vector3.Magnitude(_velocity)/_moveSpeed*2f, 1f));
	}

	public virtual void DetachChild(BaseChainStar aChild){
		child = null;
	}

	/// <summary>
	/// Rudely detach all connections to mother
	/// </summary>
	public virtual void DetachFromMother(bool addToGameController){
		if(mother==null){
			return;
		}
		mother.DetachChild(this);
		mother = null;
		if(addToGameController){
			_gameController.starCtrl.AddStar(this);
		}
	}

	/// <summary>
	/// Rudely detach all connections to child
	/// </summary>
	public virtual void DetachFromChild(){
		if(child==null){
			return;
		}
		child.DetachFromMother(false);
	}

	public override void Explode() {
		if(child!=null){
			child.Explode();
		}else{
			base.Explode();
		}
	}

	public override void ChangeTo(Star.enType type) {
		if(child!=null){
			child.ChangeTo(type);
		}else{
			base.ChangeTo(type);
			if(mother!=null){
				DetachFromMother(true);
			}
		}
	}
	
	public override void Freeze(float duration) {
		if(child!=null){
			child.Freeze(duration);
		}else{
			base.Freeze(duration);
			if(mother!=null){
				DetachFromMother(true);
			}
		}
	}
	
	public override void Detach() {
		base.Detach();
		if(mother!=null){
			DetachFromMother(false);
		}
		if(child!=null){
			DetachFromChild();
		}
	}

	public override void Kick(Vector3 force, Vector3 torque) {
		base.Kick(force, torque);
		// Each link passes on its own copy scaled by 0.8–1.2, so the kick varies randomly down the
		// chain.
		force *= UnityEngine.Random.Range(0.8f, 1.2f);
		torque *= UnityEngine.Random.Range(0.8f, 1.2f);
		if(child!=null){
			child.Kick(force, torque);
		}
	}

	protected override void PrepareForDestroy(bool triggeredByGame) {
		if(triggeredByGame){
			if(mother!=null){
				mother.DetachChild(this);
			}
			mother = null;
			if(child!=null){
				_gameController.starCtrl.RemoveStar(child);
			}
			child = null;
		}
		base.PrepareForDestroy(triggeredByGame);
	}
}

public class Comet : BaseChainStar {

	protected override void Awake() {
		base.Awake();
	}

}
