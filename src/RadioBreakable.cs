/*
 * Breaks a radio when a Bullet-tagged collider enters its trigger: the looping audio stops, a
 * one-shot breaking clip plays, and the collider is disabled so later bullets do nothing.
 */
using UnityEngine;

namespace ElteVan.Mimicry
{
    public class RadioBreakable : MonoBehaviour
    {
        public AudioSource radio;
        public AudioClip BreakingAudioClip;

        private void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.CompareTag("Bullet"))
            {
                radio.Stop();
                radio.loop = false;
                radio.PlayOneShot(BreakingAudioClip);
                gameObject.GetComponent<Collider>().enabled = false;
            }
        }
    }
}
