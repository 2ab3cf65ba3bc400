/*
 * View holder linking a promo key to its button and to the reward text and image that the promo
 * panels fill in.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.Components
{
    public class PromoLinkButton : MonoBehaviour
    {
        public string promo;
        public Button button;
        public TMP_Text rewardText;
        public Image rewardImage;
    }
}
