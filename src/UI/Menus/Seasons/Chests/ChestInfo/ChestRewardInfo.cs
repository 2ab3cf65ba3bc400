/*
 * Renders one entry of a chest's reward config. It shows the reward's localized name with a fixed
 * amount or a range, the reward's icon, and a title saying whether the reward is guaranteed or a
 * chance.
 */
using ElteVan.Mimicry.Seasons.Chests;
using ElteVan.Mimicry.Seasons.Rewards;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.Utility;
using I2.Loc;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.Seasons.Chests.ChestInfo
{
	public class ChestRewardInfo : MonoBehaviour
	{
		[SerializeField] protected TMP_Text titleText;
		[SerializeField] protected TMP_Text nameText;
		[SerializeField] protected Image icon;
		[SerializeField] protected LocalizedString guaranteedTerm;
		[SerializeField] protected LocalizedString chanceTerm;

		protected RewardsManager RewardsManager => SceneSingleton<RewardsManager>.Instance;

		public virtual void SetRewardConfig(RewardConfig config)
		{
			RewardType? rewardType = GetRewardTypeByConfigType(config.type);
			RewardInfo rewardInfo = RewardsManager.GetRewardInfo(rewardType.Value);

			nameText.text = LocalizationManager.GetTranslation(rewardInfo.NameTerm);
			// A fixed value of 5 appends ": 5"; without one, a range from 2 to 10 appends ":
			// 2-10".
			nameText.text += config.value.HasValue ?
				": " + config.value :
				$": {config.from}-{config.to}";
			icon.sprite = rewardInfo.icon;

			// A chance of 0.25 gives the chance title followed by " 25 %".
			titleText.text = config.chance.HasValue ? chanceTerm : guaranteedTerm;
			if (config.chance.HasValue) titleText.text += string.Format(" {0} %", config.chance * 100);
		}

		public void SetActive(bool active) => gameObject.SetActive(active);

		/// <summary>
		/// Six config types have a matching reward type; any other yields null.
		/// </summary>
		protected RewardType? GetRewardTypeByConfigType(RewardConfigType configType)
		{
			switch (configType)
			{
				case RewardConfigType.Gold: return RewardType.Gold;
				case RewardConfigType.Silver: return RewardType.Silver;
				case RewardConfigType.Jeton: return RewardType.Jeton;
				case RewardConfigType.XpSeason: return RewardType.XpSeason;
				case RewardConfigType.Chest: return RewardType.Chest;
				case RewardConfigType.Skin: return RewardType.Skin;
				default: return null;
			}
		}
	}
}
