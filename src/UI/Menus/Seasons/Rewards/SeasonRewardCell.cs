/*
 * Renders one reward slot on either the free or the premium season track. SetReward stores the
 * reward and fills in the name, icon and amount from RewardsManager. From the status, premium
 * ownership and whether this slot is the current claimable one, it also sets the rewarded mark,
 * lock icon, clickability, tap hint and dimming. SetCellIndex picks the background by position,
 * and the public getters expose what the owning menu reads when the slot is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;
using I2.Loc;

using ElteVan.Mimicry.Shop;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Extensions;

using RewardInfo = ElteVan.Mimicry.Seasons.Rewards.RewardInfo;
using SeasonReward = ElteVan.Mimicry.Seasons.Rewards.SeasonReward;
using SeasonTrack = ElteVan.Mimicry.Seasons.Rewards.SeasonTrack;
using RewardStatus = ElteVan.Mimicry.Seasons.Rewards.RewardStatus;
using RewardsManager = ElteVan.Mimicry.Seasons.Rewards.RewardsManager;
#nullable enable

namespace ElteVan.Mimicry.UI.Menus.Seasons.Rewards
{
#pragma warning disable IDE1006 // Naming Styles
    public class SeasonRewardCell : MonoBehaviour
    {
        /// <summary>
        /// Set in the inspector. It decides whether premium ownership gates this slot.
        /// </summary>
        [SerializeField] private SeasonTrack track;
        [SerializeField] private Sprite[] backgrounds = default!;
        [SerializeField] private Color[] backgroundColors = default!;
        [SerializeField] private Color activeColor;
        [SerializeField] private Color inactiveColor;
        [SerializeField] private Image backgroundImage = default!;
        [SerializeField] private GameObject cellContent = default!;
        [SerializeField] private Localize nameText = default!;
        [SerializeField] private Image icon = default!;
        [SerializeField] private TMP_Text countText = default!;
        [SerializeField] private Button buttonReward = default!;
        [SerializeField] private GameObject successReward = default!;
        [SerializeField] private GameObject lockIcon = default!;
        [SerializeField] private GameObject tapObject = default!;

        private RewardsManager RewardsManager => SceneSingleton<RewardsManager>.Instance;

        public Sprite? Icon => icon.sprite;
        public Button RewardButton => buttonReward;
        public SeasonTrack SeasonTrack => track;
        public int CellIndex => cellIndex;
        public SeasonReward Reward => reward;

        private SeasonReward reward = null!;
        private int cellIndex;

        public void SetReward(SeasonReward reward, RewardStatus status, bool hasPremium, bool isCurrentReward)
        {
            this.reward = reward;

            RewardInfo rewardInfo = this.RewardsManager.GetRewardInfo(reward.type, reward.id);
            nameText.Term = rewardInfo.NameTerm;
            icon.sprite = rewardInfo.icon;
            // Amounts of 1 or less leave the label empty, while an amount of 5 shows x5.
            countText.text = reward.amount > 1 ? $"x{reward.amount}" : "";

            successReward.SetActive(status == RewardStatus.Rewarded);
            if (track == SeasonTrack.Premium)
            {
                // The lock hides once the reward has been claimed, even without premium.
                lockIcon.SetActive(!hasPremium && !(status == RewardStatus.Rewarded));
                // Claiming requires a Completed status and the current flag. The menu sets that
                // flag only up to the first Completed slot of a track, so at most one slot per
                // track accepts taps.
                buttonReward.interactable = hasPremium && status == RewardStatus.Completed && isCurrentReward;
                SetCellColor(status != RewardStatus.Initial && hasPremium);
            }
            else
            {
                buttonReward.interactable = status == RewardStatus.Completed && isCurrentReward;
                SetCellColor(status != RewardStatus.Initial);
            }
            // The tap hint mirrors clickability, so it must be set after both branches assign
            // interactable.
            tapObject.SetActive(buttonReward.interactable);
        }

        public void SetVisible(bool isVisible)
        {
            this.cellContent.SetActive(isVisible);
        }

        public void SetCellIndex(int index)
        {
            cellIndex = index;
            // Index 0 uses the first sprite and every later index uses the second, while colors
            // alternate by parity. For example, index 3 gets backgrounds[1] and
            // backgroundColors[1]. Both arrays need at least two entries.
            backgroundImage.sprite = cellIndex == 0 ? backgrounds[0] : backgrounds[1];
            backgroundImage.color = backgroundColors[cellIndex % 2];
        }

        private void SetCellColor(bool activeCell)
        {
            // The TMP_Text sits on the same object as the Localize component and is fetched on
            // each call. Inactive text is drawn at half alpha.
            TMP_Text nameText = this.nameText.GetComponent<TMP_Text>();
            nameText.color = activeCell ? nameText.color.SetAlphaChannel(1) : nameText.color.SetAlphaChannel(0.5f);
            countText.color = activeCell ? countText.color.SetAlphaChannel(1) : countText.color.SetAlphaChannel(0.5f);
            icon.color = activeCell ? activeColor : inactiveColor;
        }
    }
#pragma warning restore IDE1006 // Naming Styles
}
