// Stand-in for UnityEngine.ParticleSystem (Unity engine): keeps its settings, emits and ages particles on the player loop; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemScalingMode { Hierarchy = 0, Local = 1, Shape = 2 }

    public class ParticleSystem : Component
    {
        [SerializeField] float m_Duration = 5f;
        [SerializeField] bool m_Looping = true;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] float m_StartDelay;
        [SerializeField] float m_StartLifetime = 5f;
        [SerializeField] float m_StartSpeed = 5f;
        [SerializeField] float m_StartSizeX = 1f;
        [SerializeField] float m_StartSizeY = 1f;
        [SerializeField] float m_StartRotationZ;
        [SerializeField] Color m_StartColor = Color.white;
        [SerializeField] ParticleSystemScalingMode m_ScalingMode = ParticleSystemScalingMode.Local;
        [SerializeField] int m_MaxParticles = 1000;
        [SerializeField] bool m_EmissionEnabled = true;
        [SerializeField] float m_RateOverTime = 10f;
        [SerializeField] bool m_ColorOverLifetimeEnabled;
        [SerializeField] Gradient m_ColorOverLifetime = new Gradient();

        [NonSerialized] List<Particle> m_Particles;
        [NonSerialized] bool m_Playing, m_Paused;
        [NonSerialized] float m_Time, m_EmitCarry;

        List<Particle> Alive { get { return m_Particles ?? (m_Particles = new List<Particle>()); } }

        public MainModule main { get { return new MainModule(this); } }
        public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule(this); } }

        public bool enableEmission { get { return m_EmissionEnabled; } }
        public float startSize { get { return m_StartSizeX; } }
        public float startLifetime { get { return m_StartLifetime; } }
        public float startSpeed { get { return m_StartSpeed; } }
        public Color startColor { get { return m_StartColor; } }
        public int particleCount { get { return Alive.Count; } }

        void OnEnable()
        {
            if (m_PlayOnAwake && !m_Playing && !m_Paused) Begin();
        }

        void Update()
        {
            if (!m_Paused) Step(Time.deltaTime);
        }

        public void Play() { Play(true); }
        public void Play(bool withChildren) { foreach (var ps in Family(withChildren)) ps.Begin(); }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { foreach (var ps in Family(withChildren)) { ps.m_Playing = false; ps.m_Paused = false; } }
        public void Clear(bool withChildren) { foreach (var ps in Family(withChildren)) ps.Alive.Clear(); }
        public void Simulate(float t) { Simulate(t, true, true); }

        // Like Unity, Simulate leaves the system paused at the simulated time.
        public void Simulate(float t, bool withChildren, bool restart)
        {
            foreach (var ps in Family(withChildren))
            {
                if (restart) { ps.Alive.Clear(); ps.m_Time = 0f; ps.m_EmitCarry = 0f; }
                if (restart || !ps.m_Playing) ps.m_Playing = true;
                ps.Step(t);
                ps.m_Paused = true;
            }
        }

        public void Emit(EmitParams emitParams, int count)
        {
            for (int i = 0; i < count; i++)
            {
                Particle p = NewParticle();
                if (emitParams.m_Position) p.position = emitParams.position;
                if (emitParams.m_Velocity) p.velocity = emitParams.velocity;
                if (emitParams.m_Size) p.startSize = emitParams.startSize;
                if (emitParams.m_Lifetime) p.startLifetime = p.remainingLifetime = emitParams.startLifetime;
                if (emitParams.m_Color) p.startColor = emitParams.startColor;
                if (emitParams.m_Rotation) p.rotation = emitParams.rotation;
                Add(p);
            }
        }

        public int GetParticles(Particle[] particles)
        {
            int n = Math.Min(particles.Length, Alive.Count);
            Alive.CopyTo(0, particles, 0, n);
            return n;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            Alive.Clear();
            for (int i = 0; i < size && i < particles.Length; i++)
                if (particles[i].remainingLifetime > 0f) Alive.Add(particles[i]);
        }

        IEnumerable<ParticleSystem> Family(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }

        void Begin()
        {
            if (!m_Playing) { m_Time = 0f; m_EmitCarry = 0f; }
            m_Playing = true;
            m_Paused = false;
        }

        Particle NewParticle()
        {
            Particle p = new Particle();
            // Every new particle starts at the local origin and moves along +z at the start speed,
            // whereas Unity places and aims new particles by the shape module.
            p.position = Vector3.zero;
            p.velocity = Vector3.forward * m_StartSpeed;
            p.startSize = m_StartSizeX;
            p.startLifetime = p.remainingLifetime = m_StartLifetime;
            p.startColor = m_StartColor;
            p.rotation = m_StartRotationZ * Mathf.Rad2Deg;
            return p;
        }

        void Add(Particle p)
        {
            if (Alive.Count < m_MaxParticles && p.remainingLifetime > 0f) Alive.Add(p);
        }

        // Ages the particles by dt, and while playing emits at rateOverTime after the start delay, up to
        // the duration unless looping.
        void Step(float dt)
        {
            var alive = Alive;
            for (int i = alive.Count - 1; i >= 0; i--)
            {
                Particle p = alive[i];
                p.remainingLifetime -= dt;
                if (p.remainingLifetime <= 0f) { alive.RemoveAt(i); continue; }
                p.position += p.velocity * dt;
                alive[i] = p;
            }
            if (!m_Playing) return;
            float before = m_Time;
            m_Time += dt;
            float from = Mathf.Max(before, m_StartDelay), to = m_Time;
            if (!m_Looping) to = Mathf.Min(to, m_StartDelay + m_Duration);
            if (m_EmissionEnabled && to > from)
            {
                m_EmitCarry += m_RateOverTime * (to - from);
                int n = (int)m_EmitCarry;
                m_EmitCarry -= n;
                for (int i = 0; i < n; i++) Add(NewParticle());
            }
            if (!m_Looping && m_Time >= m_StartDelay + m_Duration) m_Playing = false;
        }

        public struct MainModule
        {
            readonly ParticleSystem m_PS;
            internal MainModule(ParticleSystem ps) { m_PS = ps; }

            public MinMaxCurve startDelay { get { return m_PS.m_StartDelay; } }
            public MinMaxCurve startSizeX { set { m_PS.m_StartSizeX = value.constant; } }
            public MinMaxCurve startSizeY { set { m_PS.m_StartSizeY = value.constant; } }
            public float startSizeXMultiplier { get { return m_PS.m_StartSizeX; } }
            public float startSizeYMultiplier { get { return m_PS.m_StartSizeY; } }
            public MinMaxCurve startRotationZ { set { m_PS.m_StartRotationZ = value.constant; } }
            public ParticleSystemScalingMode scalingMode { set { m_PS.m_ScalingMode = value; } }
        }

        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem m_PS;
            internal ColorOverLifetimeModule(ParticleSystem ps) { m_PS = ps; }

            public bool enabled { set { m_PS.m_ColorOverLifetimeEnabled = value; } }
            public MinMaxGradient color
            {
                get { return new MinMaxGradient(m_PS.m_ColorOverLifetime); }
                set { m_PS.m_ColorOverLifetime = value.gradient; }
            }
        }

        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        public struct MinMaxGradient
        {
            public Gradient gradient;
            public MinMaxGradient(Gradient gradient) { this.gradient = gradient; }
        }

        public struct EmitParams
        {
            internal bool m_Position, m_Velocity, m_Size, m_Lifetime, m_Color, m_Rotation;
            Vector3 m_Pos, m_Vel;
            float m_StartSize, m_StartLifetime, m_Rot;
            Color32 m_StartColor;

            public Vector3 position { get { return m_Pos; } set { m_Pos = value; m_Position = true; } }
            public Vector3 velocity { get { return m_Vel; } set { m_Vel = value; m_Velocity = true; } }
            public float startSize { get { return m_StartSize; } set { m_StartSize = value; m_Size = true; } }
            public float startLifetime { get { return m_StartLifetime; } set { m_StartLifetime = value; m_Lifetime = true; } }
            public Color32 startColor { get { return m_StartColor; } set { m_StartColor = value; m_Color = true; } }
            public float rotation { get { return m_Rot; } set { m_Rot = value; m_Rotation = true; } }
        }

        public struct Particle
        {
            internal Vector3 position;
            internal float startSize, startLifetime, remainingLifetime;
            internal Color32 startColor;
            Vector3 m_Velocity;
            float m_Rotation;

            public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
            public float rotation { get { return m_Rotation; } set { m_Rotation = value; } }
        }
    }
}
