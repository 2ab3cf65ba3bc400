/*
 * Displays one entry of the chest summary list. A single SetReward call fills in its localized
 * name term, icon sprite and quantity label.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
#nullable enable

namespace ElteVan.Mimicry.UI.Menus.Seasons.Chests.OpenedMenu
{
#pragma warning disable IDE1006 // Naming Styles
    public class ChestFinalCell : MonoBehaviour
    {
        [SerializeField] private Localize nameText = default!;
        [SerializeField] private Image icon = default!;
        [SerializeField] private TMP_Text countText = default!;

        public void SetReward(string nameTerm, Sprite iconSprite, int amount)
        {
            nameText.Term = nameTerm;
            icon.sprite = iconSprite;
            // An amount of 3 is shown as x3.
            countText.text = $"x{amount}";
        }
    }
#pragma warning restore IDE1006 // Naming Styles
}
