/*
 * Runs named countdowns in whole seconds and keeps them in step across a Photon room. Only the
 * master client's coroutine counts: once per real-time second it takes every positive timer minus
 * one and sends the new values, encrypted, to every client including itself. Each client applies
 * the values in SetTimerLocal, which keeps positive values, removes a timer that reaches zero and
 * raises that id's tick event. Counting starts when this client is or becomes master and pauses
 * when it stops being master. Leaving the room or disabling the component clears all timers and
 * subscriptions.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Security;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.Events;

namespace ElteVan.Mimicry.Utility.Timer
{
    [RequireComponent(typeof(PhotonView))]
    public class TimerManager : SceneSingleton<TimerManager>
    {
        private const int Interval = 1; // 1 Second

        /// <summary>
        /// Holds only positive remaining seconds, so a timer is active exactly while its id is
        /// present.
        /// </summary>
        private readonly ConcurrentDictionary<string, ObscuredInt> timers = new ConcurrentDictionary<string, ObscuredInt>();
        /// <summary>
        /// Tick listeners per id, stored apart from timers, so subscriptions last across starts and
        /// stops until Clear.
        /// </summary>
        private readonly ConcurrentDictionary<string, UnityEvent<int>> events = new ConcurrentDictionary<string, UnityEvent<int>>();
        /// <summary>
        /// Used both to encrypt and to decrypt the tick payloads.
        /// </summary>
        private readonly ObscuredByteArray password = CryptoHelper.CreateVersionPassword("TimerManager");
        private readonly Logger logger = Logger.Create<TimerManager>(LogLevel.Info);

        private Coroutine routine;

        /// <summary>
        /// Only warns if the id is already running. Otherwise it raises the tick event at once with
        /// the starting value; e.g. a start of 3 is followed by ticks of 2, 1 and 0, and the timer
        /// is removed at 0. No RPC is sent here; remote clients learn of the timer only through the
        /// master's per-second broadcast.
        /// </summary>
        public void StartTimer(string id, ObscuredInt duration)
        {
            logger.Trace("StartTimer", id, duration);

            if (timers.TryAdd(id, duration))
            {
                SetTimerLocal(id, duration);
                logger.Log("Timer", id, duration, "is started");
            }
            else
            {
                logger.Warn("Timer", id, duration, "can't start");
            }
        }

        public void RestartTimer(string id, ObscuredInt duration)
        {
            logger.Trace("RestartTimer", id, duration);

            // Sets the value whether or not the id exists, so it can also start a timer; a value
            // of 0 or less ends a running timer as if it had finished.
            SetTimerLocal(id, duration);
            logger.Log("Timer", id, duration, "is restarted");
        }

        public void StopTimer(string id)
        {
            logger.Trace("StopTimer", id);

            // Removes the timer without raising its tick event, so listeners are not told it
            // stopped.
            if (timers.TryRemove(id, out var _))
            {
                logger.Log("Timer", id, "is stopped");
            }
            else
            {
                logger.Trace("Timer", id, "is not stopped");
            }
        }

        public bool IsTimerActive(string id)
        {
            return timers.ContainsKey(id);
        }

        public ISubscription OnTick(string id, Action<int> listener)
        {
            // Listeners get the remaining seconds on each change, including 0 when the timer
            // finishes.
            return events.GetOrAdd(id, new UnityEvent<int>()).Subscribe(listener);
        }

        // Lifecycle

        public override void OnEnable()
        {
            base.OnEnable();

            // Resumes counting when the component is re-enabled while this client is already
            // master in a room.
            if (PhotonNetwork.InRoom && PhotonNetwork.IsMasterClient)
            {
                ContinueTimers();
            }
        }

        public override void OnJoinedRoom()
        {
            if (PhotonNetwork.IsMasterClient)
            {
                ContinueTimers();
            }
        }

        public override void OnLeftRoom()
        {
            Clear();
        }

        public override void OnMasterClientSwitched(Player newMasterClient)
        {
            logger.Trace("OnMasterClientSwitched", newMasterClient.NickName);

            // The new master continues from the values it last applied; every other client stops
            // any coroutine it was running.
            if (PhotonNetwork.IsMasterClient)
            {
                ContinueTimers();
            }
            else
            {
                PauseTimers();
            }
        }

        private void ContinueTimers()
        {
            logger.Trace("ContinueTimers", timers.Count);

            // Keeps the handle so that PauseTimers can stop this coroutine.
            routine = StartCoroutine(TimersRoutine());
        }

        private void PauseTimers()
        {
            logger.Trace("PauseTimers", timers.Count);

            if (routine != null)
            {
                StopCoroutine(routine);
            }
        }

        private IEnumerator TimersRoutine()
        {
            // The loop ends once the component is disabled.
            while (enabled)
            {
                // Only a snapshot of the new values; nothing is written locally until the RPC
                // comes back, and timers at 0 or below are left out.
                var changes = timers
                              .Where(timer => timer.Value > 0)
                              .Select(timer => new KeyValuePair<string, ObscuredInt>(timer.Key, timer.Value - Interval))
                              .ToArray();

                if (changes.Length != 0)
                {
                    SetChanges(changes);
                }

                // Waits in real time, so Time.timeScale does not slow the countdown.
                yield return new WaitForSecondsRealtime(Interval);
            }
        }

        private void SetChanges(KeyValuePair<string, ObscuredInt>[] changes)
        {
            logger.Trace("SetChanges", changes.Length);

            var encrypted = CryptoHelper.EncryptRPCArgument(changes, (byte[]) password);
            // RpcTarget.All includes the master itself, so the master's own table is updated by
            // the same path as every other client's.
            photonView.RPC("SetChangesLocal", RpcTarget.All, encrypted);
        }

        [PunRPC]
        private void SetChangesLocal(byte[] encrypted, PhotonMessageInfo info)
        {
            logger.Trace("SetChangesLocal", encrypted.Length);

            // Values from anyone but the current master are dropped.
            if (info.Sender == null || !info.Sender.IsMasterClient)
            {
                logger.Warn("SetChangesLocal", "ignored, sender is not the master client");
                return;
            }

            foreach (var pair in CryptoHelper.DecryptRPCArgument<KeyValuePair<string, ObscuredInt>[]>(encrypted, (byte[]) password))
            {
                SetTimerLocal(pair.Key, pair.Value);
            }
        }

        private void SetTimerLocal(string id, ObscuredInt value)
        {
            logger.Trace("SetTimerLocal", id, value);

            // A non-positive value ends the timer. If the id is already gone, e.g. after
            // StopTimer, nothing is raised, so listeners never get 0 for a stopped timer or twice
            // for one timer.
            if (value > 0)
            {
                timers[id] = value;
            }
            else
            {
                if (timers.TryRemove(id, out _))
                {
                    logger.Log("Timer", id, "is finished");
                }
                else
                {
                    logger.Warn("Timer", id, "can't finish, ignoring");
                    return;
                }
            }

            if (events.TryGetValue(id, out var @event))
            {
                @event.Invoke(value);
            }
        }

        private void Clear()
        {
            // Stops counting and drops every timer and tick listener; subscribers must subscribe
            // again after this.
            PauseTimers();
            timers.Clear();
            events.Clear();
        }

        public override void OnDisable()
        {
            base.OnDisable();

            Clear();
        }
    }
}
