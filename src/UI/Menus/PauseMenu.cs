/*
 * In-match pause screen with settings, resume and leave buttons, and a player list with
 * add-friend, mute and report controls. On enable it drops queued character-kicked side popups,
 * turns off gameplay input and shows the cursor. OnDisable turns input back on and hides the
 * cursor. The list is built after fetching the auto-kick threshold and the friend list, and it is
 * rebuilt whenever the friend list changes. Per-row button handlers are kept in their own
 * subscription set, which is cleared on every rebuild.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ElteVan.Mimicry.Analytics.Events;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Game.Reports;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.UI.Input;
using ElteVan.Mimicry.UI.Menus.Components;
using ElteVan.Mimicry.UI.Menus.Popups;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.User.Alert;
using ElteVan.Mimicry.User.Friends;
using ElteVan.Mimicry.User.Invitations;
using ElteVan.Mimicry.User.Settings;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Localization;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;
using FriendInfo = PlayFab.ClientModels.FriendInfo;

namespace ElteVan.Mimicry.UI.Menus
{
    public class PauseMenu : BaseMenu
    {
        [SerializeField] private Button settingsButton;
        [SerializeField] private Button leaveButton;
        [SerializeField] private Confirmation leaveConfirmation;
        [SerializeField] private Button resumeButton;
        [SerializeField] private ReportAlert reportAlert;

        [SerializeField] private PauseMenuPlayerCell[] playerCells;
        [SerializeField] private GameObject loadingIndicator;
        
        /// <summary>
        /// Kept apart from the base subscriptions so that UpdatePlayerList can drop the row
        /// handlers without removing the menu's button and friend-list subscriptions.
        /// </summary>
        private readonly Subscriptions playerSubscriptions = new Subscriptions();
        /// <summary>
        /// Number of reporters that triggers an auto-kick, shown as the right side of each report
        /// count. It is fetched on each enable and reads 0 until then.
        /// </summary>
        private int autoKickReporterCount;
        private FriendInfo[] friendInfos;

        private GameManager GameManager => GameManager.Instance;
        private Sprites Sprites => GameManager.Sprites;
        private VoiceManager VoiceManager => GameManager.VoiceManager;
        private ReportManager ReportManager => GameManager.ReportManager;
        private FriendsManager FriendsManager => FriendsManager.Instance;
        
        private void OnEnable ()
        {
            SidePopupQueue.RemoveAll(popup => popup.type == SidePopupType.CharacterKicked);
            InitPlayerList();
            subscriptions
                .Add(settingsButton.onClick.Subscribe(() => router.Push("/settings")))
                .Add(leaveButton.onClick.Subscribe(LeaveRoom))
                .Add(resumeButton.onClick.Subscribe(router.Clear))
                .Add(EscHandler.Instance.Subscribe(router.Clear))
                .Add(FriendsManager.FriendInfos.Subscribe(value =>
                {
                    friendInfos = value;
                    UpdatePlayerList();
                }, false));

            SpawnManager.Instance.SetGameplayInput(false);
            CursorController.EnableCursor();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Unity's bool check is false when the SpawnManager has already been destroyed, for
            // example during match teardown, so input is restored only when it still exists.
            if (SpawnManager.Instance)
            {
                SpawnManager.Instance.SetGameplayInput(true);
            }
            
            CursorController.DisableCursor();
        }

        private async void InitPlayerList()
        {
            // All rows stay hidden behind the loading indicator until both awaited values have
            // arrived.
            loadingIndicator.SetActive(true);
            foreach (var playerCell in playerCells) playerCell.gameObject.SetActive(false);

            var autoKickReporterCount = await ReportManager.GetAutoKickReporterCount();
            this.autoKickReporterCount = autoKickReporterCount;

            friendInfos = await SceneSingleton<FriendsManager>.Instance.FriendInfos.GetValue();
						
            UpdatePlayerList();
            loadingIndicator.SetActive(false);
        }

        private void UpdatePlayerList()
        {
            // Removes the previous rebuild's row handlers so that a button never gets a second
            // handler for the same click.
            playerSubscriptions.UnsubscribeAll();

            var localCharacter = SpawnManager.Instance.GetLocalCharacter();
            // Cell 0 is reserved for the local player. Add-friend, mute and report are hidden or
            // disabled there, but its report count is still shown.
            var localCell = playerCells[0];
            localCell.playerNameText.text = localCharacter.NickName;
            localCell.userIdText.text = localCharacter.Id;
            localCell.addFriendButton.gameObject.SetActive(false);
            localCell.muteImage.gameObject.SetActive(false);
            localCell.muteButton.interactable = false;
            localCell.reportButton.gameObject.SetActive(false);
            UpdateReports(localCell, localCharacter);
            localCell.gameObject.SetActive(true);

            var activeCharactersOthers = SpawnManager.Instance.GetActiveCharactersOthers();
            // Other characters fill cells from index 1. With 5 cells and 2 other characters, cells
            // 1 and 2 are filled and cells 3 and 4 are hidden. Characters beyond the cell count
            // are not listed.
            for (var index = 1; index < playerCells.Length; index++)
            {
                var playerCell = playerCells[index];
                if (index - 1 < activeCharactersOthers.Length)
                {
                    var character = activeCharactersOthers[index - 1];
                    playerCell.playerNameText.text = character.NickName;
                    playerCell.userIdText.text = character.Id;
                    UpdateFriend(playerCell, character);
                    UpdateMuted(playerCell, character);
                    playerCell.reportButton.gameObject.SetActive(true);
                    UpdateReports(playerCell, character);
                    // playerCell and character are declared inside the loop, so each lambda
                    // captures its own row and character instead of the last one.
                    playerSubscriptions
                        .Add(playerCell.addFriendButton.onClick.Subscribe(() => OnAddFriendClicked(playerCell, character)))
                        .Add(playerCell.muteButton.onClick.Subscribe(() => OnMuteClicked(playerCell, character)))
                        .Add(playerCell.reportButton.onClick.Subscribe(() => OnReportClicked(playerCell, character)))
                        ;
                    playerCell.gameObject.SetActive(true);
                }
                else
                {
                    playerCell.gameObject.SetActive(false);
                }
            }
        }

        private async Task OnAddFriendClicked(PauseMenuPlayerCell playerCell, ElteVan.Mimicry.Game.Spawn.SpawnedCharacter character)
        {
            try
            {
                // The button is hidden before the request so it cannot be sent twice. Either catch
                // logs the error, shows a localized or generic alert, and shows the button again.
                // For a character that is not a player, nothing is requested and the button stays
                // hidden.
                playerCell.addFriendButton.gameObject.SetActive(false);
                if (character.IsPlayer)
                    await FriendsManager.RequestFriendship(character.Player);
            }
            catch (LocalizedException e)
            {
                logger.Error(e);
                await Alert.Show(e.LocalizedMessage);
                playerCell.addFriendButton.gameObject.SetActive(true);
            }
            catch (Exception e)
            {
                logger.Error(e);
                await Alert.Show(Strings.unknownError);
                playerCell.addFriendButton.gameObject.SetActive(true);
            }
        }

        private void UpdateFriend(PauseMenuPlayerCell playerCell, ElteVan.Mimicry.Game.Spawn.SpawnedCharacter character)
        {
            // A character counts as a friend when its Id matches a FriendPlayFabId in the latest
            // friend list.
            var isAlreadyFriend = friendInfos.Any(info => info.FriendPlayFabId == character.Id);
            playerCell.addFriendButton.gameObject.SetActive(!isAlreadyFriend);
        }

        private void OnMuteClicked(PauseMenuPlayerCell playerCell, ElteVan.Mimicry.Game.Spawn.SpawnedCharacter character)
        {
            // The icon is refreshed right after toggling so that it matches the new mute state.
            VoiceManager.ToggleMuted(character);
            UpdateMuted(playerCell, character);
        }

        private void UpdateMuted(PauseMenuPlayerCell playerCell, ElteVan.Mimicry.Game.Spawn.SpawnedCharacter character)
        {
            playerCell.muteImage.sprite = VoiceManager.IsMuted(character) ? Sprites.muted : Sprites.unmuted;
        }

        private async Task OnReportClicked(PauseMenuPlayerCell playerCell, ElteVan.Mimicry.Game.Spawn.SpawnedCharacter character)
        {
            await reportAlert.Show(character);
            // The count is refreshed only after the report alert's task completes.
            UpdateReports(playerCell, character);
        }

        private void UpdateReports(PauseMenuPlayerCell playerCell, ElteVan.Mimicry.Game.Spawn.SpawnedCharacter character)
        {
            var localReportsNumber = ReportManager.GetReporterCount(character.Id);
            // With 2 reporters and a threshold of 5, the text reads "2/5".
            playerCell.reportText.text = $"{localReportsNumber}/{autoKickReporterCount}";
        }

        private async void LeaveRoom()
        {
            logger.Trace("LeaveRoom");
            // Nothing happens unless the player confirms. After leaving, an analytics event is
            // sent with the round label, for example "round_3".
            if (await leaveConfirmation.Confirm())
            {
                GameManager.LeaveMatch();
                EventBus.Dispatch(new UserEvent("leave_match", $"round_{GameManager.CurrentRound}"));
            }
        }
    }
}
