/*
 * Runs a mini-game session while the ability is active, with behaviour that depends on who
 * controls the character. For the local player, StartAbility(marker) selects the game type before
 * the normal start. AbilityStarted and AbilityStopped then start, finish and report the shared
 * model to the UI through MiniGameAbilityUpdated events. Bots start the same model but never see
 * UI. A timed coroutine plays and stops the ability for them. Remote human characters only toggle
 * the ability state.
 */
using ElteVan.Mimicry.Objects.Interactive.Events;
using ElteVan.Mimicry.Utility.Events;
using Opsive.UltimateCharacterController.Character.Abilities;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.MiniGames;
using ElteVan.Mimicry.Utility;
using System.Collections;
using ElteVan.Mimicry.Game.Spawn;
using UnityEngine;

namespace ElteVan.Mimicry.Character.Abilities
{
    [DefaultStartType(AbilityStartType.Manual)]
    [DefaultStopType(AbilityStopType.Manual)]
    [DefaultState("MiniGame")]
    public class MiniGameAbility : Ability
    {
        private SpawnedCharacter character;

        private readonly MiniGameModel model = new MiniGameModel();

        /// <summary>
        /// Resolved from the spawn manager on first use and cached afterwards.
        /// </summary>
        protected SpawnedCharacter Character => character ??= SceneSingleton<SpawnManager>.Instance.GetCharacter(m_GameObject);

        public bool Playing => model.Playing;
        public bool Completed => model.Completed;
        public bool CanCancel => model.CanCancel;
        public override bool IsConcurrent => true;

        public void StartAbility(MiniGameMarker marker)
        {
            // Only the local player's model gets a game type. Bots and remote characters start
            // without one.
            if (Character.IsLocalPlayer)
            {
                model.SetGameType(marker);
            }

            StartAbility();
        }

        protected sealed override void AbilityStarted()
        {
            base.AbilityStarted();

            if (Character.IsLocalPlayer)
            {
                model.StartGame();

                EventBus.Dispatch(new MiniGameAbilityUpdated(model));
            }
            else if (Character.IsBot)
            {
                model.StartGame();

                // The coroutine is hosted on the locomotion component, so it stops if that
                // component's object is disabled or destroyed.
                m_CharacterLocomotion.StartCoroutine(AbilityRoutine());
            }
        }

        private IEnumerator AbilityRoutine()
        {
            // Bots "play" for a random 15 to 20 seconds. The game is only closed if the bot is
            // still alive, but the ability is stopped either way.
            var wait = Random.Range(15.0f, 20.0f);

            yield return new WaitForSeconds(wait);

            if (Character.IsAlive())
            {
                model.CloseGame();
            }

            StopAbility();
        }

        protected sealed override void AbilityStopped(bool force)
        {
            base.AbilityStopped(force);

            if (Character.IsLocalPlayer)
            {
                // Completed is read before the forced completion below. As a result, stopping a
                // game that is still in progress does not vibrate, and only a game already
                // completed beforehand does.
                if (model.Completed)
                {
                    // Play Vibration.
                    Singleton<GameManager>.Instance.VibrationManager.PlayLightVibration();
                }

                // Stopping mid-game, for example by cancelling, marks it completed and closed so
                // the model is never left playing.
                if (model.Playing)
                {
                    model.CompleteGame();
                    model.CloseGame();
                }

                // Update UI.
                EventBus.Dispatch(new MiniGameAbilityUpdated(model));
            }
        }
    }
}
