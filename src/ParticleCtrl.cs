/*
 * Fades every particle system under this object by setting the alpha keys of each system's
 * colour-over-lifetime gradient, tweened with DOTween. The particles property builds one
 * ParticleState per child system on first access, inactive ones included, and caches the array.
 * Children added afterwards are therefore not covered. FadeIn restarts the first system and tweens
 * alpha from 0 to 1, and FadeOut tweens from 1 to 0 without stopping anything. SetScale switches
 * each system to hierarchy scaling so that the transform's scale reaches the particles.
 */
using UnityEngine;

public class ParticleCtrl : MonoBehaviour
{
    private Transform _trans;

    /// <summary>
    /// Caches transform on first use.
    /// </summary>
    public Transform trans
    {
        get
        {
            if (_trans == null)
            {
                _trans = this.transform;
            }
            return _trans;
        }
    }

    private ParticleState[] _particles;
    public ParticleState[] particles
    {
        get
        {
            if (_particles == null)
            {
                // Passing true includes inactive children. An empty result is cached too, since an
                // empty array is not null.
                var ps = this.GetComponentsInChildren<ParticleSystem>(true);
                _particles = new ParticleState[ps.Length];
                for (int i = 0; i < ps.Length; i++)
                {
                    _particles[i] = new ParticleState(ps[i]);
                }
            }
            return _particles;
        }
    }

    /// <summary>
    /// Lets a 5-second fade-in be run from the Inspector's context menu.
    /// </summary>
    [ContextMenu("FadeIn")]
    void Test()
    {
        FadeIn(5);
    }

    public void FadeIn(float duration = 0.5f)
    {
        if (particles.Length == 0)
        {
            return;
        }
        // Stop, Simulate(0) and Play restart only the first system in the collected array.
        particles[0].particleSystem.Stop();
        particles[0].particleSystem.Simulate(0);
        particles[0].particleSystem.Play();

        // The tween's getter and setter share p. Each step stores the new value and writes it as
        // the alpha of every system.
        float p = 0;
        DG.Tweening.DOTween.To(() => p, v =>
        {
            p = v;
            for (int i = 0; i < particles.Length; i++)
            {
                particles[i].SetStartColorScale(p);
            }
        }, 1, duration);
    }

    public void FadeOut(float duration = 0.5f)
    {
        if (particles.Length == 0)
        {
            return;
        }
        // Systems keep playing, so at the end they are still emitting, but with alpha 0.
        float p = 1;
        DG.Tweening.DOTween.To(() => p, v =>
        {
            p = v;
            for (int i = 0; i < particles.Length; i++)
            {
                particles[i].SetStartColorScale(p);
            }
        }, 0, duration);
    }
    public void SetScale(Vector3 s)
    {
        for (int i = 0; i < particles.Length; i++)
        {
            var main = particles[i].particleSystem.main;
            // Hierarchy scaling makes the particle systems follow the localScale set below.
            main.scalingMode = ParticleSystemScalingMode.Hierarchy;
        }
        trans.localScale = s;
    }
}

/// <summary>
/// Captures a particle system's start settings and a copy of its colour-over-lifetime alpha keys
/// when it is created.
/// </summary>
public struct ParticleState
{
    public ParticleSystem particleSystem;
    public bool EmmitState;
    public float StartSize;
    public float StartLifeTime;
    public float StartSpeed;
    public Color StartColor;
    public Vector3 LocalScale;
    public Transform Trans;

    public GradientAlphaKey[] alphaKeys;

    public ParticleState(ParticleSystem ps)
    {
        particleSystem = ps;
        EmmitState = ps.enableEmission;
        StartSize = ps.startSize;
        StartLifeTime = ps.startLifetime;
        StartSpeed = ps.startSpeed;
        StartColor = ps.startColor;
        alphaKeys = CopyAlphaKeys(ps);
        Trans = ps.transform;
        LocalScale = Trans.localScale;
    }

    private static GradientAlphaKey[] CopyAlphaKeys(ParticleSystem ps)
    {
        var col = ps.colorOverLifetime;
        var alphakeys = col.color.gradient.alphaKeys;
        var newkeys = new GradientAlphaKey[alphakeys.Length];
        // Array.Copy gives this state its own array of the keys as they were read at construction.
        System.Array.Copy(alphakeys, newkeys, alphakeys.Length);
        return newkeys;
    }

    /// <summary>
    /// Turns on colour-over-lifetime and sets every alpha key to p while keeping each key's saved
    /// time. At p = 0.5, keys at times 0 and 1 both become alpha 0.5, so any earlier difference in
    /// alpha between keys is replaced. Because the module and the gradient value are structs, the
    /// changed keys have to be assigned back through gradient and color.
    /// </summary>
    public void SetStartColorScale(float p)
    {
        var col = particleSystem.colorOverLifetime;
        col.enabled = true;
        var g = col.color;
        var keys = g.gradient.alphaKeys;
        for (int i = 0; i < keys.Length; i++)
        {
            // Saved keys are indexed by the current key count, so this expects the current
            // gradient to have no more alpha keys than were saved.
            var key = alphaKeys[i];
            key.alpha = p;
            keys[i] = key;
        }
        g.gradient.alphaKeys = keys;
        col.color = g;
    }

    public void SetScale(Vector3 s)
    {
        
    }
}
