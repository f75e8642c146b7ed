/*
 * Draws a slash trail along the path the object moves, emitting flame particles from its own
 * ParticleSystem and smoke from the one on its first child. While shown, Update emits along the
 * segment from the last drawn position to the current one whenever x or y has changed; z is
 * ignored. Hide deactivates the object at once when no particles are alive and otherwise enables
 * the ParticleDestroyer component instead; Show disables that component again.
 */
using System;
using System.Linq;
using UnityEngine;

public class PowerSlashParticle : MonoBehaviour
{
    private Vector3 lastPos = Vector3.zero;
    private Color32 flameColor1 = new Color32(255, 255, 255, 255);
    private Color32 flameColor2 = new Color32(160, 0, 0, 255);
    private Color32 smokeColor1 = new Color32(134, 135, 135, 255);
    private Color32 smokeColor2 = new Color32(96, 96, 96, 75);

    private ParticleSystem ps1;
    private ParticleSystem ps2;
    private ParticleDestroyer particleDestroyer;
    private bool isVisible = false;

    private void Awake()
    {
        ps1 = GetComponent<ParticleSystem>();
        ps2 = this.transform.GetChild(0).GetComponent<ParticleSystem>();
        particleDestroyer = GetComponent<ParticleDestroyer>();
    }

    private void Update()
    {
        if (isVisible)
        {
            Vector3 newPos = this.transform.position;
            if (newPos.x != lastPos.x || newPos.y != lastPos.y)
            {
                Draw(lastPos, newPos);
                lastPos = newPos;
            }
        }  
    }

    public void Show()
    {
        if (!isVisible)
        {
            isVisible = true;
            this.gameObject.SetActive(true);
            particleDestroyer.enabled = false;
            // Starting from the current position keeps the first segment from reaching back to
            // where the object was when it was last hidden.
            lastPos = this.transform.position;
        }
    }

    public void Hide()
    {
        if (isVisible)
        {
            isVisible = false;
            if (ps1.particleCount == 0 && ps2.particleCount == 0)
            {
                this.gameObject.SetActive(false);
            }
            else
            {
                particleDestroyer.enabled = true;
            }
        }
    }

    public void Draw(Vector3 point1, Vector3 point2)
    {
        float distance = Vector3.Distance(point1, point2);
        int emitCount = 0;
        {
            // Particle counts grow with segment length but have a floor: distance 2 gives 30 flame
            // and 6 smoke particles, and distance 0.1 gives 5 and 2.
            emitCount = Mathf.Max(5, (int)(distance * 15.0f));
            for (int i = 0; i < emitCount; i++)
            {
                ParticleSystem.EmitParams emitParams = new ParticleSystem.EmitParams();
                emitParams.startColor = Color.Lerp(flameColor1, flameColor2, UnityEngine.Random.Range(0.0f, 1.0f));
                emitParams.startLifetime = 0.5f;
                // The fraction runs from 0 up to but not including 1, so point2 itself is left for
                // the next segment, which starts there.
                emitParams.position = Vector3.Lerp(point1, point2, (float)i / (float)emitCount);
                emitParams.rotation = UnityEngine.Random.Range(0.0f, 360.0f);
                emitParams.startSize = UnityEngine.Random.Range(0.9f, 1.2f);
                this.ps1.Emit(emitParams, 1);
            }
        }

        {
            emitCount = Mathf.Max(2, (int)(distance * 3.0f));
            for (int i = 0; i < emitCount; i++)
            {
                ParticleSystem.EmitParams emitParams = new ParticleSystem.EmitParams();
                emitParams.position = Vector3.Lerp(point1, point2, (float)i / (float)emitCount);
                emitParams.startSize = UnityEngine.Random.Range(0.8f, 1.0f);
                emitParams.startLifetime = 0.8f;
                emitParams.startColor = Color32.Lerp(smokeColor1, smokeColor2, UnityEngine.Random.Range(0.0f, 1.0f));
                this.ps2.Emit(emitParams, 1);
            }
        }
    }
}
