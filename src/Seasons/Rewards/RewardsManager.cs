/*
 * Scene singleton that holds the RewardInfo assets and resolves a reward type and id to its asset;
 * it also exposes the reward types treated as multipliable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ElteVan.Mimicry.Utility;

namespace ElteVan.Mimicry.Seasons.Rewards
{
	public class RewardsManager : SceneSingleton<RewardsManager>
	{
		[SerializeField] [InspectorButton("UpdateRewards", "Update rewards")]
		private int buttonUpdate;

		[SerializeField] private List<RewardInfo> rewards;

		public static HashSet<RewardType> MultipliableRewardTypes { get; } = new()
		{
			RewardType.Gold, RewardType.Silver, RewardType.Jeton
		};

		/// <summary>
		/// Single throws unless exactly one asset matches. With no id, the match is by type only,
		/// so that type needs exactly one asset, and a skin without an id looks up id "unknown".
		/// </summary>
		public RewardInfo GetRewardInfo(RewardType type, string id = null)
		{
			if (type == RewardType.Skin && string.IsNullOrEmpty(id))
			{
				id = "unknown";
			}

			if (!string.IsNullOrEmpty(id))
			{
				return rewards.Single(x => x.type == type && x.id == id);
			}

			return rewards.Single(x => x.type == type);
		}
	}
}
