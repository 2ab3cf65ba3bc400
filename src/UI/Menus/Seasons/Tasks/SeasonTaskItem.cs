/*
 * Displays one daily task row. SetTask fills the title, an optional game-mode label, the level
 * icon, progress, reward amount and the reward-button state from the task and its state. The other
 * methods let the owning menu dim the row and show or enable its replace button. Subclasses
 * override SetTask to layer extra rules on top.
 */
using System;
using System.Linq;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Seasons.Tasks;
using ElteVan.Mimicry.Utility;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.Seasons.Tasks
{
    /// <summary>
    /// Pairs a task level with its icon so the mapping can be set in the inspector.
    /// </summary>
    [Serializable]
    public class SeasonTaskIcon
    {
        public TaskLevel level;
        public Sprite icon;
    }

    public class SeasonTaskItem : MonoBehaviour
    {
        [SerializeField] protected Localize nameText;
        [SerializeField] protected Localize modeText;
        [SerializeField] protected Image icon;
        [SerializeField] protected SeasonTaskIcon[] taskIcons;
        [SerializeField] protected Slider progressSlider;
        [SerializeField] protected TMP_Text taskCountText;
        [SerializeField] protected TMP_Text rewardCountText;
        [SerializeField] protected Button buttonReward;
        [SerializeField] protected GameObject successReward;
        [SerializeField] protected GameObject blackPanel;
        [SerializeField] protected Button replaceButton;

        private static GameModeManager GameModeManager => SceneSingleton<GameModeManager>.Instance;

        public Button RewardButton => buttonReward;
        public Button ReplaceButton => replaceButton;

        public virtual void SetTask(DailyTask task, TaskState state, bool hasPremium)
        {
            nameText.Term = task.TitleTerm;

            // The mode label appears only when the task names exactly one mode. Null modes or
            // several modes hide it.
            if (task.modes?.Length == 1)
            {
                var mode = task.modes[0];
                // First throws if the mode manager has no info for this mode.
                var info = GameModeManager.Infos.First(info => info.mode == mode);
                modeText.Term = info.title.mTerm;

                modeText.gameObject.SetActive(true);
            }
            else
            {
                modeText.gameObject.SetActive(false);
            }

            // taskIcons must contain exactly one entry for each task level that is used, or Single
            // throws.
            icon.sprite = taskIcons.Single(x => x.level == task.level).icon;
            taskCountText.text = $"{state.count}/{task.maxCount}";
            progressSlider.maxValue = task.maxCount;
            progressSlider.value = state.count;
            rewardCountText.text = task.reward.amount.ToString();

            // Completed tasks can be claimed. Rewarded tasks swap the button for the success
            // marker. Any other status shows the button but keeps it disabled.
            buttonReward.interactable = state.status == TaskStatus.Completed;
            buttonReward.gameObject.SetActive(state.status != TaskStatus.Rewarded);
            successReward.SetActive(state.status == TaskStatus.Rewarded);
        }

        public void SetTaskActive(bool active)
        {
            // Inactive rows are dimmed by showing the black overlay.
            blackPanel.SetActive(!active);
        }

        public void SetTaskReplaceable(bool value)
        {
            replaceButton.gameObject.SetActive(value);
        }

        public void SetReplacementReady(bool value)
        {
            replaceButton.interactable = value;
        }
    }
}
