/*
 * Holds references for one coin shop entry: its item info, price text and buy button.
 */
using ElteVan.Mimicry.Shop;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.Components {
  public class CoinsShopCell : MonoBehaviour {
    public ShopItemInfo info;
    public Text priceText;
    public Button buyButton;
  }
}
