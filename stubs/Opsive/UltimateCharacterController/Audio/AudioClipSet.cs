// Opsive UCC AudioClipSet stand-in — plain stand-in: keeps its clips; playing and stopping make no sound.
using System;
using UnityEngine;

namespace Opsive.UltimateCharacterController.Audio
{
    [Serializable]
    public class AudioClipSet
    {
        [SerializeField] protected AudioClip[] m_AudioClips = new AudioClip[0];

        public void PlayAudioClip(GameObject gameObject)
        {
        }

        public void PlayAudioClip(GameObject gameObject, bool loop)
        {
        }

        public void Stop(GameObject gameObject)
        {
        }
    }
}
