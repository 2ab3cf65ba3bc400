/*
 * Drives the in-game HUD and end-of-round screens from game events and button input. Awake shows
 * the loading screen and subscribes handlers for character, round and statistics events, router
 * clearing, mini-game changes and Esc. Each handler moves the shared StateUIManager between states
 * such as Game, Hide and EndRound. Death and escape run a timed coroutine, which HideAll cancels
 * when the round finishes, statistics appear or Reset is called.
 */
using System;
using System.Collections;
using Photon.Pun;
using ElteVan.Mimicry.Ads;
using ElteVan.Mimicry.Audio;
using ElteVan.Mimicry.Audio.Events;
using ElteVan.Mimicry.Character.Events;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Game.Phases;
using ElteVan.Mimicry.Game.Phases.Events;
using ElteVan.Mimicry.Game.Sabotage;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Game.Spawn.Events;
using ElteVan.Mimicry.Objects;
using ElteVan.Mimicry.Objects.Interactive.Events;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.UI.Events;
using ElteVan.Mimicry.UI.Game.Screens;
using ElteVan.Mimicry.UI.Input.State;
using ElteVan.Mimicry.UI.Menus;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.User.Settings;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Utility;
using Opsive.Shared.Game;
using Opsive.UltimateCharacterController.Traits;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Input
{
    public class UIController : BaseMenu, IResettable
    {
        /// <summary>
        /// Fetched on every access instead of cached, so it refers to the current scene instance.
        /// </summary>
        private StateUIManager stateUIManager => SceneSingleton<StateUIManager>.Instance;
        
        [SerializeField] private Loading loading;
        [SerializeField] private EndRoundScreen endRoundScreen;
        [SerializeField] private VictoryScreen victoryScreen;
        [SerializeField] private StatisticsScreen statisticsScreen;
        [SerializeField] private StatisticsScreen statisticsDeathmatchScreen;

        /// <summary>
        /// Seconds to wait after the local character dies before the end-round screen appears;
        /// escapes skip this wait.
        /// </summary>
        [SerializeField] private float delayAfterDeath;

        private AdsManager AdsManager => Singleton<GameManager>.Instance.AdsManager;

        /// <summary>
        /// UI states in which Esc acts; in any other state the Esc handler below does nothing.
        /// </summary>
        private static readonly StateUI[] pausableUIStates = new StateUI[]
        {
            StateUI.Game,
            StateUI.AidKitTreatment,
            StateUI.EndRound
        };
        
        protected override void Awake()
        {
            base.Awake();
            
            // Stays up until OnCharacterAdded sees the local character.
            loading.Show();

            subscriptions
                .Add(EventBus.Subscribe<CharacterAdded>(args => OnCharacterAdded(args.character)))
                .Add(EventBus.Subscribe<CharacterDead>(args => OnCharacterDead(args.character)))
                .Add(EventBus.Subscribe<CharacterEscaped>(args => OnCharacterEscaped(args.character)))
                .Add(EventBus.Subscribe<RoundFinished>(args => OnRoundFinished(args.reason)))
                .Add(EventBus.Subscribe<StatisticsShown>(args => OnStatisticsShown()))
                .Add(router.onCleared.Subscribe(() =>
                {
                    // A living, non-escaped player returns to the state before the menu opened.
                    // For example, Esc in Game sets Hide, which remembers Game, and clearing
                    // restores Game. Anyone else goes to EndRound.
                    if (PhotonNetwork.LocalPlayer.IsAlive() && !PhotonNetwork.LocalPlayer.IsGateEscaped())
                    {
                        stateUIManager.SetLastState();
                    }
                    else
                    {
                        stateUIManager.SetState(StateUI.EndRound);
                    }
                }))
                .Add(EventBus.Subscribe<MiniGameAbilityUpdated>(args =>
                {
                    // Sets Game when the mini game stops, whatever the state was before it
                    // started.
                    stateUIManager.SetState(args.miniGame.Playing ? StateUI.Hide : StateUI.Game);
                }))
                .Add(SceneSingleton<EscHandler>.Instance.Subscribe(() =>
                {
                    // With the cursor shown, Esc first hides it and reports the inventory closed;
                    // a second Esc, with the cursor hidden, opens the pause menu.
                    if (Array.IndexOf(pausableUIStates, stateUIManager.CurrentState) > -1)
                    {
                        if (CursorController.IsVisibleCursor)
                        {
                            CursorController.DisableCursor();
                            EventBus.Dispatch(new InventoryStateSwitched(false));
                        }
                        else
                        {
                            logger.Log("Pause");
                            stateUIManager.SetState(StateUI.Hide);
                            router.Push("/pause");
                        }

                    }
                }));
            
        }
        
        private void Update()
        {
            // Hiding first makes Game the remembered state, so clearing the router after the map
            // closes restores it.
            if (RewiredController.GetButtonUp("Map") && stateUIManager.CurrentState == StateUI.Game)
            {
                logger.Log("Map");
                stateUIManager.SetState(StateUI.Hide);
                router.Push("/map");

                if (Singleton<GameManager>.Instance.Platform == Platform.Standalone)
                {
                    EventBus.Dispatch(new SoundRequested(Sound.ButtonSmall));
                }
            }

            // Cursor visibility stands for the inventory's open state, and the event carries the
            // value after the toggle.
            if (Singleton<GameManager>.Instance.Platform == Platform.Standalone && GameModeObjectsManager.IsClassic && RewiredController.GetButtonUp("Inventory") && stateUIManager.CurrentState == StateUI.Game && !PhotonNetwork.LocalPlayer.IsMonsterForm())
            {
                
                if (CursorController.IsVisibleCursor)
                {
                    CursorController.DisableCursor();
                }
                else
                {
                    CursorController.EnableCursor();
                }

                EventBus.Dispatch(new InventoryStateSwitched(CursorController.IsVisibleCursor));
                EventBus.Dispatch(new SoundRequested(Sound.ButtonSmall));
            }

            if (RewiredController.GetButtonUp("HintButtonsSteam") && stateUIManager.CurrentState == StateUI.Game)
            {
                SettingsManager.Instance.HintButtonsActive = !SettingsManager.Instance.HintButtonsActive;
                EventBus.Dispatch(new SoundRequested(Sound.ButtonSmall));
            }

            // Toggles each playing character's audio source between 3D (1) and 2D (0): any value
            // above 0, such as 0.5, becomes 0, and 0 becomes 1.
            if (RewiredController.GetButtonDown("HearEveryone"))
            {
                foreach (var c in SceneSingleton<SpawnManager>.Instance.GetPlayingCharacters())
                {
                    c.AudioSource.spatialBlend = c.AudioSource.spatialBlend > 0 ? 0 : 1;
                }
            }

            if (RewiredController.GetButtonDown("SetMaster"))
            {
                if (!PhotonNetwork.IsMasterClient)
                {
                    var isSet = PhotonNetwork.SetMasterClient(PhotonNetwork.LocalPlayer);
                    // Logs the value SetMasterClient returns; an existing master only gets a
                    // warning.
                    logger.Log("Set you Master:", isSet);
                }
                else
                {
                    logger.Warn("You are Master already");
                }
            }
        }

        private void OnCharacterAdded(SpawnedCharacter character)
        {
            // Only the local player's spawn ends loading, and the state sync runs 0.2 seconds
            // later through the scheduler.
            if (character.IsLocalPlayer)
            {
                loading.Hide();

                Scheduler.Schedule(0.2f, SynchronizeState);
                AdsManager.HideBanner();
            }
        }

        private void OnCharacterDead(SpawnedCharacter character)
        {
            if (character.IsLocalPlayer)
            {
                StartCoroutine(ShowEndRoundScreen(character, true));
            }

        }

        private void OnCharacterEscaped(SpawnedCharacter character)
        {
            if (character.IsLocalPlayer)
            {
                StartCoroutine(ShowEndRoundScreen(character, false));
            }
        }

        private void OnRoundFinished(FinishReason reason)
        {
            // Cancels any pending end-round coroutine so it cannot replace the victory screen,
            // which that coroutine also checks before starting.
            HideAll();
            
            victoryScreen.gameObject.SetActive(true);
            victoryScreen.ShowMessage(reason);

            AdsManager.HideBanner();
        }

        private void OnStatisticsShown()
        {
            HideAll();

            if (GameModeObjectsManager.IsDeathmatch == false)
            {
                statisticsScreen.gameObject.SetActive(true);
            }
            else
            {
                statisticsDeathmatchScreen.gameObject.SetActive(true);
            }

            AdsManager.HideBanner();
        }

        private void HideScreens()
        {
            endRoundScreen.gameObject.SetActive(false);
            victoryScreen.gameObject.SetActive(false);
            statisticsScreen.gameObject.SetActive(false);
            statisticsDeathmatchScreen.gameObject.SetActive(false);
        }

        /// <summary>
        /// With delayAfterDeath 2 and ShowTime 3, a death hides the HUD at once, shows the screen
        /// at 2 s and runs the outcome at 5 s. An escape shows the screen at once and runs the
        /// outcome at 3 s.
        /// </summary>
        private IEnumerator ShowEndRoundScreen(SpawnedCharacter character, bool isDeath)
        {
            if (victoryScreen.gameObject.activeSelf)
            {
                yield break;
            }

            stateUIManager.SetState(StateUI.Hide);

            if (isDeath)
            {
                yield return new WaitForSeconds(delayAfterDeath);
            }
            
            endRoundScreen.gameObject.SetActive(true);

            if (isDeath)
            {
                endRoundScreen.ShowDeathMessage(character);
            }
            else
            {
                endRoundScreen.ShowEscapedMessage();
            }
            
            yield return new WaitForSeconds(endRoundScreen.ShowTime);
            
            // Classic mode ends the player's round with the EndRound state, observation and a top
            // banner; other modes respawn the character and return the HUD to Game.
            if (GameModeObjectsManager.IsClassic)
            {
                stateUIManager.SetState(StateUI.EndRound);
            
                EventBus.Dispatch(new ObservationStarted());

                AdsManager.ShowBanner(BannerPosition.TopCenter);
            }
            else
            {
                EventBus.Dispatch(new GameplayInputChanged(character.GameObject, true));
                character.GameObject.GetComponent<Respawner>().Respawn();
                SynchronizeState();
            }

        }

        private void SynchronizeState()
        {
            // Setting Game after Clear makes Game the final state, even if clearing raises the
            // onCleared handler from Awake, which sets a state of its own.
            router.Clear();
            stateUIManager.SetState(StateUI.Game);
        }

        public void Reset()
        {
            // Returns the UI to how Awake leaves it: screens hidden, Hide state and loading shown.
            HideAll();
            loading.Show();
        }

        private void HideAll()
        {
            // Runs first so a pending end-round sequence cannot show its screen or change state
            // after everything is hidden.
            StopAllCoroutines();
            HideScreens();
            stateUIManager.SetState(StateUI.Hide);
        }
    }
}
