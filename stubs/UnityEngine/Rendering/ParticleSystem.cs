// Stand-in for UnityEngine.ParticleSystem (plain stand-in: play state and module settings are kept;
// no particles are simulated).
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private bool emissionEnabled = true;

        public bool isPlaying { get; private set; }
        public bool isStopped => !isPlaying && !isPaused;
        public bool isPaused { get; private set; }
        public bool isEmitting => isPlaying && emissionEnabled;
        public int particleCount => 0;
        public float time { get; set; }
        public EmissionModule emission => new EmissionModule(this);

        public void Play() => Play(true);

        public void Play(bool withChildren)
        {
            ForEach(withChildren, p =>
            {
                p.isPlaying = true;
                p.isPaused = false;
            });
        }

        public void Stop() => Stop(true);

        public void Stop(bool withChildren)
        {
            ForEach(withChildren, p =>
            {
                p.isPlaying = false;
                p.isPaused = false;
            });
        }

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) => Stop(withChildren);

        public void Pause(bool withChildren = true)
        {
            ForEach(withChildren, p =>
            {
                p.isPaused = p.isPlaying;
                p.isPlaying = false;
            });
        }

        public void Clear(bool withChildren = true)
        {
        }

        public void Emit(int count)
        {
        }

        public int GetTriggerParticles(ParticleSystemTriggerEventType type, List<Particle> particles)
        {
            particles.Clear();
            return 0;
        }

        private void ForEach(bool withChildren, System.Action<ParticleSystem> action)
        {
            if (!withChildren)
            {
                action(this);
                return;
            }
            foreach (var system in GetComponentsInChildren<ParticleSystem>(true))
            {
                action(system);
            }
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float remainingLifetime { get; set; }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool enabled
            {
                get => system.emissionEnabled;
                set => system.emissionEnabled = value;
            }
        }
    }

    public enum ParticleSystemTriggerEventType
    {
        Inside,
        Outside,
        Enter,
        Exit
    }

    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear,
        StopEmitting
    }
}
