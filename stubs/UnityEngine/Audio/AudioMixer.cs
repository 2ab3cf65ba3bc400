// Stand-in for UnityEngine.Audio (plain stand-in: a mixer keeps the exposed parameter values it is
// given and the snapshot it last moved to; nothing is heard).
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> values = new();

        public AudioMixerSnapshot CurrentSnapshot { get; internal set; }

        public bool SetFloat(string name, float value)
        {
            values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }

    public class AudioMixerGroup : Object
    {
        private AudioMixer mixer;

        public AudioMixer audioMixer
        {
            get => mixer ??= new AudioMixer { name = name };
            set => mixer = value;
        }
    }

    public class AudioMixerSnapshot : Object
    {
        private AudioMixer mixer;

        public AudioMixer audioMixer
        {
            get => mixer ??= new AudioMixer { name = name };
            set => mixer = value;
        }

        public void TransitionTo(float timeToReach) => audioMixer.CurrentSnapshot = this;
    }
}
