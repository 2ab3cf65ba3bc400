/*
 * Asset linking a reward type and id to an icon.
 */
using UnityEngine;

namespace ElteVan.Mimicry.Seasons.Rewards
{
	[CreateAssetMenu(fileName = "RewardInfo", menuName = "Mimicry/Reward info")]
	public class RewardInfo : ScriptableObject
	{
		public RewardType type;
		public string id;
		public Sprite icon;

		/// <summary>
		/// Every skin shares the "Seasons/SkinReward" term; other rewards use "Seasons/" plus the
		/// asset name.
		/// </summary>
		public string NameTerm => type == RewardType.Skin ? "Seasons/" + "SkinReward" : "Seasons/" + name;
	}
}
