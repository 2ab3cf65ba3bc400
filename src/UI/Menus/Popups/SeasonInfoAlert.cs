/*
 * Builds the season info alert with the prize count, the time left until the season finishes, and
 * one prize-table row per entry, then opens the alert. The row container is cleared first, so
 * calling Show again rebuilds the table instead of adding to it. Each row shows one reward amount
 * and as many item icons as the row prefab has slots.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.User.PlayFab.Data;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Localization;
using ElteVan.Mimicry.UI.Menus.Components;

namespace ElteVan.Mimicry.UI.Menus.Popups
{
  [RequireComponent(typeof(Alert))]
  public class SeasonInfoAlert : SceneSingleton<SeasonInfoAlert>
  {
    [SerializeField] private TMPro.TMP_Text infoText;
    [SerializeField] private TMPro.TMP_Text timerText;
    [SerializeField] private GameObject prizeTableCellsContainer;
    [SerializeField] private PrizeTableCell prizeTableCellPrefab;

    private LocalizedStrings Strings => GameManager.Instance.LocalizedStrings;
    private Sprites Sprites => GameManager.Instance.Sprites;

    private Alert alert;

    public Task Show(Season season, GameItem[] gameItems)
    {
      var prizeCount = season.GetPrizeCount();
      infoText.text = string.Format(Strings.seasonInfoFormat, prizeCount);

      // finishTime is compared with DateTime.UtcNow, so it is treated as UTC; a season that has
      // already finished gives a negative span.
      var remainsTime = season.finishTime - DateTime.UtcNow;
      timerText.text = remainsTime.ToSeasonTimerString();

      prizeTableCellsContainer.DestroyChildren();
      foreach (var item in season.prizeTable)
      {
        var prizeTableCell = Instantiate(prizeTableCellPrefab, prizeTableCellsContainer.transform);
        // A range with equal ends shows one number: 1 to 1 shows "1", while 2 to 5 shows "2-5".
        prizeTableCell.ranksText.text = item.from == item.to ? item.from.ToString() : $"{item.from}-{item.to}";
        var reward = item.reward;
        if (reward != null)
        {
          // Only one currency is shown, checked in the order gold, silver, xp, so a reward of 100
          // gold and 50 xp shows only 100 gold. A null or all-zero reward leaves the prefab's text
          // and image unchanged.
          if (reward.gold != 0)
          {
            prizeTableCell.rewardText.text = reward.gold.ToString();
            prizeTableCell.rewardImage.sprite = Sprites.gold;
          }
          else if (reward.silver != 0)
          {
            prizeTableCell.rewardText.text = reward.silver.ToString();
            prizeTableCell.rewardImage.sprite = Sprites.silver;
          }
          else if (reward.xp != 0)
          {
            prizeTableCell.rewardText.text = reward.xp.ToString();
            prizeTableCell.rewardImage.sprite = Sprites.xp;
          }
        }

        // A null item list counts as empty; names that match no game item are skipped.
        var itemGameItems = (item.items ?? new string[0]).Select(itemName => gameItems.FirstOrDefault(gameItem => gameItem.info.name == itemName)).Where(gameItem => gameItem != null).ToArray();
        // Slots past the matched items are hidden, and matched items past the slot count are
        // dropped. For example, with 3 slots and 1 item, slot 0 shows the icon and plus sign, and
        // slots 1 and 2 are hidden.
        for (var gameItemIndex = 0; gameItemIndex < prizeTableCell.items.Length; ++gameItemIndex)
        {
          var prizeTableCellItem = prizeTableCell.items[gameItemIndex];
          if (gameItemIndex < itemGameItems.Length)
          {
            var gameItemInfo = itemGameItems[gameItemIndex];
            prizeTableCellItem.plus.SetActive(true);
            prizeTableCellItem.itemImage.sprite = gameItemInfo.info.shopIcon;
            prizeTableCellItem.itemImage.gameObject.SetActive(true);
          }
          else
          {
            prizeTableCellItem.plus.SetActive(false);
            prizeTableCellItem.itemImage.gameObject.SetActive(false);
          }
        }
      }

      if (!alert)
      {
        alert = GetComponent<Alert>();
      }
      return alert.Show();
    }
  }
}
