/*
 * Runs the end-of-match statistics screen: on enable it starts the FinalStatistics countdown,
 * mutes non-music sound, fills the regular or deathmatch leaderboard from PlayFab and animates the
 * match chest progress. The leaderboard and chest methods are async void and run alongside each
 * other without being awaited. Each one shows or hides its own panels when its data arrives. When
 * the countdown reaches zero the menu is loaded and non-music volume is restored shortly after.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ElteVan.Mimicry.Analytics.Events;
using ElteVan.Mimicry.Analytics.Handlers;
using ElteVan.Mimicry.Audio;
using ElteVan.Mimicry.Audio.Constants;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Game.Phases;
using ElteVan.Mimicry.Internals.CleverAds;
using ElteVan.Mimicry.Seasons.Chests;
using ElteVan.Mimicry.Seasons.Rewards;
using ElteVan.Mimicry.UI.Controls;
using ElteVan.Mimicry.UI.Menus.Components;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.User.PlayFab;
using ElteVan.Mimicry.User.PlayFab.Data;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Timer;
using I2.Loc;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

#nullable enable
namespace ElteVan.Mimicry.UI.Game.Screens
{
    public class StatisticsScreen : MonoBehaviour
    {
        #region Serialized Fields

        [SerializeField] private TMP_Text timerText = null!;

        [SerializeField] private GameObject loadingPanel = null!;

        [SerializeField] private TMP_Text localPlayerXp = null!;

        [SerializeField] private TMP_Text localPlayerSilver = null!;

        [SerializeField] private NewGameChest newChest = null!;

        [SerializeField] private LeaderboardCell[] cells = Array.Empty<LeaderboardCell>();
        [SerializeField] private LeaderboardDeathmatchCell[] cellsDeathmatch = Array.Empty<LeaderboardDeathmatchCell>();

        #endregion

        #region Subscriptions

        private readonly Subscriptions subscriptions = new Subscriptions();
        /// <summary>
        /// Parameter name passed to VolumeManager; it is set to -80 while this screen is open and
        /// back to 0 in ResetVolume.
        /// </summary>
        private const string NON_MUSIC_VOLUME = "NonMusicVolume";

        #endregion

        #region Managers

        private VolumeManager VolumeManager => GameManager.Instance.VolumeManager;
        private FlagsManager FlagsManager => GameManager.Instance.FlagsManager;
        private TimerManager TimerManager => TimerManager.Instance;
        private RewardsManager RewardsManager => RewardsManager.Instance;

        #endregion

        #region Lifecycle

        private void OnEnable()
        {
            TimerManager.StartTimer("FinalStatistics", Configuration.finalStatisticsTime);
            // The tick subscription is removed in OnDisable, so each enable adds exactly one.
            subscriptions.Add(TimerManager.OnTick("FinalStatistics", OnFinalStatisticsProgress));
            VolumeManager.SetVolume(NON_MUSIC_VOLUME, -80f);

            if (GameModeObjectsManager.IsDeathmatch)
            {
                FillLeaderboardDeathmatch();
            }
            else
            {
                FillLeaderboard();
            }

            CheckNewChest();
        }

        /// <summary>
        /// Cells are filled by position: the i-th leaderboard item goes into cells[i]. The local
        /// player's row, matched by PlayFab playerId against the Photon UserId, also sets the XP
        /// and silver totals shown at the top.
        /// </summary>
        private async void FillLeaderboard()
        {
            Clear();

            loadingPanel.SetActive(true);

            // Reports the finished match, then waits a second before requesting the leaderboard.
            PlayFabGameEventHandler.OnMatchFinish();

            await Task.Delay(1000);

            List<MatchLeaderboardItem> items = await PlayFabFunctions.GetMatchLeaderboard();

            for (int i = 0; i < items.Count; i++)
            {
                LeaderboardCell cell = cells[i];
                MatchLeaderboardItem item = items[i];

                cell.gameObject.SetActive(true);
                cell.PlayerName = item.nickName;
                cell.Flag = FlagsManager.GetOrDefault(item.flag);
                cell.Level = item.level.ToString();
                cell.XpCount = item.xp.ToString();

                if (item.playerId == PhotonNetwork.LocalPlayer.UserId)
                {
                    localPlayerXp.text = item.xp.ToString();
                    localPlayerSilver.text = item.silver.ToString();
                }
            }

            loadingPanel.SetActive(false);
        }

        private async void FillLeaderboardDeathmatch()
        {
            Clear();

            loadingPanel.SetActive(true);

            // The deathmatch path waits three seconds before reporting the match finish, so its
            // leaderboard request starts about four seconds after enable instead of one.
            await Task.Delay(3000);

            PlayFabGameEventHandler.OnMatchFinish();

            await Task.Delay(1000);

            List<MatchLeaderboardItem> items = await PlayFabFunctions.GetMatchLeaderboard();

            for (int i = 0; i < items.Count; i++)
            {
                LeaderboardDeathmatchCell cell = cellsDeathmatch[i];
                MatchLeaderboardItem item = items[i];

                cell.gameObject.SetActive(true);
                cell.PlayerName = item.nickName;
                cell.Killings = item.killCount.ToString();
                cell.Death = item.deathCount.ToString();
                cell.Flag = FlagsManager.GetOrDefault(item.flag);
                cell.XpCount = item.xp.ToString();

                if (item.playerId == PhotonNetwork.LocalPlayer.UserId)
                {
                    localPlayerXp.text = item.xp.ToString();
                    localPlayerSilver.text = item.silver.ToString();
                }
            }

            loadingPanel.SetActive(false);
        }

        /// <summary>
        /// Works out where the chest XP bar starts and ends. With a gold chest XP of 1000 the bar
        /// maximum is 1400. If the match raised XP from 200 to 500 and chest XP is now 900, the bar
        /// runs from 600 to 900. A chest XP above 1400 stops the bar at 1400.
        /// </summary>
        private async void CheckNewChest()
        {
            await Task.Delay(1000);

            LastMatchReward lastReward = await PlayFabFunctions.GetLastMatchReward();

            // No reward, or no chest in it, shows the full panel and skips the slider animation.
            if (lastReward?.chest == null)
            {
                newChest.fullPanel.SetActive(true);
                return;
            }

            ChestConfig[] chestsConfigs = await UserService.ChestsConfigs.GetValue();

            // A gold config without an XP value counts as 0, giving a bar maximum of 400.
            int goldChestFullXp = chestsConfigs.Single(x => x.type == ChestType.Gold).xp.GetValueOrDefault() + 400;

            int difference = lastReward.final.xp - lastReward.initial.xp;

            int startXp = difference > 0 ? lastReward.chest.xp - difference : lastReward.chest.xp;
            int finalXp = lastReward.chest.xp > goldChestFullXp ? goldChestFullXp : lastReward.chest.xp;

            Sprite? chestIcon = null;

            newChest.slider.maxValue = goldChestFullXp;
            newChest.slider.value = startXp;

            // Only a reward naming a chest id refreshes the chest state and looks up an icon;
            // otherwise the slider runs with no icon change.
            if (!string.IsNullOrEmpty(lastReward.chest.id))
            {
                await UserService.UpdateChests();

                ChestsState chestsState = await UserService.ChestsState.GetValue();

                Chest? finalChest = chestsState.game.Single(x => x != null && x.id == lastReward.chest.id);

                // The chest type's enum name, from the G format, is the key for the reward info.
                chestIcon = RewardsManager.GetRewardInfo(RewardType.Chest, finalChest.type.ToString("G")).icon;
            }

            StartCoroutine(StartChestSlider(startXp, finalXp, chestIcon));
        }

        /// <summary>
        /// Moves the slider from startXp to finalXp over one second of frame time, then snaps to
        /// finalXp in case the last step fell short. After another second it swaps in the chest
        /// icon when one was found.
        /// </summary>
        private IEnumerator StartChestSlider(int startXp, int finalXp, Sprite? chestIcon)
        {
            float counter = 0f;
            const float duration = 1f;

            while (counter < duration)
            {
                counter += Time.deltaTime;
                newChest.slider.value = Mathf.Lerp(startXp, finalXp, counter / duration);
                yield return null;
            }

            newChest.slider.value = finalXp;

            yield return new WaitForSeconds(1f);

            if (chestIcon != null)
            {
                newChest.chestIcon.sprite = chestIcon;
            }
        }

        /// <summary>
        /// Hides every cell of both leaderboards and blanks the totals, so rows from an earlier
        /// display don't linger.
        /// </summary>
        private void Clear()
        {
            cells.ForEach(x => x.gameObject.SetActive(false));
            cellsDeathmatch.ForEach(x => x.gameObject.SetActive(false));
            localPlayerXp.text = "";
            localPlayerSilver.text = "";
        }

        private void OnDisable()
        {
            subscriptions.UnsubscribeAll();
        }

        /// <summary>
        /// At zero the menu is loaded and the volume reset is started; the reset applies 100 ms
        /// later.
        /// </summary>
        private void OnFinalStatisticsProgress(int timer)
        {
            timerText.text = timer.ToString();

            if (timer == 0)
            {
                GameManager.Instance.LoadMenu();

                ResetVolume();
            }
        }

        private async void ResetVolume()
        {
            await Task.Delay(100);

            VolumeManager.SetVolume(NON_MUSIC_VOLUME, 0f);
        }

        #endregion
    }

    /// <summary>
    /// Inspector-assigned references for the chest progress panel: the XP slider, the icon swapped
    /// at the end of the animation, and the panel shown when there is no chest reward.
    /// </summary>
    [Serializable]
    public class NewGameChest
    {
        public Slider slider;
        public Image chestIcon;
        public GameObject fullPanel;
    }
}
