// Stand-in for the engine's audio components (plain stand-in: they keep their values and play
// nothing).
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
        public bool isPlaying { get; private set; }
        public float time { get; set; }

        public void Play() => isPlaying = clip != null;

        public void Stop() => isPlaying = false;

        public void Pause() => isPlaying = false;

        public void UnPause() => isPlaying = clip != null;

        public void PlayOneShot(AudioClip oneShot)
        {
        }

        public void PlayOneShot(AudioClip oneShot, float volumeScale)
        {
        }
    }
}
