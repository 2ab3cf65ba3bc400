/*
 * Shows the escape countdown. Ticks of the EscapePhase timer write the remaining value as a plain
 * number, and Update shows the panel only while that timer is active and the room is in the Hatch
 * or Gate phase. The tick subscription lasts from enable to disable.
 */
using ElteVan.Mimicry.Game.Phases;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Timer;
using Photon.Pun;
using TMPro;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Game.Monitors
{
    public class EscapeMonitor : MonoBehaviour
    {
        [SerializeField] private GameObject panel;
        [SerializeField] private TMP_Text timerText;
        private readonly Subscriptions subscriptions = new Subscriptions();

        private TimerManager TimerManager => SceneSingleton<TimerManager>.Instance;

        private void OnEnable()
        {
            subscriptions.Add(TimerManager.OnTick("EscapePhase", OnPhaseProgress));
        }

        private void Update()
        {
            // Both conditions are needed, so an active timer during any other phase keeps the
            // panel hidden.
            bool isActive = TimerManager.IsTimerActive("EscapePhase") &&
                            (PhotonNetwork.CurrentRoom.IsGamePhase(GamePhase.Hatch)  ||
                             PhotonNetwork.CurrentRoom.IsGamePhase(GamePhase.Gate));
            panel.SetActive(isActive);
        }

        private void OnPhaseProgress(int timer)
        {
            timerText.text = timer.ToString();
        }

        private void OnDisable()
        {
            subscriptions.UnsubscribeAll();
        }
    }
}
