/*
 * Moves the local camera between remote characters once the local character is out of play. A
 * switch starts when the player presses "CameraSwitch" in classic mode, or automatically after
 * ObservationStarted. Each switch takes the killer if one is given, otherwise the next playing
 * character after the one being observed, wrapping to the first. It then fades in on the
 * FadeManager, repoints CharacterCamera, and fades out. When the killer is a non-monster player
 * whose human-kill count reaches the remote-config limit, the local player is asked to confirm an
 * execution before it is carried out.
 */
using ElteVan.Mimicry.Character.Events;
using ElteVan.Mimicry.Audio;
using ElteVan.Mimicry.Audio.Events;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.UI.FadeScreen;
using ElteVan.Mimicry.UI.Input;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Analytics.Events;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Game.Spawn.Events;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.UI.Menus.Popups;
using ElteVan.Mimicry.User.RemoteConfig;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using System.Collections;
using UnityEngine;
using System.Linq;
using ElteVan.Mimicry.Game.Modes;

namespace ElteVan.Mimicry.Character.Camera
{
    public class CameraSwitch : MonoBehaviour
    {
        [SerializeField] private float fadeDuration;
        [SerializeField] private float switchDelay;
        
        private readonly Subscriptions subscriptions = new();
        
        private SpawnedCharacter observedCharacter;
        private SpawnedCharacter character;
        /// <summary>
        /// The character is looked up on first access and cached. A null result is retried on the
        /// next access.
        /// </summary>
        private SpawnedCharacter Character => character ??= SceneSingleton<SpawnManager>.Instance.GetCharacter(gameObject);
        private FadeManager FadeManager => Singleton<GameManager>.Instance.FadeManager;

        private void Awake()
        {
            subscriptions.Add(EventBus.Subscribe<ObservationStarted>(ObservationStarted));
        }

        private void Update()
        {
            if (GameModeObjectsManager.IsClassic)
            {
                // The button works only while the local character is dead or has escaped through
                // the hatch or gate, and not while the execute confirmation is showing.
                if (RewiredController.GetButtonDown("CameraSwitch") && Character != null)
                {
                    if (!Character.IsAlive() || Character.IsHatchEscaped() || Character.IsGateEscaped())
                    {
                        if (!SceneSingleton<ExecuteConfirmationHandler>.Instance.IsActive)
                        {
                            SwitchToRemoteCharacter();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Character removal, death and gate-escape events are only tracked from this point, so
        /// earlier changes do not trigger switches.
        /// </summary>
        private void ObservationStarted()
        {
            subscriptions.Add(EventBus.Subscribe<CharacterRemoved>(args => OnCharacterChanged(args.character)))
                         .Add(EventBus.Subscribe<Character.Events.CharacterDead>(args => OnCharacterChanged(args.character)))
                         .Add(EventBus.Subscribe<Character.Events.CharacterGateEscaped>(args => OnCharacterChanged(args.character)));

            SpawnedCharacter executedPlayer = null;

            var localCharacter = SceneSingleton<SpawnManager>.Instance.GetLocalCharacter();
            // A monster killer is ignored, so the view starts on the first playing character
            // instead.
            if (localCharacter.Killer != null && !localCharacter.Killer.IsMonster())
            {
                executedPlayer = localCharacter.Killer;
            }

            SwitchToRemoteCharacter(executedPlayer);
        }

        private async void SwitchToRemoteCharacter(SpawnedCharacter killer = null)
        {
            // Only the client that owns this character's PhotonView switches its camera.
            if (!Character.PhotonView.IsMine)
            {
                return;
            }
            
            var playingCharacters = SceneSingleton<SpawnManager>.Instance.GetPlayingCharacters();
            if (playingCharacters.Length == 0)
            {
                return;
            }

            // Example with three playing characters while observing index 2: IndexOf gives 2, plus
            // 1 is 3, which wraps to 0. A character missing from the list gives -1 plus 1, which
            // is 0.
            var currentObservedCharacterIndex = 0;
            if (observedCharacter != null && observedCharacter.GameObject)
            {
                currentObservedCharacterIndex = playingCharacters.ToList().IndexOf(observedCharacter) + 1;
            }

            if (currentObservedCharacterIndex >= playingCharacters.Length)
            {
                currentObservedCharacterIndex = 0;
            }
            
            observedCharacter = killer ?? playingCharacters[currentObservedCharacterIndex];
            
            // The fade runs as a coroutine on FadeManager. This method goes on to the execution
            // prompt without waiting for the fade.
            FadeManager.StartCoroutine(SwitchToRemoteCharacterRoutine());
            
            // Any open prompt is hidden before a new one may be shown.
            SceneSingleton<ExecuteConfirmationHandler>.Instance.Hide();

            // Only a player killer qualifies. A null killer or a killer that is not a player
            // leaves execution off without any prompt.
            bool executeAllowed = killer != null && killer.IsPlayer && killer.Player.GetHumanHumanKillCount() >=
                                  SceneSingleton<RemoteConfigManager>.Instance.CurrentConfig.maxHumanKill;
            if (executeAllowed)
            {
                // Execution proceeds only if the player answers yes.
                executeAllowed = await SceneSingleton<ExecuteConfirmationHandler>.Instance.Confirm();
            }
            
            if (executeAllowed)
            {
                // The killer's player executes the local character's player, and an analytics
                // event records it.
                killer.Player.Execute(Character.Player);

                EventBus.Dispatch(new UserEvent("execution"));
            }
        }

        /// <summary>
        /// Each fade direction takes half of fadeDuration. If the observed character was destroyed
        /// during the fade-in, the camera stays put and the switchDelay wait is skipped.
        /// </summary>
        private IEnumerator SwitchToRemoteCharacterRoutine()
        {
            yield return FadeManager.FadeInRoutine(fadeDuration / 2f);

            if (observedCharacter != null && observedCharacter.GameObject)
            {
                SceneSingleton<SpawnManager>.Instance.CharacterCamera.SetRemoteCharacter(observedCharacter.GameObject);

                EventBus.Dispatch(new CameraSwitched(observedCharacter));
                EventBus.Dispatch(new SoundRequested(Sound.ButtonSmall));

                yield return new WaitForSeconds(switchDelay);
            }

            yield return FadeManager.FadeOutRoutine(fadeDuration / 2f);
        }

        private void OnCharacterChanged(SpawnedCharacter character)
        {
            // A switch happens in three cases: in classic mode when nothing is observed yet, when
            // the observed object is gone, or when the event is about the observed character
            // itself.
            bool switchToRemoteCharacter = (GameModeObjectsManager.IsClassic && observedCharacter == null) ||
                                           (observedCharacter != null &&
                                            (!observedCharacter.GameObject || observedCharacter == character));
            if (switchToRemoteCharacter)
            {
                SwitchToRemoteCharacter();
            }
        }

        private void OnDestroy()
        {
            subscriptions.UnsubscribeAll();
        }
    }
}
