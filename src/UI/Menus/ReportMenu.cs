/*
 * Builds a form for reporting another player in the current match. Each time it is enabled, it
 * rebuilds one list item per character returned by GetActiveCharactersOthers, resets the reason
 * toggles to Inactivity and clears the comment and user id text. Picking an item stores its
 * character and swaps button sprites to mark the choice, and turning a reason toggle on stores
 * that reason. The report button sends the character, reason and comment to ReportManager and
 * closes the alert on success. The info button fetches the auto-kick reporter count and shows it
 * in an alert.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Game.Reports;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.UI.Menus.Components;
using ElteVan.Mimicry.UI.Menus.Popups;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus
{
    public class ReportMenu : BaseMenu
    {
        [SerializeField] private GameObject playerListContainer;
        [SerializeField] private ReportPlayerItem playerItemPrefab;
        [SerializeField] private ReportReasonOption[] reasonOptions;
        [SerializeField] private TMP_InputField commentInput;
        [SerializeField] private TMP_Text userIdText;
        [SerializeField] private Button reportButton;
        [SerializeField] private Button infoButton;

        /// <summary>
        /// Tracks the spawned items so that selection can restyle all of them; the list is emptied
        /// together with the container's children on enable.
        /// </summary>
        private readonly List<ReportPlayerItem> characterItems = new List<ReportPlayerItem>();

        private Alert alert;

        private SpawnedCharacter selectedCharacter;
        private ReportReason selectedReason;

        private static SpawnManager SpawnManager => SceneSingleton<SpawnManager>.Instance;
        private static ReportManager ReportManager => GameManager.Instance.ReportManager;

        protected override void Awake()
        {
            base.Awake();
            alert = GetComponent<Alert>();
        }

        private void OnEnable()
        {
            // Old items are destroyed and forgotten before the list is rebuilt, so entries from a
            // previous opening do not remain.
            playerListContainer.DestroyChildren();
            characterItems.Clear();

            // No character is selected until the user picks one, and reporting without a selection
            // only shows userNotSelected.
            selectedCharacter = null;

            foreach (var character in SpawnManager.GetActiveCharactersOthers())
            {
                var characterItem =
                    Instantiate(playerItemPrefab, playerListContainer.transform);

                characterItem.character = character;

                characterItem.playerNameText.text = character.NickName;

                // The lambda captures this iteration's item, so each button selects its own
                // character.
                subscriptions.Add(characterItem.selectButton.onClick.Subscribe(() => SelectCharacter(characterItem)));

                characterItems.Add(characterItem);
            }

            selectedReason = ReportReason.Inactivity;

            foreach (var reasonOption in reasonOptions)
            {
                // Only the option whose reason matches the default Inactivity starts switched on.
                reasonOption.toggle.isOn = reasonOption.reason == selectedReason;

                subscriptions.Add(
                    reasonOption.toggle.onValueChanged.Subscribe(isOn =>
                    {
                        // Only a toggle being turned on updates the reason; the off event from the
                        // previously chosen toggle is ignored.
                        if (isOn)
                        {
                            SelectReason(reasonOption.reason);
                        }
                    })
                );
            }

            commentInput.text = string.Empty;
            userIdText.text = string.Empty;

            subscriptions.Add(reportButton.onClick.Subscribe(ReportSelectedCharacter))
                .Add(infoButton.onClick.Subscribe(ShowReportInfo));
        }

        private void SelectCharacter(ReportPlayerItem characterItem)
        {
            var character = characterItem.character;

            logger.Trace("SelectCharacter", character.NickName);

            selectedCharacter = characterItem.character;

            foreach (var item in characterItems)
            {
                var button = item.selectButton;
                // The chosen item shows its selected sprite and every other item shows its
                // disabled sprite.
                button.image.sprite =
                    item == characterItem ? button.spriteState.selectedSprite : button.spriteState.disabledSprite;
            }

            // Shows the picked character's Id after the "UserId: " prefix.
            userIdText.text = "UserId: " + character.Id;
        }

        private void SelectReason(ReportReason reason)
        {
            logger.Trace("SelectReason", reason);

            selectedReason = reason;
        }

        private async Task ReportSelectedCharacter()
        {
            logger.Trace("ReportSelectedCharacter", selectedCharacter?.NickName, selectedReason, commentInput.text);

            // The reason always has a value here, because it is reset to Inactivity on enable.
            if (selectedCharacter != null)
            {
                try
                {
                    await ReportManager.Report(selectedCharacter, selectedReason, commentInput.text);

                    // The success notification is awaited before the form closes. Any failure
                    // leaves the form open and shows an alert.
                    await Notification.Show(Strings.userReported, 2);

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
            else
            {
                await Alert.Show(Strings.userNotSelected);
            }
        }

        private async Task ShowReportInfo()
        {
            // The fetched count is passed as the only format argument to the reportInfo string.
            var autoKickReporterCount = await ReportManager.GetAutoKickReporterCount();

            var text = string.Format(Strings.reportInfo, autoKickReporterCount);

            await Alert.Show(text);
        }
    }
}
