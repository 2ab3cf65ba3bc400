/*
 * Inspector component holding the inputs for generating season reward tracks: free and premium
 * level counts, an xp start and step, per-track generator configs, and a field that carries the
 * Generate button.
 */
using ElteVan.Mimicry.Utility;
using UnityEngine;

namespace ElteVan.Mimicry.Seasons.Rewards.Generators
{
	public class SeasonRewardGenerator : MonoBehaviour
	{
		[SerializeField] [InspectorButton("GenerateRewards", "Generate")]
		private int buttonGenerate;

		[SerializeField] private int levelCountFree;
		[SerializeField] private int levelCountPremium;
		[SerializeField] private int xpStart;
		[SerializeField] private int xpStep;
		[SerializeField] private RewardGeneratorConfig[] rewardsFree;
		[SerializeField] private RewardGeneratorConfig[] rewardsPremium;
	}
}
