// Stand-in for the engine's audio components (plain stand-in: they keep their values and play
// nothing; a clip counts as playing for its length on the engine's clock, a looped one until stopped).
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        private bool playing;
        private float startedAt;
        private int startedFrame;

        public bool isPlaying => playing && clip != null && (loop || Time.frameCount == startedFrame || Time.time < startedAt + clip.length);
        public float time { get; set; }
        public float spatialBlend { get; set; }
        public float maxDistance { get; set; } = 500f;
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        public void Play()
        {
            playing = true;
            startedAt = Time.time;
            startedFrame = Time.frameCount;
        }

        public void PlayDelayed(float delay) => Play();

        public void Stop() => playing = false;

        public void PlayOneShot(AudioClip oneShot)
        {
        }

        public void PlayOneShot(AudioClip oneShot, float volumeScale)
        {
        }
    }

    public class AudioListener : Behaviour
    {
    }
}
