/*
 * Shows the end-of-season dialog and returns the player's answer from the sibling Confirmation.
 * The winner panel appears when the player has a leaderboard entry whose rank is within the
 * season's prize count. Otherwise the other panel is shown.
 */
using System.Threading.Tasks;
using UnityEngine;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.User.PlayFab.Data;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Localization;

namespace ElteVan.Mimicry.UI.Menus.Popups
{
  [RequireComponent(typeof(Confirmation))]
  public class SeasonEndConfirmation : SceneSingleton<SeasonEndConfirmation>
  {
    [SerializeField] private GameObject winnerPanel;
    [SerializeField] private TMPro.TMP_Text winnerText;
    [SerializeField] private GameObject looserPanel;
    [SerializeField] private TMPro.TMP_Text looserText;

    private LocalizedStrings Strings => GameManager.Instance.LocalizedStrings;

    private Confirmation confirmation;

    public Task<bool> Show(SeasonCursor seasonCursor, LeaderboardItem playerLeaderboardItem)
    {
      if (playerLeaderboardItem != null && playerLeaderboardItem.rank <= seasonCursor.season.GetPrizeCount())
      {
        // The season index is zero-based, so index 2 is shown as season 3. With a prize count of
        // 10, rank 10 gets this panel and rank 11 does not.
        winnerText.text = string.Format(Strings.seasonWinnerFormat, playerLeaderboardItem.rank, seasonCursor.index + 1);
        winnerPanel.gameObject.SetActive(true);
        looserPanel.gameObject.SetActive(false);
      }
      else
      {
        winnerPanel.gameObject.SetActive(false);
        looserPanel.gameObject.SetActive(true);
      }

      if (!confirmation)
      {
        confirmation = GetComponent<Confirmation>();
      }

      return confirmation.Confirm();
    }
  }
}
