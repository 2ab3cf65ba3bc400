/*
 * Holds the views of the ad reward popup: its reward slots and buttons.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.SpecialOffers
{
	public class AdRewardOfferCell : MonoBehaviour
	{
		public SpecialOfferCellReward[] rewardCells;
		public Button watchButton;
		public Button closeButton;
	}
}
