/*
 * Shows a single special-offer cell driven by the gold offer, in place of the item rows the base
 * menu would build. On each started enable it requests a fresh offer, fills the cell and starts a
 * countdown, and later gold offer changes refill the same cell. Selecting the cell dispatches
 * GameItemSelected like an ordinary category cell.
 */
using ElteVan.Mimicry.Shop;
using ElteVan.Mimicry.UI.Events;
using ElteVan.Mimicry.UI.Menus.Components;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using System;
using System.Collections;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Menus
{
    public class SpecialOfferCategoryMenu : ShopCategoryMenu
    {
        /// <summary>
        /// Holds only the single cell's select handler; cleared on every offer update so handlers
        /// never pile up.
        /// </summary>
        private readonly Subscriptions cellSubscriptions = new Subscriptions();

        [SerializeField]
        private SpecialOfferCell cell;

        private Coroutine timerRoutine;

        private OfferManager OfferManager => SceneSingleton<OfferManager>.Instance;

        protected override void Awake()
        {
            base.Awake();
            // Hidden until an offer arrives.
            cell.gameObject.SetActive(false);
        }

        protected override void OnStartedEnable()
        {
            InitOffer();
            subscriptions.Add(OfferManager.GoldOffer.Subscribe(UpdateOffer, false));
        }

        /// <summary>
        /// The loading indicator stays on while the fresh offer is awaited.
        /// </summary>
        private async void InitOffer()
        {
            loading.SetActive(true);
            var offer = await OfferManager.UpdateGoldOffer();
            UpdateOffer(offer);
            loading.SetActive(false);
        }

        /// <summary>
        /// A null offer hides the cell. Otherwise the cell is refilled, and any running countdown
        /// is stopped before a new one starts, so only one timer writes the text.
        /// </summary>
        private void UpdateOffer(GoldOffer offer)
        {
            cellSubscriptions.UnsubscribeAll();
            if (offer != null)
            {
                cell.item = offer.OfferGameItem;
                cell.toggle.group = toggleGroup;

                cell.offerPriceText.text = offer.OfferPrice;
                cell.originalPriceText.text = offer.OriginalPrice;
                cell.coinsCountText.text = offer.CoinsCount.ToString();
                cell.iconImage.sprite = offer.ShopIcon;
                cell.discountText.text = offer.Discount;
                cellSubscriptions.Add(cell.OnSelect(OnCellSelected));
                cell.gameObject.SetActive(true);
                if (timerRoutine != null)
                    StopCoroutine(timerRoutine);
                timerRoutine = StartCoroutine(TimerRoutine(offer.RemainingSeconds));
            }
            else
            {
                cell.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Counts down in real time, so game time scaling has no effect. With seconds = 3, the text
        /// is updated at 3, 2, 1 and 0 before the cell hides; zero or negative input skips the loop
        /// and hides the cell at once.
        /// </summary>
        private IEnumerator TimerRoutine(int seconds)
        {
            var remains = TimeSpan.FromSeconds(seconds);

            cell.timerText.text = remains.ToTimerString();
            
            while (remains > TimeSpan.Zero)
            {
                yield return new WaitForSecondsRealtime(1);
                remains -= TimeSpan.FromSeconds(1);
                cell.timerText.text = remains.ToTimerString();
            }

            cell.gameObject.SetActive(false);
        }

        private void OnCellSelected(SpecialOfferCell cell, bool selected)
        {
            logger.Trace("OnCellSelected", cell.item.info.name, selected);
            EventBus.Dispatch(new GameItemSelected(cell.item, selected));
        }

        /// <summary>
        /// Switches the offer toggle off without notification, so no deselect event is dispatched.
        /// </summary>
        public override void ClearSelection()
        {
            cell.toggle.SetIsOnWithoutNotify(false);
        }
    }
}
