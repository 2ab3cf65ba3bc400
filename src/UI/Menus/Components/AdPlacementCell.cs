/*
 * Holds scene references for one ad placement cell: its name, reward text and three images. It has
 * no behavior of its own.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.Components {
  public class AdPlacementCell : MonoBehaviour {
    public string placementName;
    public TMP_Text rewardText;
    public Image backImage;
    public Image rewardImage;
    public Image checkedImage;
  }
}
