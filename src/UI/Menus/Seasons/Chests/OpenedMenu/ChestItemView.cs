/*
 * Shows a single reward during step-by-step chest opening. ShowReward activates the view and fills
 * in the localized name, the icon, an x-prefixed amount and the number of rewards still to come.
 * Hide deactivates it.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
#nullable enable

namespace ElteVan.Mimicry.UI.Menus.Seasons.Chests.OpenedMenu
{
#pragma warning disable IDE1006 // Naming Styles
    public class ChestItemView : MonoBehaviour
    {
        [SerializeField] private Localize nameText = default!;
        [SerializeField] private Image icon = default!;
        [SerializeField] private TMP_Text countText = default!;
        [SerializeField] private TMP_Text rewardsCountText = default!;

        public void ShowReward(string nameTerm, Sprite iconSprite, int amount, int rewardsLeft)
        {
            gameObject.SetActive(true);

            nameText.Term = nameTerm;
            icon.sprite = iconSprite;
            countText.text = $"x{amount}";

            // ChestOpenedMenu passes zero for the last reward.
            rewardsCountText.text = rewardsLeft.ToString();
        }

        public void Hide()
        { 
            gameObject.SetActive(false);
        }
    }
#pragma warning restore IDE1006 // Naming Styles
}
