/*
 * Draws a line of particles between two points using the particle system on this object and the
 * one on its first child. The first emits small, short-lived particles; the second emits larger,
 * longer-lived ones that drift. Both blend their colors between two fixed tints.
 */
using UnityEngine;

public class ShapeRegeneraionFx : MonoBehaviour
{
    private ParticleSystem ps1;
    private ParticleSystem ps2;
    Color32 c11 = new Color32(247, 255, 0, 185);
    Color32 c12 = new Color32(136, 255, 0, 255);
    Color32 c21 = new Color32(247, 255, 0, 125);
    Color32 c22 = new Color32(136, 255, 0, 125);

    void Awake()
    {
        ps1 = GetComponent<ParticleSystem>();
        ps2 = transform.GetChild(0).GetComponent<ParticleSystem>();
    }

    public void Play(Vector3 point1, Vector3 point2)
    {
        gameObject.SetActive(true);

        float len = Vector3.Distance(point1, point2);
        int count = Mathf.Max(5, (int)(len * 30));
        // About 2% of the samples are dropped at each end; for a length of 2, count is 60 and
        // batch 1, so 58 particles go at fractions 1/60 to 58/60, and since i stays below count
        // the line never quite reaches point2.
        int batch = (int)(count * 0.02f);
        ParticleSystem.EmitParams p;
        for (int i = batch; i < count - batch; i++)
        {
            p = new ParticleSystem.EmitParams();
            p.position = Vector3.Lerp(point1, point2, (float)i / count);
            p.startSize = UnityEngine.Random.Range(0.05f, 0.1f);
            p.startLifetime = UnityEngine.Random.Range(0.3f, 0.6f);
            p.startColor = Color32.Lerp(c11, c12, UnityEngine.Random.Range(0.0f, 1.0f));
            ps1.Emit(p, 1);
        }

        count = Mathf.Max(5, (int)(len * 20));
        batch = (int)(count * 0.02f);
        for (int i = batch; i < count - batch; i++)
        {
            p = new ParticleSystem.EmitParams();
            p.position = Vector3.Lerp(point1, point2, (float)i / count);
            // Only x and y get a random drift, so these particles stay in the plane of the line's
            // z.
            p.velocity = new Vector3(UnityEngine.Random.Range(-0.25f, 0.25f), UnityEngine.Random.Range(-0.25f, 0.25f), 0);
            p.startSize = UnityEngine.Random.Range(0.1f, 0.3f);
            p.startLifetime = UnityEngine.Random.Range(0.75f, 1.5f);
            p.startColor = Color32.Lerp(c21, c22, UnityEngine.Random.Range(0.0f, 1.0f));
            ps2.Emit(p, 1);
        }
    }
}
