/*
 * Holds the UI references for one prize-table row: the rank text, the main reward text and image,
 * and a fixed set of item slots, each with a plus sign and an icon.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.Popups
{
  public class PrizeTableCell : MonoBehaviour
  {
    public TMP_Text ranksText;
    public TMP_Text rewardText;
    public Image rewardImage;
    public PrizeTableCellItem[] items;
  }

  [System.Serializable]
  public class PrizeTableCellItem
  {
    public GameObject plus;
    public Image itemImage;
  }
}
