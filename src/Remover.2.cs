/*
 * Destroys an object once it has fallen out of the camera's view, or on game reset, and hands the
 * object to onDestroyed first. It measures bounds from the model's renderer when a model is set,
 * else from its own.
 */
using UnityEngine;

public class Remover : MonoBehaviour
{
    public GameObject model;
    public ActionDelegate onDestroyed;

    private Camera cam;
    private Vector3 position;
    private bool hasBecomeVisible, checkPosition;
    private Renderer renderer;


    void Start()
    {
        cam = GameController.cameraPerspective ? GameController.cameraPerspective : Camera.main;

        if (model == null)
        {
            renderer = GetComponent<Renderer>();
        }
        else
        {
            renderer = model.GetComponent<Renderer>();
            // With a model the position check runs from the first frame; otherwise it starts only
            // after the renderer has been seen and then becomes invisible.
            checkPosition = true;
        }

        if (renderer == null)
            Debug.LogWarning("Remover: Renderer not found!");
    }

    void Update()
    {
        if (renderer == null)
            return;

        if (checkPosition)
        {
            position = transform.position;
            position.y += renderer.bounds.size.y;

            // The object survives while a point one bounds-height above it is at or above the
            // bottom screen edge and in front of the camera in z; with the camera at z = -10, an
            // object at z = -11 is removed.
            if (cam.WorldToScreenPoint(position).y >= 0 && position.z > cam.transform.position.z)
            {
                return;
            }

            DestroyGameObject();
        }
    }

    void OnBecameVisible()
    {
        hasBecomeVisible = true;
    }

    void OnBecameInvisible()
    {
        if (hasBecomeVisible)
        {
            checkPosition = true;
        }
    }

    private void DestroyGameObject()
    {
        if (onDestroyed != null)
        {
            onDestroyed(gameObject);
        }

        Destroy(gameObject);
    }

    void OnEnable()
    {
        EventManager.OnGameReset += DestroyGameObject;
    }

    void OnDisable()
    {
        UnregisterEvents();
    }

    void OnDestroy()
    {
        UnregisterEvents();
    }

    private void UnregisterEvents()
    {
        EventManager.OnGameReset -= DestroyGameObject;
    }

    public delegate void ActionDelegate(GameObject obj);
}
