/*
 * Collects gameplay events from Photon callbacks, event-bus subscriptions and static entry points
 * called by gameplay code, queues them, and sends them in batches to a PlayFab cloud function; it
 * also raises local reward events. An event is queued only while its match or round flag is set.
 * OnMatchStart and the Loot phase set those flags; finish and disconnect handlers queue a final
 * event, clear the flag and force a flush. Update starts a send attempt every interval seconds,
 * and a non-blocking lock lets only one attempt at a time move queued events into the shared batch
 * and post it. Connection and limit errors keep the batch and back off; other failures drop it.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using ElteVan.Mimicry.Character.Events;
using ElteVan.Mimicry.Game.Levels;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Game.Phases;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Game.Spawn.Events;
using ElteVan.Mimicry.Game.Tasks;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.User.PlayFab.Data;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Async;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Threading;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using EventBus = ElteVan.Mimicry.Utility.Events.EventBus;
using Logger = ElteVan.Mimicry.Utility.Logger;
using ScriptExecutionError = PlayFab.ClientModels.ScriptExecutionError;
using DisconnectCause = Photon.Realtime.DisconnectCause;

namespace ElteVan.Mimicry.User.PlayFab
{
    /// <summary>
    /// All state is static, so the instance callbacks and the static entry points share one queue,
    /// one batch, one retry state and one pair of activity flags.
    /// </summary>
    public class PlayFabGameEventHandler : MonoBehaviourPunCallbacks
    {
        private static readonly Logger logger = Logger.Create<PlayFabGameEventHandler>(LogLevel.Info);
        /// <summary>
        /// Guards executionList, executionListSize, retryCount and interval during a send. It is
        /// only ever tried, never waited on, so an attempt that finds it held does nothing.
        /// </summary>
        private static readonly MonitorSlim locker = new MonitorSlim();
        /// <summary>
        /// The batch currently being sent. After a retriable failure it is kept, so the next
        /// attempt resends the same events before taking any new ones.
        /// </summary>
        private static readonly System.Collections.Generic.List<PlayFabGameEvent> executionList = new System.Collections.Generic.List<PlayFabGameEvent>();
        /// <summary>
        /// Events land here from callbacks. They are moved into executionList only inside the lock,
        /// so queueing never blocks on a send in flight.
        /// </summary>
        private static readonly ConcurrentQueue<PlayFabGameEvent> pendingList = new ConcurrentQueue<PlayFabGameEvent>();
        private static readonly Subscriptions subscriptions = new Subscriptions();

        /// <summary>
        /// Defaults apply until Init replaces this with the configuration loaded from UserService.
        /// </summary>
        private static PlayFabGameEventHandlerConfig config = new PlayFabGameEventHandlerConfig();
        /// <summary>
        /// Seconds between send attempts in Update. It is raised by backoff after a retriable
        /// failure and reset to minInterval after a success or a dropped batch.
        /// </summary>
        private static float interval = config.minInterval;
        /// <summary>
        /// Number of consecutive retriable failures of the current batch. It is compared against
        /// config.maxRetryCount.
        /// </summary>
        private static int retryCount;
        private static float lastSendingTime;

        private static bool isMatchActive;
        private static bool isRoundActive;
        /// <summary>
        /// Sum of the JSON string lengths (characters, not bytes) of the events in executionList.
        /// It is compared against minBufferSize to decide when a batch is full.
        /// </summary>
        private static int executionListSize;

        /// <summary>
        /// Loads the configuration asynchronously and restarts the send interval from the new
        /// minInterval. Until this completes, the default-constructed config is used.
        /// </summary>
        public static async System.Threading.Tasks.Task Init()
        {
            config = await UserService.GameEventHandlerConfig.GetValue();
            interval = config.minInterval;
        }

        /// <summary>
        /// The base call registers the Photon callbacks. Each bus event is forwarded to a handler
        /// that queues a round event, so these are dropped outside a round.
        /// </summary>
        public override void OnEnable()
        {
            base.OnEnable();
            subscriptions
                .Add(EventBus.Subscribe<EnergyDrinkUsed>(args => OnPlayerEnergyDrinkUse(args.player)))
                .Add(EventBus.Subscribe<AidKitUsed>(args => OnPlayerAidKitUse(args.player)))
                .Add(EventBus.Subscribe<AidStationUsed>(args => OnPlayerAidStationUse(args.player)))
                .Add(EventBus.Subscribe<BotLeftRoom>(args => OnBotLeftRoom(args.botId)))
                .Add(EventBus.Subscribe<CharacterDead>(args => OnCharacterDead(args.character, args.killer)))
                .Add(EventBus.Subscribe<CharacterEscaped>(args => OnCharacterEscaped(args.character)));
        }

        public override void OnDisable()
        {
            base.OnDisable();
            subscriptions.UnsubscribeAll();
        }

        /// <summary>
        /// Uses unscaled time, so the time scale does not change the send cadence. The attempt is
        /// not awaited, and lastSendingTime is updated even when the attempt is skipped because the
        /// lock is held.
        /// </summary>
        private void Update()
        {
            if (Time.unscaledTime - lastSendingTime > interval)
            {
                Task task = TrySendPendingEvents();
                task.DontWait();
                lastSendingTime = Time.unscaledTime;
            }
        }

        /// <summary>
        /// If the lock is already held, this returns at once without sending. A forced flush
        /// requested during a send in flight is therefore skipped, and its events wait for a later
        /// attempt. The lock is released in finally, even when the send throws.
        /// </summary>
        private static async Task TrySendPendingEvents(bool force = false)
        {
            if (locker.TryEnter())
            {
                try
                {
                    await SendPendingEvents(force);
                }
                finally
                {
                    locker.Exit();
                }
            }
        }

        /// <summary>
        /// Works in three steps: fill the batch from the queue up to the size threshold, return
        /// unless the batch is full or the send is forced, then post it and settle the retry state
        /// from the outcome.
        /// </summary>
        private static async Task SendPendingEvents(bool force)
        {
            // These values are read once, so a single attempt uses one consistent set even if Init
            // swaps the config while it awaits.
            int maxRetryCount = config.maxRetryCount;
            int minBufferSize = config.minBufferSize;
            float minInterval = config.minInterval;

            // Stops as soon as the size reaches the threshold, so the last event can push the
            // batch past it. Example with minBufferSize 1000 and events of 400 characters each:
            // after three events the size is 1200 and the loop stops, leaving a fourth event
            // queued. A batch kept from a failed attempt may already be at the threshold, in which
            // case nothing new is dequeued.
            while (executionListSize < minBufferSize && pendingList.TryDequeue(out PlayFabGameEvent args))
            {
                executionListSize += PlayFabJsonUtility.ToJson(args).Length;
                executionList.Add(args);
            }

            if (executionList.Count == 0)
            {
                return;
            }

            logger.Trace("SendPendingEvents", executionList.Count, executionListSize, force ? "force" : "");

            // A non-forced attempt leaves a partial batch in executionList for later attempts.
            // Forced callers (round start and finish, match finish, local disconnect) send
            // whatever is buffered.
            if (!force && executionListSize < minBufferSize)
            {
                return;
            }

            try
            {
                // Results are paired with executionList by index, and the loop runs over
                // resources.Count.
                System.Collections.Generic.List<Resource<PlayerReward>> resources = await PlayFabFunctions.HandleGameEvents(executionList);
                // Only the first script error in a batch is logged as a full exception. Later ones
                // log just the event type and the error message, using the custom JavaScript
                // error's message when one can be extracted.
                bool isExceptionLogged = false;

                for (int i = 0; i < resources.Count; i++)
                {
                    PlayFabGameEvent evt = executionList[i];
                    Resource<PlayerReward> resource = resources[i];
                    PlayerReward reward = resource.data;
                    ScriptExecutionError error = resource.error;

                    if (error != null)
                    {
                        if (!isExceptionLogged)
                        {
                            var exception = new PlayFabScriptExecutionException(evt.type, error);
                            logger.Error(exception);
                            isExceptionLogged = true;
                        }
                        else
                        {
                            string errorString = PlayFabScriptExecutionException.TryGetCustomJavascriptError(error, out ScriptExecutionError customError) ? customError.Message : error.Message;
                            logger.Error(evt.type, errorString);
                        }
                    }
                    else if (reward != null)
                    {
                        // The reward is serialized with Unity's JsonUtility only for the log line.
                        logger.Log(evt.type, JsonUtility.ToJson(reward));
                    }
                    else
                    {
                        logger.Log(evt.type, null);
                    }
                }

                // On success the batch is emptied and the backoff is reset. Events still in
                // pendingList stay queued for the next attempt.
                executionList.Clear();
                executionListSize = 0;
                retryCount = 0;
                interval = minInterval;
            }
            catch (Exception e) when (e is ConnectionErrorException or LimitExceededException)
            {
                logger.Error("SendPendingEvents", e);

                // While retries remain, executionList and its size are left untouched, so the same
                // batch is resent after the new interval.
                if (retryCount < maxRetryCount)
                {
                    retryCount++;
                    // Randomized exponential backoff between minInterval and minInterval ×
                    // 2^retryCount. Example: with minInterval 2 and retryCount 3, the next attempt
                    // comes 2 to 16 seconds later.
                    interval = UnityEngine.Random.Range(minInterval, minInterval * (1 << retryCount));
                    logger.Warn("SendPendingEvents", retryCount, "retry in", interval, "seconds");
                    return;
                }

                // Once maxRetryCount retries have failed, the batch is discarded. With
                // maxRetryCount 0, the first failure discards it.
                executionList.Clear();
                executionListSize = 0;
                retryCount = 0;
                interval = minInterval;
                logger.Error("SendPendingEvents", "Max retries exceeded");
            }
            catch (Exception e)
            {
                logger.Error("SendPendingEvents", e);

                executionList.Clear();
                executionListSize = 0;
                retryCount = 0;
                interval = minInterval;
                logger.Error("SendPendingEvents", "Retry is unsupported for this exception");
            }
        }

        /// <summary>
        /// Only a game-phase change in the room properties is handled.
        /// </summary>
        public override void OnRoomPropertiesUpdate(ExitGames.Client.Photon.Hashtable props)
        {
            if (props.TryGetGamePhase(out GamePhase phase))
            {
                OnPhaseChange(phase);
                return;
            }
        }

        /// <summary>
        /// The checks run in a fixed order, and only the first matching property is reported, so a
        /// single update carrying several of them yields one event. Reset updates are ignored
        /// entirely.
        /// </summary>
        public override void OnPlayerPropertiesUpdate(Player player, ExitGames.Client.Photon.Hashtable props)
        {
            if (props.IsReset())
            {
                return;
            }

            if (props.IsMonster())
            {
                OnPlayerMonsterBecome(player);
                return;
            }

            if (props.TryGetMonsterForm(out bool monsterForm))
            {
                OnPlayerTransform(player, monsterForm);
                return;
            }

            if (props.TryGetStunned(out bool stunned))
            {
                if (stunned)
                {
                    // The attacker is optional; without one, the stun is recorded with a null
                    // playerId and no reward is given.
                    SpawnedCharacter attacker = props.TryGetAttacker(out SpawnedCharacter foundAttacker) ? foundAttacker : null;
                    OnPlayerStun(attacker, player);
                }
                else
                {
                    OnPlayerUnstun(player);
                }

                return;
            }

            if (props.IsHatchEscaped())
            {
                OnPlayerHatchEscape(player);
                return;
            }

            if (props.IsGateEscaped())
            {
                OnPlayerGateEscape(player);
            }
        }

        /// <summary>
        /// A bot leaving is recorded like a remote player leaving: as a disconnect with
        /// DisconnectCause.None.
        /// </summary>
        private void OnBotLeftRoom(string botId)
        {
            logger.Trace("OnBotLeftRoom");
            OnPlayerDisconnect(botId, DisconnectCause.None);
        }

        /// <summary>
        /// Leaving the room and disconnecting both route through OnLocalPlayerDisconnect. Because
        /// that method clears the round flag, only the first of them within an active round queues
        /// an event and flushes.
        /// </summary>
        public override void OnLeftRoom()
        {
            logger.Trace("OnLeftRoom");
            OnLocalPlayerDisconnect(DisconnectCause.DisconnectByClientLogic);
        }

        public override void OnPlayerLeftRoom(Player player)
        {
            logger.Trace("OnPlayerLeftRoom");
            OnPlayerDisconnect(player.UserId, DisconnectCause.None);
        }

        public override void OnDisconnected(DisconnectCause cause)
        {
            logger.Trace("OnDisconnected");
            OnLocalPlayerDisconnect(cause);
        }

        /// <summary>
        /// Loot starts a round; Tasks, Hatch and Gate are recorded as phase starts; End finishes
        /// the round with the room's finish reason. None is ignored, and any other value throws.
        /// </summary>
        private void OnPhaseChange(GamePhase phase)
        {
            switch (phase)
            {
                case GamePhase.Loot:
                    OnRoundStart();
                    break;
                case GamePhase.Tasks or GamePhase.Hatch or GamePhase.Gate:
                    OnPhaseStart(phase);
                    break;
                case GamePhase.End:
                    OnRoundFinish(PhotonNetwork.CurrentRoom.GetFinishReason());
                    break;
                case GamePhase.None:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The flag is set before queueing, so match_start itself passes the match gate. The
        /// character list is a snapshot taken from SpawnManager at this moment.
        /// </summary>
        public static void OnMatchStart()
        {
            isMatchActive = true;

            OnMatchEvent(
                new PlayFabGameEvent
                {
                    type = "match_start",
                    args = new
                    {
                        cloudRegion = PhotonNetwork.CloudRegion,
                        roomName = PhotonNetwork.CurrentRoom.Name,
                        sceneName = PhotonNetwork.CurrentRoom.GetMap(),
                        gameMode = PhotonNetwork.CurrentRoom.GetMode(),
                        characters = SpawnManager.Instance.GetActiveLimitedCharacterInfos().Select(info => new
                        {
                            characterId = info.Id,
                            characterNickName = info.NickName,
                            characterLevel = info.Level,
                            characterFlag = info.Flag
                        }).ToArray()
                    }
                });
        }

        /// <summary>
        /// match_finish is queued only during an active match. The flag is cleared afterwards, so
        /// later match events are dropped. After a forced flush and a 500 ms wait, rewards and
        /// daily task states are refreshed from UserService. As async void, callers cannot await it
        /// or observe its exceptions.
        /// </summary>
        public static async void OnMatchFinish()
        {
            if (!OnMatchEvent(new PlayFabGameEvent { type = "match_finish" }))
            {
                return;
            }

            isMatchActive = false;
            await TrySendPendingEvents(force: true);
            await Task.Delay(500);
            await UserService.UpdateRewards();
            await UserService.UpdateDailyTaskStates();
        }

        /// <summary>
        /// Sets the round flag before queueing so round_start passes the round gate. The forced
        /// flush waits one second, so events queued in that second go out in the same batch. It
        /// does not check the match flag.
        /// </summary>
        private static async void OnRoundStart()
        {
            isRoundActive = true;

            OnRoundEvent(
                new PlayFabGameEvent
                {
                    type = "round_start",
                    args = new
                    {
                        roomName = PhotonNetwork.CurrentRoom.Name,
                        gameId = PhotonNetwork.CurrentRoom.GetGameId()
                    }
                });

            await Task.Delay(1000);
            await TrySendPendingEvents(force: true);
        }

        /// <summary>
        /// Returns whether the event was queued, that is, whether a round was active.
        /// </summary>
        private static bool OnPhaseStart(GamePhase phase)
        {

            return OnRoundEvent(
                new PlayFabGameEvent
                {
                    type = "phase_start",
                    args = phase
                });
        }

        /// <summary>
        /// Clearing the flag after queueing means a repeated End phase update finds no active round
        /// and queues nothing further.
        /// </summary>
        private static void OnRoundFinish(FinishReason finishReason)
        {
            if (!OnRoundEvent(
                    new PlayFabGameEvent
                    {
                        type = "round_finish",
                        args = finishReason
                    }))
            {
                return;
            }

            isRoundActive = false;

            // This goes through TrySendPendingEvents, so it takes the lock like any other send.
            TrySendPendingEvents(force: true).DontWait();
        }

        /// <summary>
        /// Records each task's name, required action count and state as they are at assignment.
        /// </summary>
        public static void OnTasksAssign(GameTask[] tasks)
        {
            OnRoundEvent(
                new PlayFabGameEvent
                {
                    type = "tasks_assign",
                    args = tasks.Select(task => new
                    {
                        taskName = task.name,
                        taskRequiredActionCount = task.actionCount,
                        taskState = task.state
                    }).ToArray()
                });
        }

        /// <summary>
        /// The state change is queued for any character. Only the local human reaching
        /// DoFirstAction earns a reward, and Reward is called whether or not the event was queued.
        /// </summary>
        public static void OnPlayerTaskStateChange(SpawnedCharacter character, GameTask task)
        {
            OnRoundEvent(
                new PlayFabGameEvent
                {
                    type = "player_task_state_change",
                    args = new
                    {
                        characterId = character.Id,
                        taskName = task.name,
                        taskState = task.state
                    }
                });

            if (character.IsLocalPlayer && character.IsHuman() && task.state == GameTaskState.DoFirstAction)
            {
                Reward("human_task_item_apply");
            }
        }

        /// <summary>
        /// Every completed action by the local human earns the reward once.
        /// </summary>
        public static void OnPlayerTaskActionComplete(SpawnedCharacter character, GameTask task)
        {
            OnRoundEvent(
                new PlayFabGameEvent
                {
                    type = "player_task_action_complete",
                    args = new
                    {
                        characterId = character.Id,
                        taskName = task.name
                    }
                });

            if (character.IsLocalPlayer && character.IsHuman())
            {
                Reward("human_task_action_complete");
            }
        }

        private static void OnPlayerMonsterBecome(Player player)
        {
            OnRoundEvent(
                new PlayFabGameEvent
                {
                    type = "player_monster_become",
                    args = new
                    {
                        playerId = player.UserId
                    }
                });
        }

        private static void OnPlayerTransform(Player player, bool isMonsterForm)
        {
            OnRoundEvent(
                new PlayFabGameEvent
                {
                    type = "player_transform",
                    args = new
                    {
                        playerId = player.UserId,
                        isMonsterForm
                    }
                });
        }

        private static void OnPlayerEnergyDrinkUse(Player player)
        {
            OnRoundEvent(
                new PlayFabGameEvent
                {
                    type = "player_energy_drink_use",
                    args = new
                    {
                        playerId = player.UserId
                    }
                });
        }

        private static void OnPlayerAidKitUse(Player player)
        {
            OnRoundEvent(
                new PlayFabGameEvent
                {
                    type = "player_aid_kit_use",
                    args = new
                    {
                        playerId = player.UserId
                    }
                });
        }

        private static void OnPlayerAidStationUse(Player player)
        {
            OnRoundEvent(
                new PlayFabGameEvent
                {
                    type = "player_aid_station_use",
                    args = new
                    {
                        playerId = player.UserId
                    }
                });
        }

        public static void OnPlayerDoorLock(Player player)
        {
            OnRoundEvent(
                new PlayFabGameEvent
                {
                    type = "player_door_lock",
                    args = new
                    {
                        playerId = player.UserId
                    }
                });
        }

        /// <summary>
        /// The reward depends only on the attacker being the local player, not on its role.
        /// </summary>
        private void OnPlayerStun(SpawnedCharacter attacker, Player victim)
        {
            OnRoundEvent(
                new PlayFabGameEvent
                {
                    type = "player_stun",
                    args = new
                    {
                        playerId = attacker?.Id,
                        victimId = victim.UserId
                    }
                });

            if (attacker?.IsLocalPlayer == true)
            {
                Reward("human_stun");
            }
        }

        private void OnPlayerUnstun(Player player)
        {
            OnRoundEvent(
                new PlayFabGameEvent
                {
                    type = "player_unstun",
                    args = new
                    {
                        playerId = player.UserId
                    }
                });
        }

        /// <summary>
        /// player_kill is queued for every death, with a null playerId when there is no killer. A
        /// killerless death is rewarded as suicide only for the local victim. Otherwise the key
        /// comes from the killer's role and form and the victim's role. Example: a local monster in
        /// human form killing a human gives "monster_human_form_human_kill".
        /// </summary>
        private static void OnCharacterDead(SpawnedCharacter character, SpawnedCharacter killer)
        {
            OnRoundEvent(
                new PlayFabGameEvent
                {
                    type = "player_kill",
                    args = new
                    {
                        playerId = killer?.Id,
                        victimId = character.Id
                    }
                });

            if (killer == null)
            {
                if (character.IsLocalPlayer)
                {
                    Reward("suicide");
                }
                else
                {
                    logger.Trace("OnCharacterDead", "ignore non-local suicide");
                }

                return;
            }

            if (killer.IsLocalPlayer)
            {
                string rewardName = killer.IsMonster()
                    ? character.IsMonster()
                        ? killer.IsMonsterForm() ? "monster_monster_form_monster_kill" : "monster_human_form_monster_kill"
                        : killer.IsMonsterForm() ? "monster_monster_form_human_kill" : "monster_human_form_human_kill"
                    : character.IsMonster()
                        ? "human_monster_kill"
                        : "human_human_kill";
                Reward(rewardName);
            }
            else
            {
                logger.Trace("OnCharacterDead", "ignore non-local attacker");
            }
        }

        public static void OnPlayerSabotageActivate()
        {
            OnRoundEvent(
                new PlayFabGameEvent
                {
                    type = "player_sabotage_activate"
                });
        }

        public static void OnPlayerSabotagePointEnable(SpawnedCharacter character)
        {
            OnRoundEvent(
                new PlayFabGameEvent
                {
                    type = "player_sabotage_point_enable",
                    args = new
                    {
                        characterId = character.Id
                    }
                });

            if (character.IsLocalPlayer && character.IsHuman())
            {
                Reward("human_sabotage_point_enable");
            }
        }

        public static void OnPlayerSabotagePointDisable()
        {
            OnRoundEvent(
                new PlayFabGameEvent
                {
                    type = "player_sabotage_point_disable"
                });
        }

        /// <summary>
        /// The reward goes to the local player whenever it is a monster, whoever completed the
        /// sabotage.
        /// </summary>
        public static void OnPlayerSabotageComplete()
        {
            OnRoundEvent(
                new PlayFabGameEvent
                {
                    type = "player_sabotage_complete"
                });

            if (PhotonNetwork.LocalPlayer.IsMonster())
            {
                Reward("monster_sabotage_complete");
            }
        }

        public static void OnPlayerGateOpen(SpawnedCharacter character)
        {
            OnRoundEvent(
                new PlayFabGameEvent
                {
                    type = "player_gate_open",
                    args = new
                    {
                        characterId = character.Id
                    }
                });

            if (character.IsLocalPlayer && character.IsHuman())
            {
                Reward("human_gate_open");
            }
        }

        /// <summary>
        /// Only bots are handled here; human escapes arrive through player properties in
        /// OnPlayerPropertiesUpdate. The hatch check runs first, so a bot marked both ways is
        /// recorded as a hatch escape.
        /// </summary>
        private void OnCharacterEscaped(SpawnedCharacter character)
        {
            if (!character.IsBot)
            {
                return;
            }

            if (character.IsHatchEscaped())
            {
                OnBotHatchEscape(character);
            }
            else if (character.IsGateEscaped())
            {
                OnBotGateEscape(character);
            }
            else
            {
                logger.Error("OnCharacterEscaped", "was called but bot is not gate or hatch escaped");
            }
        }

        /// <summary>
        /// Human gate escapes use the player's UserId, and only the local human earns a reward.
        /// </summary>
        private static void OnPlayerGateEscape(Player player)
        {
            OnRoundEvent(
                new PlayFabGameEvent
                {
                    type = "player_gate_escape",
                    args = new
                    {
                        playerId = player.UserId
                    }
                });

            if (player.IsLocal && player.IsHuman())
            {
                Reward("human_gate_escape");
            }
        }

        /// <summary>
        /// Uses the same event type as human escapes, but with the character Id and no reward.
        /// </summary>
        private static void OnBotGateEscape(SpawnedCharacter character)
        {
            OnRoundEvent(
                new PlayFabGameEvent
                {
                    type = "player_gate_escape",
                    args = new
                    {
                        playerId = character.Id
                    }
                });
        }

        private static void OnPlayerHatchEscape(Player player)
        {
            OnRoundEvent(
                new PlayFabGameEvent
                {
                    type = "player_hatch_escape",
                    args = new
                    {
                        playerId = player.UserId
                    }
                });

            if (player.IsLocal && player.IsHuman())
            {
                Reward("human_hatch_escape");
            }
        }

        private static void OnBotHatchEscape(SpawnedCharacter character)
        {
            OnRoundEvent(
                new PlayFabGameEvent
                {
                    type = "player_hatch_escape",
                    args = new
                    {
                        playerId = character.Id
                    }
                });
        }

        /// <summary>
        /// If no round is active, the disconnect is not queued and this returns early, leaving the
        /// match flag as it was. Otherwise both flags are cleared, the batch is force-flushed, and
        /// rewards and daily tasks are refreshed after 500 ms, as in OnMatchFinish. No match_finish
        /// event is queued here.
        /// </summary>
        private static async void OnLocalPlayerDisconnect(DisconnectCause reason)
        {
            if (!OnPlayerDisconnect(PhotonNetwork.LocalPlayer.UserId, reason))
            {
                return;
            }

            isRoundActive = false;
            isMatchActive = false;

            await TrySendPendingEvents(force: true);
            await Task.Delay(500);
            await UserService.UpdateRewards();
            await UserService.UpdateDailyTaskStates();
        }

        /// <summary>
        /// Returns whether the event was queued, which callers use to decide whether to clear flags
        /// and flush.
        /// </summary>
        private static bool OnPlayerDisconnect(string playerId, DisconnectCause reason)
        {
            return OnRoundEvent(
                new PlayFabGameEvent
                {
                    type = "player_disconnect",
                    args = new
                    {
                        playerId,
                        reason
                    }
                });
        }

        /// <summary>
        /// The args are serialized for the trace log on every call, including calls whose event is
        /// dropped because no match is active.
        /// </summary>
        private static bool OnMatchEvent(PlayFabGameEvent e)
        {
            logger.Trace("OnMatchEvent", e.type, PlayFabJsonUtility.ToJson(e.args), isMatchActive);

            if (isMatchActive)
            {
                pendingList.Enqueue(e);
                return true;
            }

            return false;
        }

        private static bool OnRoundEvent(PlayFabGameEvent e)
        {
            logger.Trace("OnRoundEvent", e.type, PlayFabJsonUtility.ToJson(e.args), isRoundActive);

            if (isRoundActive)
            {
                pendingList.Enqueue(e);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Looks up the reward for the current game mode and key in the rewards cached by
        /// UserService and dispatches PlayerRewarded locally; nothing is queued for PlayFab. A
        /// missing key is traced, and a missing mode is logged as an error.
        /// </summary>
        private static async void Reward(string key)
        {
            System.Collections.Generic.Dictionary<GameMode, System.Collections.Generic.Dictionary<string, PlayerReward>> rewards = await UserService.Rewards.GetValue();
            GameMode currentGameMode = GameModeObjectsManager.CurrentGameMode;

            if (rewards.TryGetValue(currentGameMode, out System.Collections.Generic.Dictionary<string, PlayerReward> modeRewards))
            {
                if (modeRewards.TryGetValue(key, out PlayerReward reward))
                {
                    EventBus.Dispatch(new Events.PlayerRewarded(reward));
                    return;
                }

                logger.Trace("Reward", "can't find reward", currentGameMode, key);
                return;
            }

            logger.Error("Reward", "can't find mode rewards", currentGameMode);
        }
    }
}
