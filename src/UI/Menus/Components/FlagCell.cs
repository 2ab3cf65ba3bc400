/*
 * Holds references for one flag entry: its toggle, image and text label.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.Components {
  public class FlagCell : MonoBehaviour {
    public Toggle flagToggle;
    public Image flagImage;
    public TMP_Text flagText;
  }
}
