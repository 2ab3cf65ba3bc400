/*
 * Holds the views of one special offer card: reward slots, tint, profit label, countdown and buy
 * button. The close button, close image and shop button are used only when the card is shown in
 * the confirmation popup.
 */
using ElteVan.Mimicry.Seasons.Rewards;
using ElteVan.Mimicry.Shop;
using ElteVan.Mimicry.UI.Menus.Components;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.User.Data;
using ElteVan.Mimicry.User.Settings;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Observables;
using ElteVan.Mimicry.Utility.Async;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.SpecialOffers
{
	public class SpecialOfferCell : MonoBehaviour
	{
		public SpecialOfferCellReward[] rewardCells;
		public Image        backgroundImage;
		public TMP_Text     profitText;
		public Timer        timer;
		public Button       buyButton;
		public Text         buyButtonText;
		[Header("Popup Only")]
		public Button       closeButton;
		public Image        closeButtonImage;
		public Button       shopButton;
	}
}
