/*
 * Fills a confirmation popup with a gold offer's prices, coin count, icon and discount, then shows
 * it with a message that includes the local player's nickname. A countdown runs next to the dialog
 * while it waits for the player's answer. If the countdown reaches zero first, it cancels the
 * underlying confirmation. Once an answer arrives, the countdown is stopped.
 */
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Shop;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Localization;
using System;
using System.Collections;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.Popups
{
  [RequireComponent(typeof(Confirmation))]
  public class OfferConfirmation : SceneSingleton<OfferConfirmation>
  {
    [SerializeField] private Text originalPriceText;
    [SerializeField] private Text offerPriceText;
    [SerializeField] private TMPro.TMP_Text coinsCountText;
    [SerializeField] private Image coinsImage;
    [SerializeField] private TMPro.TMP_Text discountText;
    [SerializeField] private TMPro.TMP_Text timerText;

    private LocalizedStrings Strings => GameManager.Instance.LocalizedStrings;

    private Confirmation confirmation;
    private Coroutine timerRoutine;

    public async Task<bool> Confirm(GoldOffer offer)
    {
      // The sibling Confirmation is looked up on first use and cached; RequireComponent keeps one
      // on this object.
      if (!confirmation)
      {
        confirmation = GetComponent<Confirmation>();
      }

      originalPriceText.text = offer.OriginalPrice;
      offerPriceText.text = offer.OfferPrice;
      coinsCountText.text = offer.CoinsCount.ToString();
      coinsImage.sprite = offer.ShopIcon;
      discountText.text = offer.Discount;
      var message = string.Format(Strings.offerConfirmationMessage, global::Photon.Pun.PhotonNetwork.LocalPlayer.NickName);

      // The task is held rather than awaited here, so the countdown can start while the dialog
      // waits for an answer.
      var confirmationTask = this.confirmation.Confirm(message);
      timerRoutine = StartCoroutine(TimerRoutine(offer.RemainingSeconds));
      var isConfirmed = await confirmationTask;
      // Stopping the coroutine keeps it from changing the text or calling Cancel after the answer
      // has been given.
      StopCoroutine(timerRoutine);

      return isConfirmed;
    }

    private IEnumerator TimerRoutine(int seconds)
    {
      // Example: 65 seconds shows 65 first, then one second less after each real-time second, and
      // cancels after 65 ticks. Zero or less skips the loop and cancels at once.
      // WaitForSecondsRealtime ignores Time.timeScale.
      var remains = TimeSpan.FromSeconds(seconds);

      timerText.text = remains.ToTimerString();
      while (remains > TimeSpan.Zero)
      {
        yield return new WaitForSecondsRealtime(1f);

        remains -= TimeSpan.FromSeconds(1d);
        timerText.text = remains.ToTimerString();
      }

      this.confirmation.Cancel();
    }
  }
}
