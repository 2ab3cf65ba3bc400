/*
 * Fills a chest-info panel with the chest's guaranteed rewards. The first reward goes to the base
 * class's name text and icon, and every later one goes to a second text and icon, so with three or
 * more rewards the last one is shown in the second slot. A reward type the rewards manager knows
 * gives its icon and translated name. An "And" group shows a secret-box icon and a name built from
 * the group's size.
 */
namespace ElteVan.Mimicry.UI.Menus.Seasons.Chests.ChestInfo
{
    using ElteVan.Mimicry.Seasons.Chests;
    using ElteVan.Mimicry.Seasons.Rewards;
    using I2.Loc;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    public class BigChestRewardInfo : ChestRewardInfo
    {
        [SerializeField] private TMP_Text nameText2;
        [SerializeField] private Image icon2;
        [SerializeField] private Sprite secretBoxIcon;
        [SerializeField] private LocalizedString secretBoxTerm;

        public override void SetRewardConfig(RewardConfig config)
        {
            this.titleText.text = this.guaranteedTerm;

            for (var i = 0; i < config.rewards.Length; i++)
            {
                var reward = config.rewards[i];

                Sprite rewardIcon = null;
                string rewardName = null;

                // A null result means the config type has no direct reward type. Any such type
                // other than And leaves both icon and name null.
                var type = GetRewardTypeByConfigType(reward.type);

                if (type != null)
                {
                    var info = this.RewardsManager.GetRewardInfo(type.Value);

                    rewardIcon = info.icon;
                    rewardName = LocalizationManager.GetTranslation(info.NameTerm);
                }
                else if (reward.type == RewardConfigType.And)
                {
                    rewardIcon = this.secretBoxIcon;
                    // The group's sub-reward count is the format argument, so a group of 3 formats
                    // the term with 3.
                    rewardName = string.Format(this.secretBoxTerm, reward.rewards.Length);
                }

                if (i == 0)
                {
                    this.nameText.text = rewardName;
                    this.icon.sprite = rewardIcon;

                    if (reward.chance.HasValue)
                    {
                        // The chance is a fraction, so 0.25 appends ": 25 %".
                        this.nameText.text += string.Format(": {0} %", reward.chance * 100);
                    }
                }
                else
                {
                    this.nameText2.text = rewardName;
                    this.icon2.sprite = rewardIcon;

                    if (reward.chance.HasValue)
                    {
                        this.nameText2.text += string.Format(": {0} %", reward.chance * 100);
                    }
                }
            }
        }
    }
}
