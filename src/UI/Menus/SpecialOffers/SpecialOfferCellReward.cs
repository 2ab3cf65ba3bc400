/*
 * Holds the icon and title views for one reward slot of an offer card.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.SpecialOffers
{
	public class SpecialOfferCellReward : MonoBehaviour
	{
		public Image        iconImage;
		public TMP_Text     titleText;
	}
}
