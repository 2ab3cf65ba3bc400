/*
 * Turns particle trigger callbacks into a plain event: when one or more particles of the assigned
 * system enter a trigger, OnParticleCollide fires once, however many particles entered.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class CollectWaterSamplesTrigger : MonoBehaviour
    {
        public event Action OnParticleCollide;

        [SerializeField]
        private ParticleSystem particles;

        private void OnParticleTrigger()
        {
            var interactedParticles = new List<ParticleSystem.Particle>();
            var count = particles.GetTriggerParticles(ParticleSystemTriggerEventType.Enter, interactedParticles);

            if (count > 0)
            {
                OnParticleCollide?.Invoke();
            }
        }
    }
}
