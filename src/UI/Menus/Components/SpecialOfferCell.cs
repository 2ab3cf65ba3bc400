using System;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.Components
{
    /// <summary>
    /// Selectable cell of the gold offer: both prices, the gold it gives, the discount and the time
    /// left.
    /// </summary>
    public class SpecialOfferCell : MonoBehaviour
    {
        public Toggle toggle;
        public Image iconImage;
        public Text offerPriceText;
        public Text originalPriceText;
        public TMP_Text coinsCountText;
        public TMP_Text discountText;
        public TMP_Text timerText;

        [NonSerialized] public GameItem item;

        public ISubscription OnSelect(Action<SpecialOfferCell, bool> action)
        {
            return toggle.onValueChanged.Subscribe(value => action(this, value));
        }
    }
}
