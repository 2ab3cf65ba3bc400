/*
 * Shows the deathmatch timers. While enabled in deathmatch mode, it listens to ticks of the
 * LootPhase and DeathmatchPhase timers. It writes the loot countdown into the start text with
 * startObject shown, and the deathmatch countdown into the end text with startObject hidden.
 * Update shows the panel only while a timer is active together with its matching room phase. In
 * other modes, enabling deactivates the object.
 */
using System;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Game.Phases;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Timer;
using Photon.Pun;
using TMPro;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Game.Monitors
{
    public class DeathmatchMonitor : MonoBehaviour
    {
        [SerializeField] private GameObject panel;
        [SerializeField] private TMP_Text timerStartText;
        [SerializeField] private TMP_Text timerEndText;
        [SerializeField] private GameObject startObject;
        [SerializeField] private Animator animator;
        [SerializeField] private AudioSource audioSource;
        private readonly Subscriptions subscriptions = new Subscriptions();

        private TimerManager TimerManager => SceneSingleton<TimerManager>.Instance;

        private void OnEnable()
        {
            if (!GameModeObjectsManager.IsDeathmatch)
            {
                gameObject.SetActive(false);
            }
            else
            {
                timerStartText.text = "";
                timerEndText.text = "";
                startObject.SetActive(false);
                // Subscriptions are added on enable and removed on disable, so each enable
                // registers a fresh pair.
                subscriptions.Add(TimerManager.OnTick("LootPhase", OnLootProgress))
                             .Add(TimerManager.OnTick("DeathmatchPhase", OnDeathmatchProgress));
            }
        }

        private void Update()
        {
            bool isActive = (TimerManager.IsTimerActive("LootPhase") &&
                            PhotonNetwork.CurrentRoom.IsGamePhase(GamePhase.Loot)) ||
                            (TimerManager.IsTimerActive("DeathmatchPhase") &&
                             PhotonNetwork.CurrentRoom.IsGamePhase(GamePhase.Tasks));
            panel.SetActive(isActive);
        }

        private void OnLootProgress(int timer)
        {
            startObject.SetActive(true);
            var timeSpan = TimeSpan.FromSeconds(timer);
            timerStartText.text = timeSpan.ToDeathmatchTimerString();
        }

        private void OnDeathmatchProgress(int timer)
        {
            var timeSpan = TimeSpan.FromSeconds(timer);
            timerStartText.text = "";
            timerEndText.text = timeSpan.ToDeathmatchTimerString();
            startObject.SetActive(false);

            // The animator switches on the first time the remaining deathmatch time is 10 s or
            // less, and the sound plays only if that tick is exactly 10; if the first such tick is
            // 9, the animation starts silently. Nothing here turns the animator off, so this
            // branch runs once.
            if (timer <= 10 && animator.enabled.Equals(false))
            {
                animator.enabled = true;
                if (timer == 10) audioSource.Play();
            }
        }

        private void OnDisable()
        {
            subscriptions.UnsubscribeAll();
        }
    }
}
