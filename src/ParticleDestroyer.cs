/*
 * Removes or deactivates its object after a delay. Get returns the attached component, adding one
 * if needed. Run starts a coroutine that waits lifetime seconds, then deactivates the object if
 * OnlyDeactivate is set or destroys it otherwise, and finally invokes an optional callback. With
 * AlsoDoWhenGameReset set, the same action also runs on the game reset event.
 */
using System.Collections;
using UnityEngine;

public class ParticleDestroyer : MonoBehaviour
{
	[System.NonSerialized]
	public float lifetime = 1f;

	public bool OnlyDeactivate;

	public bool AlsoDoWhenGameReset;

    private ParticleSystem particleSystem;

	public static ParticleDestroyer Get(GameObject go)
	{
		var pd = go.GetComponent<ParticleDestroyer>();
		if (pd == null)
		{
			pd = go.AddComponent<ParticleDestroyer>();
		}
		return pd;
	}
    
	private void Awake()
	{
		particleSystem = GetComponent<ParticleSystem>();
	}

	private IEnumerator CheckIfAlive(System.Action callback = null)
    {
        // WaitForSeconds uses scaled time, so a slowed or zero timeScale delays the action.
        yield return new WaitForSeconds(lifetime);

		DoAction();

		if (callback != null)
        {
            // Destroy takes effect at the end of the frame, so the callback still runs after
            // DoAction.
            callback();
        }
    }

	private void DoAction()
	{
		if (OnlyDeactivate)
		{
			gameObject.SetActive(false);
		}
		else
		{
			Destroy(gameObject);
		}
	}

    private void OnEnable()
    {
		if (AlsoDoWhenGameReset)
		{
			EventManager.OnGameReset += DoAction;
		}
    }

    private void OnDisable()
    {
        UnregisterEvents();
    }

    private void OnDestroy()
    {
        UnregisterEvents();
    }

    private void UnregisterEvents()
    {
		if (AlsoDoWhenGameReset)
		{
			EventManager.OnGameReset -= DoAction;
		}
    }

	/// <summary>
	/// The coroutine belongs to this component, so deactivating the object before lifetime passes
	/// stops it, and neither DoAction nor the callback runs.
	/// </summary>
	public void Run(System.Action callback = null)
	{
		StartCoroutine(CheckIfAlive(callback));
	}
}
