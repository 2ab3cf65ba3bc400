/*
 * Groups particle effects with their audio sources so the gateway steam starts or stops as one
 * unit; each SteamSystem plays or stops its effect, including the effect's child particle systems,
 * together with its sound.
 */
using ElteVan.Mimicry.Utility.Extensions;
using System;
using UnityEngine;

namespace ElteVan.Mimicry.Objects.SpaceGateway
{
    public class GatewaySteam : MonoBehaviour
    {
        [SerializeField] private SteamSystem[] systems;

        public void StartSystems()
        {
            systems.ForEach(x => x.Start());
        }

        public void StopSystems()
        {
            systems.ForEach(x => x.Stop());
        }
    }

    [Serializable]
    public class SteamSystem
    {
        public ParticleSystem effect;
        public AudioSource audioSource;

        public void Start()
        {
            effect.Play(true);
            audioSource.Play();
        }

        public void Stop()
        {
            effect.Stop(true);
            audioSource.Stop();
        }
    }
}
