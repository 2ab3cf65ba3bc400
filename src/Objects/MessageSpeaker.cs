/*
 * Plays a voice clip when a special message is shown. Awake caches the AudioSource and subscribes
 * to SpecialMessageShown on the event bus. Each event picks the clip for its type, in Russian or
 * English depending on the current language. The human and monster variants of each message share
 * one clip, and OnDestroy unsubscribes.
 */
using ElteVan.Mimicry.UI.Events;
using ElteVan.Mimicry.UI.Game.Messages;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Localization;
using UnityEngine;

namespace ElteVan.Mimicry.Objects
{
  [RequireComponent(typeof(AudioSource))]
  public class MessageSpeaker : MonoBehaviour
  {
    [SerializeField] private AudioClip gateOpenEn;
    [SerializeField] private AudioClip gateOpenRu;
    [SerializeField] private AudioClip hatchOpenEn;
    [SerializeField] private AudioClip hatchOpenRu;
    [SerializeField] private AudioClip sabotageStartEn;
    [SerializeField] private AudioClip sabotageStartRu;
    
    private ISubscription subscription;
    private AudioSource audioSource;

    private void Awake()
    {
      audioSource = GetComponent<AudioSource>();
      subscription = EventBus.Subscribe<SpecialMessageShown>(OnMessageShown);
    }

    private void OnMessageShown(SpecialMessageShown args)
    {
      // A type not listed in the switch leaves clip null, and so does an unassigned clip field; in
      // both cases nothing plays.
      AudioClip clip = null;
      bool isRussian = LocalizationHelper.IsCurrentLanguageRussianCompatible();
      switch (args.type) {
        case SpecialMessageType.GateOpenHuman:
        case SpecialMessageType.GateOpenMonster:
          clip = isRussian ? gateOpenRu : gateOpenEn;
          break;
        case SpecialMessageType.HatchOpenHuman:
        case SpecialMessageType.HatchOpenMonster:
          clip = isRussian ? hatchOpenRu : hatchOpenEn;
          break;
        case SpecialMessageType.SabotageStartHuman:
        case SpecialMessageType.SabotageStartMonster:
          clip = isRussian ? sabotageStartRu : sabotageStartEn;
          break;
      }
      if (clip != null) {
        // Assigning a new clip and calling Play stops whatever this source was playing and starts
        // the new clip.
        audioSource.clip = clip;
        audioSource.Play();
      }
    }

    private void OnDestroy()
    {
      subscription.Unsubscribe();
    }
  }
}
