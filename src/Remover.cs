/*
 * When its renderer leaves every camera's view, calls onDestroyed if set, then destroys model, or
 * itself when model is unset.
 */
using UnityEngine;

public class Remover : MonoBehaviour {

	public delegate void ActionDelegate();

	public GameObject model;
	public ActionDelegate onDestroyed;

	void OnBecameInvisible() {
		if (onDestroyed != null) onDestroyed.Invoke();
		
		if (model != null) 
			Object.Destroy(model);
		else 
			Object.Destroy(gameObject);
	}
}
