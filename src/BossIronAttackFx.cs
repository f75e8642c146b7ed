/*
 * Plays a one-shot attack effect. Play activates the object, starts the particle system and runs a
 * sequence on the background sprite: a fade of its alpha from 0 to 0.6 over 0.5 s, a 1 s hold,
 * then a fade back to 0 over 0.5 s. When the fade-in ends, an optional receiver is sent a message
 * by name. When the whole sequence ends, the object deactivates itself. isPlaying blocks a second
 * Play until the sequence finishes or Reset runs, and disabling the object kills the sequence.
 */
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

public class BossIronAttackFx : MonoBehaviour
{
    /// <summary>
    /// Only the RGB part matters here, because the alpha is rewritten before each tween target is
    /// built.
    /// </summary>
    private Color bgColor = new Color(0.149f, 0.972f, 1.0f, 0f);
    private bool isPlaying = false;

    private Sequence bgSeq;

    //-----------------------------------------------------

    [System.NonSerialized]
    public GameObject onAnimAppearRecevier;
    [System.NonSerialized]
    public string onAnimAppearMethod;

    //-----------------------------------------------------

    [Header("Linked Objects")]
    public ParticleSystem particle;
    public SpriteRenderer bg;

    //-----------------------------------------------------

    public void Play()
    {
        if (isPlaying) return;
        isPlaying = true;

        gameObject.SetActive(true);
        particle.Play();

        // Snaps the sprite to fully transparent, then raises the field's alpha so the fade-in
        // tween takes 0.6 as its target.
        bgColor.a = 0f;
        bg.color = bgColor;
        bgColor.a = 0.6f;

        Tweener tS = HOTween.To(bg,
                                0.5f,
                                new TweenParms().Prop("color", bgColor)
                                                .OnComplete(OnAnimAppear) );
        // Color is a struct, so the fade-in keeps its own 0.6 target; reusing the field for the
        // fade-out's target of 0 does not change it.
        bgColor.a = 0f;
        Tweener tE = HOTween.To(bg,
                                0.5f,
                                new TweenParms().Prop("color", bgColor) );

        bgSeq = new Sequence(new SequenceParms().OnComplete(OnAnimDidFinish));
        bgSeq.Append(tS);
        bgSeq.AppendInterval(1.0f);
        bgSeq.Append(tE);

        bgSeq.Play();
    }

    private void OnAnimAppear()
    {
        if (onAnimAppearRecevier != null 
         && onAnimAppearMethod != null)
        {
            onAnimAppearRecevier.SendMessage(onAnimAppearMethod);
        }
    }

    private void OnAnimDidFinish()
    {
        isPlaying = false;
        gameObject.SetActive(false);
    }

    private void KillTweens()
    {
        if (bgSeq != null)
        {
            HOTween.Kill(bgSeq);
            bgSeq = null;
        }
    }

    public void Reset()
    {
        if (isPlaying)
        {
            isPlaying = false;

            particle.Stop();
            // Killing the sequence also drops its OnComplete, so OnAnimDidFinish will not run
            // later for this play.
            KillTweens();

            gameObject.SetActive(false);
        }
    }

    private void OnDisable()
    {
        KillTweens();
    }
}
