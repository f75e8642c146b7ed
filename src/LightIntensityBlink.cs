/*
 * Flickers the sibling Light after an optional delay. Each frame first counts the delay down in
 * scaled or unscaled time. For duration seconds it then sets a random intensity between
 * minIntensity and the intensity read at Start. After that it holds finalIntensity and can destroy
 * the object.
 */
using UnityEngine;

[RequireComponent(typeof(Light))]
public class LightIntensityBlink : MonoBehaviour
{
    private Light light;

    public float duration = 1.0f;
    public float delay;
    public float finalIntensity;
    public float minIntensity = 1f;
    public bool autodestruct = false;
	public bool useUnscaledTime = false;

    private float baseIntensity;

    float p_lifetime;
    float p_delay;

    void Awake()
    {
        light = GetComponent<Light>();
    }

    void Start()
    {
        baseIntensity = light.intensity;
    }

    void OnEnable()
    {
        // Re-enabling restarts the sequence. With a delay, the light stays off until the countdown
        // crosses zero.
        p_lifetime = 0f;
        p_delay = delay;
        if (delay > 0)
        {
            light.enabled = false;
        }
    }

    void Update()
    {
		float timeDelta = !useUnscaledTime? Time.deltaTime: Time.unscaledDeltaTime;
        if (p_delay > 0)
        {
            p_delay -= timeDelta;
            if(p_delay <= 0)
            {
                light.enabled = true;
            }
        }
        else
        {
            // Example: duration 1 at 60 fps gives about 60 random picks. After that,
            // finalIntensity is written every frame until the object is destroyed or disabled.
            if ((p_lifetime / duration) < 1f)
            {
                light.intensity = Random.Range(minIntensity, baseIntensity);
                p_lifetime += timeDelta;
            }
            else
            {
                light.intensity = finalIntensity;
                if (autodestruct)
                {
                    Destroy(gameObject);
                }
            }
        }
    }
}
