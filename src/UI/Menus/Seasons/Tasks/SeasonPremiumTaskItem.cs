/*
 * A task row for premium-level tasks. It adds a buy-premium button for users without premium, and
 * it withholds claiming and the claimed marker from them.
 */
using ElteVan.Mimicry.Seasons.Tasks;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.Seasons.Tasks
{
    public class SeasonPremiumTaskItem : SeasonTaskItem
    {
        [SerializeField] private Button buttonPremium;

        public Button PremiumButton => buttonPremium;

        public override void SetTask(DailyTask task, TaskState state, bool hasPremium)
        {
            base.SetTask(task, state, hasPremium);

            buttonPremium.gameObject.SetActive(!hasPremium);
            // Must run after base.SetTask, because it keeps the reward button only if the base
            // left it visible and the user has premium.
            buttonReward.gameObject.SetActive(buttonReward.gameObject.activeSelf && hasPremium);
            successReward.SetActive(state.status == TaskStatus.Rewarded && hasPremium);
        }
    }
}
