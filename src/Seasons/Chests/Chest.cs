/*
 * Serializable chest record whose GetOpenPrice converts time into a gold price string.
 */
using System;
using UnityEngine;

namespace ElteVan.Mimicry.Seasons.Chests
{
	[Serializable]
	public class Chest
	{
		public string id;
		public ChestType type;
		public ChestStatus status;
		public int duration;
		public string openTime;
		public int? speedUpCount;

		/// <summary>
		/// Uses the time left until openTime when set, otherwise the whole duration, divided by
		/// durationPerGold and rounded up with a floor of 1; e.g. 90000 ms left at 60000 per gold
		/// gives 1.5, so "2", and a past openTime gives "1".
		/// </summary>
		public string GetOpenPrice(int durationPerGold)
		{
			float value;
			if (!string.IsNullOrEmpty(openTime))
			{
				// calculate price by remaining time
				value = (float)(DateTime.Parse(openTime) - DateTime.Now).TotalMilliseconds / durationPerGold;
			}
			else
			{
				// calculate price by whole duration
				value = (float)duration / durationPerGold;
			}

			if (value <= 0)
			{
				value = 1;
			}

			return Mathf.CeilToInt(value).ToString();
		}
	}
}
