/*
 * A trigger zone that counts the characters inside it. The lamp turns green when the first one
 * enters and off when the last one leaves. Entry starts the local player's RadioVoice ability and
 * exit stops it. Characters are found through colliders tagged Player and looked up in the
 * SpawnManager.
 */
using ElteVan.Mimicry.Character.Abilities;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Extensions;
using Opsive.UltimateCharacterController.Character;
using UnityEngine;

namespace ElteVan.Mimicry.Objects
{
  [RequireComponent(typeof(Collider))]
  public class RadioZone : MonoBehaviour
  {
    [SerializeField] private MaterialSetter lampSetter;

    private MaterialManager MaterialManager => MaterialManager.Instance;
    /// <summary>
    /// Counts enters minus exits of Player-tagged colliders, so a character with several such
    /// colliders is counted once per collider.
    /// </summary>
    private int characterCount;

    private void OnTriggerEnter(Collider other)
    {
      if (TryGetCharacter(other, out SpawnedCharacter character)) {
        characterCount++;
        if (characterCount == 1) {
          ToggleLamp(true);
        }
        if (character.IsLocalPlayer) {
          RadioVoice ability = character.CharacterLocomotion.GetAbility<RadioVoice>();
          // The null-conditional call skips characters that have no RadioVoice ability.
          ability?.StartAbility();
        }
      }
    }

    private void OnTriggerExit(Collider other)
    {
      if (TryGetCharacter(other, out SpawnedCharacter character)) {
        characterCount--;
        if (characterCount == 0) {
          ToggleLamp(false);
        }
        if (character.IsLocalPlayer) {
          RadioVoice ability = character.CharacterLocomotion.GetAbility<RadioVoice>();
          ability?.StopAbility();
        }
      }
    }

    private static bool TryGetCharacter(Collider collider, out SpawnedCharacter character)
    {
      if (collider.CompareTag("Player")) {
        UltimateCharacterLocomotion characterLocomotion = collider.GetComponentInParent<UltimateCharacterLocomotion>();
        // GetComponentInParent finds the locomotion on the collider or one of its ancestors, and
        // that object is used as the key for the spawned character lookup.
        character = SpawnManager.Instance.GetCharacter(characterLocomotion.gameObject);
        return true;
      }
      else {
        character = null;
        return false;
      }
    }

    private void ToggleLamp(bool value)
    {
      // The lamp is left alone when the setter has no renderer.
      if (lampSetter.HasRenderer()) {
        lampSetter.SetMaterial(value ? MaterialManager.greenLight : MaterialManager.offLight);
      }
    }
  }
}
