/*
 * Shows the sabotage countdown. Update shows the panel while the SabotageManager state is Active,
 * and ticks of the SabotageActive timer write the remaining value as a plain number. The tick
 * subscription is added on enable and removed on disable, while the panel follows the sabotage
 * state rather than the timer.
 */
using ElteVan.Mimicry.Game.Sabotage;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Timer;
using TMPro;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Game.Monitors
{
    public class SabotageMonitor : MonoBehaviour
    {
        [SerializeField] private GameObject panel;
        [SerializeField] private TMP_Text timerText;
        private readonly Subscriptions subscriptions = new Subscriptions();

        private SabotageManager SabotageManager => SceneSingleton<SabotageManager>.Instance;
        private TimerManager TimerManager => SceneSingleton<TimerManager>.Instance;

        private void OnEnable()
        {
            subscriptions.Add(TimerManager.OnTick("SabotageActive", OnSabotageProgress));
        }

        private void Update()
        {
            panel.SetActive(SabotageManager.State == SabotageState.Active);
        }

        private void OnSabotageProgress(int timer)
        {
            timerText.text = timer.ToString();
        }

        private void OnDisable()
        {
            subscriptions.UnsubscribeAll();
        }
    }
}
