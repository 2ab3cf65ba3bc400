/*
 * Popup for reporting another player. Show stores the character and opens the alert; OnEnable then
 * fills the id and nickname, resets the reason to Inactivity and clears the comment. Reason
 * toggles change the selected reason only when switched on. The report button sends the character,
 * reason and comment to ReportManager, shows a short notification and closes the alert. Failures
 * are logged and shown in a separate alert, and the report popup stays open. The info button shows
 * a message built from a count that ReportManager returns.
 */
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Game.Reports;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.UI.Menus.Components;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Localization;
using ElteVan.Mimicry.Utility;
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.Popups
{
  [RequireComponent(typeof(Alert))]
  public class ReportAlert : BaseMenu
  {
    [SerializeField] private ReportReasonOption[] reasonOptions;
    [SerializeField] private TMPro.TMP_InputField commentInput;
    [SerializeField] private TMPro.TMP_Text userIdText;
    [SerializeField] private TMPro.TMP_Text userNameText;
    [SerializeField] private Button reportButton;
    [SerializeField] private Button infoButton;

    private ReportManager ReportManager => GameManager.Instance.ReportManager;

    private Alert alert;
    private SpawnedCharacter selectedCharacter;
    private ReportReason selectedReason;

    /// <summary>
    /// The character must be stored before the object is enabled, because OnEnable reads
    /// selectedCharacter.
    /// </summary>
    public Task Show(SpawnedCharacter character)
    {
      selectedCharacter = character;

      if (alert == null)
      {
        alert = GetComponent<Alert>();
      }

      return alert.Show();
    }

    private void OnEnable()
    {
      userIdText.text = $"uID: {selectedCharacter.Id}";
      userNameText.text = string.Format(Strings.nickNameFormat, selectedCharacter.NickName);

      selectedReason = ReportReason.Inactivity;
      foreach (var reasonOption in reasonOptions)
      {
        // Each toggle's state is set before its handler is attached, so this initial setup does
        // not call SelectReason.
        reasonOption.toggle.isOn = reasonOption.reason == selectedReason;
        subscriptions.Add(reasonOption.toggle.onValueChanged.Subscribe((isOn) =>
        {
          if (isOn)
          {
            SelectReason(reasonOption.reason);
          }
        }));
      }

      commentInput.text = string.Empty;

      subscriptions.Add(reportButton.onClick.Subscribe(ReportSelectedPlayer))
                   .Add(infoButton.onClick.Subscribe(ShowReportInfo));
    }

    private void SelectReason(ReportReason reason)
    {
      logger.Trace("SelectReason", reason);
      selectedReason = reason;
    }

    private async Task ReportSelectedPlayer()
    {
      logger.Trace("ReportSelectedPlayer", selectedCharacter?.NickName, selectedReason, commentInput.text);

      try
      {
        await ReportManager.Report(selectedCharacter, selectedReason, commentInput.text);
        await Notification.Show(Strings.userReported, 2f);
        // The alert is hidden only after both the report and the notification complete; an
        // exception from either skips this line.
        alert.Hide();
      }
      catch (LocalizedException e)
      {
        logger.Error(e);
        await Alert.Show(e.LocalizedMessage);
      }
      catch (Exception e)
      {
        logger.Error(e);
        await Alert.Show(Strings.unknownError);
      }
    }

    private async Task ShowReportInfo()
    {
      var count = await ReportManager.GetAutoKickReporterCount();
      var message = string.Format(Strings.reportInfo, count);
      await Alert.Show(message);
    }
  }
}
