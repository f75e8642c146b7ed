using System.Collections.Generic;
using UnityEngine;

namespace GameLogic
{
    /// <summary>
    /// The blade's finger trail ("Slash Trail 1" for a normal blade, "Slash Trail 2" for the power slash) and the
    /// bursts along each cut ("SlashFx_1" / "SlashFx_3" on the game screen).
    /// </summary>
    public class SlashTrail
    {
        private Transform m_normalTrail;
        private Transform m_powerTrail;
        private Transform m_current;
        private SlashType m_type = SlashType.Normal;
        private bool m_drawing;
        private readonly List<SlashRay> m_rays = new List<SlashRay>();

        public void Init()
        {
            m_normalTrail = CreateTrail("Slash Trail 1");
            m_powerTrail = CreateTrail("Slash Trail 2");
            m_current = m_type == SlashType.PowerSlash ? m_powerTrail : m_normalTrail;
        }

        /// <summary>
        /// Moves the trail to the finger (a world point); the first point after a stop starts a new trail there.
        /// </summary>
        public void Draw(Vector3 worldPos)
        {
            if (m_current == null)
            {
                return;
            }
            m_current.position = worldPos;
            if (!m_drawing)
            {
                m_drawing = true;
                PowerSlashParticle particle = m_current.GetComponent<PowerSlashParticle>();
                if (particle != null)
                {
                    particle.Show();
                }
                else
                {
                    m_current.gameObject.SetActive(true);
                }
            }
        }

        public void Stop()
        {
            if (!m_drawing)
            {
                return;
            }
            m_drawing = false;
            if (m_current == null)
            {
                return;
            }
            PowerSlashParticle particle = m_current.GetComponent<PowerSlashParticle>();
            if (particle != null)
            {
                particle.Hide();
            }
            else
            {
                m_current.gameObject.SetActive(false);
            }
        }

        public void SetSlashType(SlashType type)
        {
            Stop();
            m_type = type;
            m_current = type == SlashType.PowerSlash ? m_powerTrail : m_normalTrail;
        }

        /// <summary>
        /// A burst along the cut from p1 to p2 (points on the shape), shifted like the removed piece.
        /// </summary>
        public void ShowSlashParticles(Vector2 p1, Vector2 p2, Vector3 force, Vector3 positionOffset)
        {
            SlashRay ray = GetRay(m_type);
            if (ray == null)
            {
                return;
            }
            Vector3 mid = new Vector3((p1.x + p2.x) * 0.5f, (p1.y + p2.y) * 0.5f, 0f) + positionOffset;
            BoundaryShape shape = GameController.active.boundaryShape;
            Vector3 worldPos = shape != null ? shape.transform.TransformPoint(mid) : mid;
            // Particles turn clockwise for a positive angle, so the cut's direction is negated.
            float rad = -Mathf.Atan2(p2.y - p1.y, p2.x - p1.x);
            ray.Init(worldPos, Vector2.Distance(p1, p2), rad);
        }

        private SlashRay GetRay(SlashType type)
        {
            for (int i = m_rays.Count - 1; i >= 0; i--)
            {
                SlashRay ray = m_rays[i];
                if (ray.gameObject == null)
                {
                    m_rays.RemoveAt(i);
                }
                else if (ray.type == type && !ray.gameObject.activeSelf)
                {
                    return ray;
                }
            }
            Transform fx = EffectTools.new2DEffect(type == SlashType.PowerSlash ? "SlashFx_3" : "SlashFx_1");
            if (fx == null)
            {
                return null;
            }
            fx.gameObject.AddComponent<UIDepth>().ResetOrder();
            SlashRay created = new SlashRay(type, fx);
            m_rays.Add(created);
            return created;
        }

        private static Transform CreateTrail(string key)
        {
            GameObject prefab = Singleton<GameLogicMgr>.Instance.res.GetPrefab(key);
            if (prefab == null)
            {
                return null;
            }
            GameObject go = Object.Instantiate(prefab);
            Transform container = GameController.active.fxContainer != null ? GameController.active.fxContainer : GameController.active.transform;
            go.transform.SetParent(container, true);
            go.SetActive(false);
            return go.transform;
        }
    }
}
