// Stand-in for UnityEngine.ParticleSystem (with its MainModule, EmissionModule, MinMaxGradient, MinMaxCurve and
// ParticleSystemStopBehavior): play state only, no particles. A system that does not loop stops by itself once
// its duration and its particles' lifetime have passed; without scene data a new system does not loop and lasts
// 1 s (+ 0.5 s lifetime), so the code waiting for isStopped goes on.
using System;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear = 0,
        StopEmitting = 1
    }

    public struct MinMaxGradient
    {
        public MinMaxGradient(Color color) : this()
        {
            this.color = color;
        }

        public Color color { get; set; }

        public static implicit operator MinMaxGradient(Color color)
        {
            return new MinMaxGradient(color);
        }
    }

    public struct MinMaxCurve
    {
        public MinMaxCurve(float constant) : this()
        {
            this.constant = constant;
        }

        public float constant { get; set; }

        public static implicit operator MinMaxCurve(float constant)
        {
            return new MinMaxCurve(constant);
        }
    }

    public sealed class ParticleSystem : Component
    {
        public struct MainModule
        {
            readonly ParticleSystem m_System;

            internal MainModule(ParticleSystem system)
            {
                m_System = system;
            }

            public MinMaxGradient startColor
            {
                get { return m_System.m_StartColor; }
                set { m_System.m_StartColor = value; }
            }

            public float duration
            {
                get { return m_System.m_Duration; }
                set { m_System.m_Duration = value; }
            }

            public bool loop
            {
                get { return m_System.m_Loop; }
                set { m_System.m_Loop = value; }
            }

            public MinMaxCurve startLifetime
            {
                get { return m_System.m_Lifetime; }
                set { m_System.m_Lifetime = value; }
            }

            public float simulationSpeed
            {
                get { return m_System.m_SimulationSpeed; }
                set { m_System.m_SimulationSpeed = value; }
            }

            public bool playOnAwake
            {
                get { return m_System.m_PlayOnAwake; }
                set { m_System.m_PlayOnAwake = value; }
            }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem m_System;

            internal EmissionModule(ParticleSystem system)
            {
                m_System = system;
            }

            public bool enabled
            {
                get { return m_System.m_EmissionEnabled; }
                set { m_System.m_EmissionEnabled = value; }
            }

            public MinMaxCurve rateOverTime
            {
                get { return m_System.m_Rate; }
                set { m_System.m_Rate = value; }
            }
        }

        MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);
        float m_Duration = 1f;
        bool m_Loop;
        MinMaxCurve m_Lifetime = new MinMaxCurve(0.5f);
        float m_SimulationSpeed = 1f;
        bool m_PlayOnAwake = true;
        bool m_EmissionEnabled = true;
        MinMaxCurve m_Rate = new MinMaxCurve(10f);

        bool m_Playing;
        bool m_Paused;
        float m_StartTime;
        float m_PausedAt;
        bool m_Emitting = true;
        float m_DieAt;

        public ParticleSystem()
        {
            // Field initializers run before this body, so m_PlayOnAwake is always true here and
            // every new system starts playing when it is constructed, whatever main.playOnAwake is
            // set to later; Unity reads the system's playOnAwake setting when the object awakes.
            if (m_PlayOnAwake) Begin();
        }

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }

        public Color startColor
        {
            get { return m_StartColor.color; }
            set { m_StartColor = value; }
        }

        public float duration { get { return m_Duration; } }

        public float time
        {
            get
            {
                if (!m_Playing && !m_Paused) return 0f;
                float elapsed = ((m_Paused ? m_PausedAt : Time.time) - m_StartTime) * m_SimulationSpeed;
                return m_Loop && m_Duration > 0f ? elapsed % m_Duration : Math.Min(elapsed, m_Duration);
            }
        }

        void Begin()
        {
            m_Playing = true;
            m_Paused = false;
            m_Emitting = true;
            m_StartTime = Time.time;
        }

        /// <summary>Ends the play once a non-looping run (or a stopped emission) has let its last particles die.</summary>
        void Settle()
        {
            if (!m_Playing || m_Paused) return;
            float elapsed = (Time.time - m_StartTime) * m_SimulationSpeed;
            if (!m_Emitting)
            {
                if (Time.time >= m_DieAt) m_Playing = false;
                return;
            }
            if (!m_Loop && elapsed >= m_Duration + m_Lifetime.constant) m_Playing = false;
        }

        public bool isPlaying
        {
            get
            {
                Settle();
                return m_Playing && !m_Paused;
            }
        }

        public bool isPaused { get { return m_Paused; } }

        public bool isStopped
        {
            get
            {
                Settle();
                return !m_Playing && !m_Paused;
            }
        }

        public bool isEmitting
        {
            get { return isPlaying && m_Emitting; }
        }

        public void Play()
        {
            Play(true);
        }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (ps.m_Paused)
                {
                    ps.m_StartTime += Time.time - ps.m_PausedAt;
                    ps.m_Paused = false;
                }
                else if (!ps.isPlaying)
                {
                    ps.Begin();
                }
            }
        }

        public void Stop()
        {
            Stop(true, ParticleSystemStopBehavior.StopEmitting);
        }

        public void Stop(bool withChildren)
        {
            Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
        }

        /// <summary>StopEmitting lets the live particles die out over their lifetime; StopEmittingAndClear ends at once.</summary>
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.m_Paused = false;
                if (!ps.m_Playing) continue;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear)
                {
                    ps.m_Playing = false;
                    continue;
                }
                ps.m_Emitting = false;
                // With no particles to track, the system keeps playing for the full start lifetime
                // divided by the simulation speed, even if it never emitted anything: a lifetime
                // of 0.5 at speed 2 ends 0.25 s after Stop. Unity stops as soon as its last live
                // particle is gone.
                ps.m_DieAt = Time.time + ps.m_Lifetime.constant / Math.Max(ps.m_SimulationSpeed, 1E-06f);
            }
        }

        public void Pause()
        {
            Pause(true);
        }

        public void Pause(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (!ps.isPlaying) continue;
                ps.m_Paused = true;
                ps.m_PausedAt = Time.time;
            }
        }

        public void Clear()
        {
            Clear(true);
        }

        /// <summary>
        /// The body is empty because there are no particles to remove, and the play state is left
        /// as it is; in Unity, Clear removes every live particle from the system and its children.
        /// </summary>
        public void Clear(bool withChildren)
        {
        }

        ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }
    }
}
