/*
 * After a split, gives each new top-level object a Rigidbody, a BoxCollider if it has no collider,
 * and a Remover wired to onObjectDestroyed. It then throws the object with impulse force and
 * torque, alternating the horizontal direction.
 */
using UnityEngine;
using ShatterToolkit;

public class ShatteredObjectPiece : MonoBehaviour {
	public Vector3 force  = new Vector3(-2.0F, 1.5F, 1F);
	public Vector3 torque = new Vector3(0F, 0F, 15F);
	
	public delegate void ActionDelegate(GameObject[] objs);
	public ActionDelegate onObjectsCreated;
	public Remover.ActionDelegate onObjectDestroyed;
	
	public void PreSplit(Plane[] planes) {
		
	}
	
	public void PostSplit(GameObject[] newGameObjects) {
		if (onObjectsCreated != null) {
			onObjectsCreated(newGameObjects);
		}
		
		int direction = Random.Range(0,2) == 0 ? 1 : -1;
		
		foreach (GameObject go in newGameObjects) {
			if (go.transform.parent == null) {
				Rigidbody rigidbody = go.GetComponent<Rigidbody>();
				if (rigidbody == null) rigidbody = go.AddComponent<Rigidbody>();
				
				if (go.GetComponent<Collider>() == null)
					go.AddComponent<BoxCollider>();
				
				Remover remover = go.AddComponent<Remover>();
				remover.onDestroyed = onObjectDestroyed;
				
				// The force field itself is scaled and flipped, so these changes carry over to
				// later pieces and later splits.
				force.x *= Random.Range(0.8f, 1.2f);
				force.y *= Random.Range(0.8f, 1.2f);
				force.x *= direction;
				direction *= -1;
				
				rigidbody.isKinematic = false;
				rigidbody.AddForce(force, ForceMode.Impulse);
				rigidbody.AddTorque(torque, ForceMode.Impulse);
			}
		}
	}
}
