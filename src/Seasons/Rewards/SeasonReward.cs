/*
 * Reward record with a type, id and amount, plus a parser that turns an item id string into one
 * reward per regex match.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;

namespace ElteVan.Mimicry.Seasons.Rewards
{
	[Serializable]
	public class SeasonReward
	{
		private static readonly Regex rewardRegex = new("(?:(chest|skin)_([0-9]+)_([a-z]+))|(?:([a-z]+)_([0-9]+))",
			RegexOptions.IgnoreCase);

		public RewardType type;
		public string id;
		public int amount;

		/// <summary>
		/// Empty groups are dropped, which leaves the whole match, then the type, the digits and an
		/// optional suffix: "chest_3_rare" gives chest, 3, rare, while "chest_3" fails the first
		/// branch and matches the second with no id. A type that is not a RewardType throws during
		/// ToArray, and a string with no match returns an empty array.
		/// </summary>
		public static SeasonReward[] Parse(string itemId)
		{
			return rewardRegex
				.Matches(itemId)
				.Select(match => match.Groups.Cast<Group>().Select(group => group.Value).Where(group => !string.IsNullOrEmpty(group))
					.ToArray())
				.Select(match =>
				{
					var rawType = match[1].CapitalizeFirstLetter();
					var rawAmount = match[2].CapitalizeFirstLetter();
					var rawId = match.Length > 3 ? match[3].CapitalizeFirstLetter() : null;

					if (!System.Enum.TryParse(rawType, out RewardType rewardType))
					{
						throw new ArgumentOutOfRangeException(nameof(itemId), rawType, "invalid type part");
					}

					if (!int.TryParse(rawAmount, out var rewardAmount))
					{
						throw new ArgumentOutOfRangeException(nameof(itemId), rawAmount, "invalid amount part");
					}

					return new SeasonReward
					{
						type = rewardType,
						amount = rewardAmount,
						id = rawId
					};
				})
				.ToArray();
		}
	}
}
