/*
 * Shows an effect that stays up until it is stopped. Play activates the object, starts every ring
 * and fades the background sprite's alpha from 0 to 0.6 over 0.5 s, then messages an optional
 * receiver by name. Stop(delay) stops the rings and, after the delay, fades the background to 0
 * over 0.75 s, then deactivates the object. Reset skips that fade: it stops the rings with true,
 * kills the background tweens and deactivates at once.
 */
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

public class BossTimeAttackFx : MonoBehaviour
{
    private Color bgColor = new Color(0.427f, 0.964f, 0.243f, 0f);
    private bool isPlaying = false;

    //-----------------------------------------------------

    [System.NonSerialized]
    public GameObject onAnimAppearRecevier;
    [System.NonSerialized]
    public string onAnimAppearMethod;

    //-----------------------------------------------------

    [Header("Linked Objects")]
    public InnerRingAnimation[] rings;
    public SpriteRenderer bg;

    //-----------------------------------------------------

    public void Play()
    {
        if (isPlaying) return;
        isPlaying = true;

        gameObject.SetActive(true);
        foreach (var ring in rings)
        {
            ring.Play();
        }

        bgColor.a = 0f;
        // A fade-out still pending from Stop is killed here so it cannot override the new fade-in
        // or deactivate the object afterwards.
        HOTween.Kill(bg);
        bg.color = bgColor;
        bgColor.a = 0.6f;

        HOTween.To(bg,
                   0.5f,
                   new TweenParms().Prop("color", bgColor)
                                   .OnComplete(OnAnimAppear));
    }

    private void OnAnimAppear()
    {
        if (onAnimAppearRecevier != null
         && onAnimAppearMethod != null)
        {
            onAnimAppearRecevier.SendMessage(onAnimAppearMethod);
        }
    }

    //-----------------------------------------------------

    public void Stop(float delay)
    {
        if (isPlaying)
        {
            // With isPlaying cleared here, a later Reset does nothing, so the delayed fade-out
            // still runs and then deactivates the object.
            isPlaying = false;

            foreach (var ring in rings)
            {
                ring.Stop();
            }

            bgColor.a = 0f;

            HOTween.To(bg,
                       0.75f,
                       new TweenParms().Delay(delay)
                                       .Prop("color", bgColor)
                                       .OnComplete(OnHideAnimDidFinish) );
        }
    }

    private void OnHideAnimDidFinish()
    {
        gameObject.SetActive(false);
    }

    //-----------------------------------------------------

    public void Reset()
    {
        if (isPlaying)
        {
            isPlaying = false;

            foreach (var ring in rings)
            {
                ring.Stop(true);
            }

            HOTween.Kill(bg);

            gameObject.SetActive(false);
        }
    }
}
