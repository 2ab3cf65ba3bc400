/*
 * Shows the user's silver and gold coin amounts. Clicking either amount's button opens the coins
 * screen on the matching tab. Awake sets placeholder text, which stays until the coin stream
 * delivers a dictionary for UpdateCoins to read by currency key.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;

namespace ElteVan.Mimicry.UI.Menus.Components {
  public class CoinsPanel : BaseMenu {
    [SerializeField]
    private TMP_Text silverAmountText;

    [SerializeField]
    private TMP_Text goldAmountText;

    [SerializeField]
    private Button silverCoinsButton;

    [SerializeField]
    private Button goldCoinsButton;

    protected override void Awake() {
      base.Awake();
      silverAmountText.text = "...";
      goldAmountText.text = "...";
    }

    private void OnEnable() {
      // The routes carry the tab constant as a fragment after "/coins#", so each button opens the
      // coins screen on its own tab.
      subscriptions.Add(UserService.Coins.Subscribe(UpdateCoins, true))
        .Add(silverCoinsButton.onClick.Subscribe(() => router.Push($"/coins#{CoinsTab.TabSilver}")))
        .Add(goldCoinsButton.onClick.Subscribe(() => router.Push($"/coins#{CoinsTab.TabGold}")));
    }

    private void UpdateCoins(Dictionary<string, int> coins) {
      // A missing key leaves the out value at 0, so an absent currency shows as 0 rather than
      // keeping the placeholder.
      coins.TryGetValue("SL", out var silverCoins);
      silverAmountText.text = $"{silverCoins}";

      coins.TryGetValue("GD", out var goldCoins);
      goldAmountText.text = $"{goldCoins}";
    }
  }
}
