/*
 * Plays a one-shot electric burst over an obstacle's polygon. Init triangulates the shape and
 * scales particle counts by its area, and Update then fires up to three timed emission steps into
 * three particle systems. Each step emits bolt, sparkle and glow particles at random points inside
 * the polygon. After the last step, playback stops and the ParticleDestroyer on the object is
 * enabled.
 */
using UnityEngine;
using miraTo;

public class ObstacleElectricity : MonoBehaviour
{
    [Header("Linked Objects")]
    public ParticleSystem sparkle;
    public ParticleSystem glow;

    int step = 0;
    float animTime = 0;
    /// <summary>
    /// Per-step particle counts before area scaling; sparkle and glow have only two entries, so the
    /// third step emits bolts only.
    /// </summary>
    int[] electricityCount = new int[] { 20, 20, 10 };
    int[] glowCount = new int[] { 40, 30 };
    int[] sparkleCount = new int[] { 30, 20 };
    /// <summary>
    /// Start time in seconds of each step; the last entry also marks the end of the animation.
    /// </summary>
    float[] stepTimes = new float[] { 0.00f, 0.15f, 0.30f };
    bool isPlaying = true;

    int[] shapeTriangles;
    Vector3[] shapeVertices;
    float shapeAreaFactor;
    ParticleSystem electricity;
    ParticleDestroyer destoryer;

    Color32 sparkleColor1 = new Color32(94, 255, 255, 255);
    Color32 sparkleColor2 = new Color32(255, 255, 255, 55);

    Color32 glowColor1 = new Color32(0, 205, 255, 185);
    Color32 glowColor2 = new Color32(37, 255, 255, 55);

    private void Awake()
    {
        electricity = GetComponent<ParticleSystem>();
        destoryer = ParticleDestroyer.Get(gameObject);
    }

    public void Init(ObstacleShape obstacleShape)
    {
        iMath.Triangulate(obstacleShape.shapePoints, out shapeVertices, out shapeTriangles);
        // Counts are multiplied by twice the current area; for an area of 0.5, the first step
        // emits 20 bolts, 30 sparkles and 40 glows.
        shapeAreaFactor = obstacleShape.currentArea * 2f;
        animTime = 0;
        // -1 means no step has fired yet, so the first frame with positive time fires step 0,
        // whose time is 0.
        step = -1;

        isPlaying = true;
    }

    void Update()
    {
        if (isPlaying == true)
        {
            animTime += Time.deltaTime;

            // At most one step advances per frame, even if several step times have passed.
            if (stepTimes[step + 1] < animTime)
            {
                step += 1;

                if (step < electricityCount.Length)
                {
                    EmitElectiricty((int)(shapeAreaFactor * electricityCount[step]));
                }

                if (step < sparkleCount.Length)
                {
                    EmitSparkle((int)(shapeAreaFactor * sparkleCount[step]));
                }

                if (step < glowCount.Length)
                {
                    EmitGlow((int)(shapeAreaFactor * glowCount[step]));
                }

                // Finishing stops Update before it would index past the end of stepTimes.
                if (step == stepTimes.Length - 1)
                {
                    OnAnimationDidFinish();
                }
            }
        }
    }

    void OnAnimationDidFinish()
    {
        isPlaying = false;
        destoryer.enabled = true;
    }

    void EmitElectiricty(int count)
    {
        for (int i = 0; i < count; i++)
        {
            var emitParams = new ParticleSystem.EmitParams();
            emitParams.position = iMath.GetRandomPointInPolygon(shapeTriangles, shapeVertices);
            // Random.Range(0, 2) picks 0 or 1, which gives each x and y component a random sign; z
            // is always negative.
            emitParams.velocity = new Vector3(Random.Range(0.05f, 0.1f) * (Random.Range(0, 2) == 0 ? -1 : 1), Random.Range(0.05f, 0.1f) * (Random.Range(0, 2) == 0 ? -1 : 1), -Random.Range(0.05f, 0.1f));
            emitParams.startSize = Random.Range(0.25f, 1.0f);
            emitParams.startLifetime = Random.Range(0.5f, 1.0f);
            emitParams.startColor = new Color32(83, 255, 255, 255);
            electricity.Emit(emitParams, 1);
        }

        // Every live particle, including those from earlier steps, gets a new random rotation
        // after each bolt emission.
        var particles = new ParticleSystem.Particle[electricity.particleCount];
        var particleCount = electricity.GetParticles(particles);

        for (int i = 0; i < particleCount; i++)
        {
            particles[i].rotation = Random.Range(0f, 360f);
        }

        electricity.SetParticles(particles, particleCount);
    }

    void EmitSparkle(int count)
    {
        for (int i = 0; i < count; i++)
        {
            // j runs from 0 toward 1 across the batch, so colours fade from the first colour to
            // the second in emission order; a zero count skips the loop.
            float j = (float)i / count;
            var emitParams = new ParticleSystem.EmitParams();
            emitParams.position = iMath.GetRandomPointInPolygon(shapeTriangles, shapeVertices);
            emitParams.velocity = new Vector3(Random.Range(0.1f, 0.5f) * (Random.Range(0, 2) == 0 ? -1 : 1), Random.Range(0.1f, 0.5f) * (Random.Range(0, 2) == 0 ? -1 : 1), -Random.Range(0.1f, 1f));
            emitParams.startSize = Random.Range(0.05f, 0.2f);
            emitParams.startLifetime = Random.Range(1f, 2.5f);
            emitParams.startColor = Color32.Lerp(sparkleColor1, sparkleColor2, j);
            sparkle.Emit(emitParams, 1);
        }
    }

    void EmitGlow(int count)
    {
        for (int i = 0; i < count; i++)
        {
            float j = (float)i / count;
            var emitParams = new ParticleSystem.EmitParams();
            emitParams.position = iMath.GetRandomPointInPolygon(shapeTriangles, shapeVertices);
            emitParams.velocity = new Vector3(Random.Range(0f, 0.3f) * (Random.Range(0, 2) == 0 ? -1 : 1), Random.Range(0f, 0.3f) * (Random.Range(0, 2) == 0 ? -1 : 1), -Random.Range(0f, 0.3f));
            emitParams.startSize = Random.Range(0.25f, 0.5f);
            emitParams.startLifetime = Random.Range(1f, 2f);
            emitParams.startColor = Color32.Lerp(glowColor1, glowColor2, j);
            glow.Emit(emitParams, 1);
        }
    }

    void DestroyGameObject()
    {
        Destroy(gameObject);
    }
}
