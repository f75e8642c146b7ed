/*
 * Slows every live particle each frame by multiplying its velocity by velocityBreak, and adds a
 * small downward push to any particle whose vertical velocity is below 0.001. The result is
 * written back to the system.
 */
using UnityEngine;

public class ParticleVelocityStopper : MonoBehaviour
{
    public float velocityBreak = 0.9f;

    private ParticleSystem particleSystem;
    private ParticleSystem.Particle[] p;
    private int l;
    
    private void Awake()
    {
        particleSystem = GetComponent<ParticleSystem>();
    }

    private void LateUpdate()
    {
        // The buffer is rebuilt each frame; GetParticles returns how many particles it filled, and
        // only that many are written back.
        p = new ParticleSystem.Particle[particleSystem.particleCount + 1];
        l = particleSystem.GetParticles(p);

        int i = 0;
        float dt = Time.deltaTime;

        while (i < l)
        {
            // The damping is per frame: at 0.9, ten frames leave about 0.35 of the starting speed.
            Vector3 v = p[i].velocity * velocityBreak;
            if (v.y < 0.001f)
            {
                // For example, dt 0.02 lowers y by 0.04 on this frame.
                v.y -= 2f * dt;
            }
            p[i].velocity = v;
            i++;
        }

        particleSystem.SetParticles(p, l);
    }
}
