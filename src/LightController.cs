/*
 * Dims and restores a Light's intensity with HOTween when EventManager raises fade events, and
 * puts it back on game reset. defaultIntensity, read in Awake, is the reference for both
 * directions. Awake publishes the instance, and active searches the scene if it is read before any
 * Awake.
 */
using UnityEngine;
using Holoville.HOTween;
using miraTo;

public class LightController : MonoBehaviour
{
    Light light;
    bool fading;
    float defaultIntensity;
    static LightController _active;
    public static LightController active
    {
        get
        {
            // FindObjectOfType returns only active objects, so the lookup can still give null.
            if (_active == null) {
                _active = FindObjectOfType<LightController>();
            }
            return _active;
        }
    }

    void Awake()
    {
        _active = this;
        light = GetComponent<Light>();
        defaultIntensity = light.intensity;
    }

    void FadeToBlack(float amount, float time, float delay)
    {
        fading = true;
        HOTween.To(light, time, new TweenParms()
                   .IntId(Config.tweenIdGame)
                   .Prop("intensity", defaultIntensity * (1.0f - amount))
                   .Delay(delay)
                   .OnComplete(OnFadeDidFinish)
        );
    }

    void FadeToWhite(float time, float delay)
    {
        fading = true;
        HOTween.To(light, time, new TweenParms()
                   .IntId(Config.tweenIdGame)
                   .Prop("intensity", defaultIntensity)
                   .Delay(delay)
                   .OnComplete(OnFadeDidFinish)
        );
    }

    void OnFadeDidFinish()
    {
        fading = false;
    }

    void Reset()
    {
        // Intensity is restored only when a fade has not reported completion.
        if (fading) {
            light.intensity = defaultIntensity;
            fading = false;
        }
    }

    void OnEnable()
    {
        // Subscribed while enabled; OnDisable and OnDestroy both remove these handlers.
        EventManager.OnFadeToBlack += FadeToBlack;
        EventManager.OnFadeToWhite += FadeToWhite;
        EventManager.OnGameReset += Reset;
    }

    void OnDisable()
    {
        UnregisterEvents();
    }

    void OnDestroy()
    {
        UnregisterEvents();
    }

    void UnregisterEvents()
    {
        EventManager.OnFadeToBlack -= FadeToBlack;
        EventManager.OnFadeToWhite -= FadeToWhite;
        EventManager.OnGameReset -= Reset;
    }
}
