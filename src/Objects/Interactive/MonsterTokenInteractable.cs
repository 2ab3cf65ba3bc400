/*
 * A token that turns a human player into the monster on contact. Entering its trigger as a
 * non-monster player starts the master-routed interaction. The target side hides the token,
 * switches the player to monster, waits for that switch to take effect, starts the MonsterForm
 * ability and then finishes the interaction.
 */
using System.Collections;
using ElteVan.Mimicry.Character.Abilities;
using ElteVan.Mimicry.Game.Monster;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.Utility;
using Opsive.UltimateCharacterController.Character;
using Opsive.UltimateCharacterController.Character.Abilities;
using Opsive.UltimateCharacterController.Traits;
using UnityEngine;

namespace ElteVan.Mimicry.Objects.Interactive
{
    [RequireComponent(typeof(Collider))]
    public class MonsterTokenInteractable : MasterInteractable, IInteractableTarget
    {
        /// <summary>
        /// activeSelf ignores parent objects, so this reports only the token's own active flag.
        /// </summary>
        public bool IsActive => gameObject.activeSelf;

        public void Show() => gameObject.SetActive(true);
        public void Hide() => gameObject.SetActive(false);

        private void OnTriggerEnter(Collider other)
        {
            var isPlayer = TryGetCharacter(other, out var player);

            // Players already in monster form are ignored, so one token cannot be used twice by
            // the same monster.
            if (isPlayer && !player.Player.IsMonsterForm())
            {
                Interact(player.GameObject);
            }
        }

        void IInteractableTarget.Interact(GameObject character)
        {
            Hide();
            // The coroutine runs on MonsterManager because Hide deactivates this GameObject, and
            // Unity stops coroutines on inactive objects.
            SceneSingleton<MonsterManager>.Instance.StartCoroutine(ActivateMonster(character));
        }

        private IEnumerator ActivateMonster(GameObject character)
        {
            var spawnedCharacter = SceneSingleton<SpawnManager>.Instance.GetCharacter(character);
            spawnedCharacter.Player.SetMonster();

            // SetMonster may not apply at once, so the ability waits until the player reports
            // being a monster.
            yield return new WaitUntil(() => spawnedCharacter.Player.IsMonster());

            var locomotion = spawnedCharacter.CharacterLocomotion;
            var ability = locomotion.GetAbility<MonsterForm>();

            // Sets the start type to Manual before StartAbility, so the ability can then be
            // started from code.
            ability.StartType = Ability.AbilityStartType.Manual;
            ability.StartAbility();

            // Uses the default Complete action to release the busy state on all clients.
            FinishInteraction();
        }

        /// <summary>
        /// Any collider tagged "Player" counts, and the character is looked up from its parent
        /// UltimateCharacterLocomotion.
        /// </summary>
        private static bool TryGetCharacter(Collider collider, out SpawnedCharacter character)
        {
            if (collider.CompareTag("Player"))
            {
                var UCL = collider.GetComponentInParent<UltimateCharacterLocomotion>();
                character = SceneSingleton<SpawnManager>.Instance.GetCharacter(UCL.gameObject);
                return true;
            }
            else
            {
                character = null;
                return false;
            }
        }
    }
}
