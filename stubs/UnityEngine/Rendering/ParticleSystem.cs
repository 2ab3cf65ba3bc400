// Stand-in for UnityEngine.ParticleSystem (plain stand-in: play state and emission switch are kept; no
// particles are simulated).
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private bool emissionEnabled = true;

        public bool isPlaying { get; private set; }
        public EmissionModule emission => new EmissionModule(this);

        public void Play() => Play(true);

        public void Play(bool withChildren) => SetPlaying(withChildren, true);

        public void Stop() => Stop(true);

        public void Stop(bool withChildren) => SetPlaying(withChildren, false);

        /// <summary>
        /// Always clears the list and returns 0 in this stub, unlike Unity, which fills the list
        /// with the particles that meet the trigger condition and returns their count.
        /// </summary>
        public int GetTriggerParticles(ParticleSystemTriggerEventType type, List<Particle> particles)
        {
            particles.Clear();
            return 0;
        }

        private void SetPlaying(bool withChildren, bool value)
        {
            foreach (var system in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this })
            {
                system.isPlaying = value;
            }
        }

        public struct Particle
        {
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
}
