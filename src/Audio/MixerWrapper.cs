/*
 * Wraps an AudioMixer so that exposed mixer parameters can be set and read by name as floats.
 */
using UnityEngine.Audio;

namespace ElteVan.Mimicry.Audio
{
	public class MixerWrapper
	{
		private readonly AudioMixer mixer;

		public MixerWrapper(AudioMixer mixer)
		{
			this.mixer = mixer;
		}

		public void SetValue(string nameParam, float value)
		{
			mixer.SetFloat(nameParam, value);
		}

		public float GetValue(string nameParam)
		{
			mixer.GetFloat(nameParam, out float value);
			return value;
		}
	}
}
