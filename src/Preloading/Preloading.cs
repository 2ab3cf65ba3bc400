/*
 * Drives the loading screen that brings the player into the main menu scene. Start subscribes to
 * asset-pack progress events, the no-internet alert's retry button and the repeat button, then
 * begins loading the menu scene without awaiting it. Progress events update a download panel.
 * Failures become either a retry message or a no-internet alert, and an unknown status first
 * checks the network, then remote config, then the pad flag. A retry resets the UI, counts the
 * attempt, optionally deletes downloaded asset packs, waits five seconds and loads the menu again,
 * while Update keeps rotating the localized download messages.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using AddressablesPlayAssetDelivery;
using ElteVan.Mimicry.Analytics;
using ElteVan.Mimicry.Game.Levels;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Async;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.UI;
using Logger = ElteVan.Mimicry.Utility.Logger;

namespace ElteVan.Mimicry.Preloading
{
    public class Preloading : MonoBehaviour
    {
        private static readonly Logger logger = Logger.Create<Preloading>(LogLevel.Trace);

        [SerializeField] private TMP_Text deviceInfoText;
        [SerializeField] private NoInternetAlert noInternetAlert;
        [SerializeField] private GameObject progressPanel;
        [SerializeField] private TMP_Text downloadText;
        [SerializeField] private TMP_Text progressText;
        [SerializeField] private Slider progressSlider;
        [SerializeField] private TMP_Text errorText;
        [SerializeField] private Button repeatButton;
        [SerializeField] private Animator animator;
        [SerializeField] private LocalizedString errorMessage;
        [SerializeField] private LocalizedString[] downloadMessages;
        /// <summary>
        /// Seconds each download message stays on screen before Update moves to the next one.
        /// </summary>
        [SerializeField] private float changeMessagePeriod;

        private readonly Subscriptions subscriptions = new Subscriptions();

        /// <summary>
        /// Time after which Update shows the next message; starting at zero makes the first message
        /// appear on the first frame with a positive time.
        /// </summary>
        private float lastChangeTime;
        private int messageIndex;

        private const float RetryDelay = 5f;
        /// <summary>
        /// Counts retries so ShowRuntimeInfo can add a retry line once it is above zero.
        /// </summary>
        private int retryCount;

        private void Awake()
        {
            HideProgress(false);
            ShowRuntimeInfo();
        }

        private void Start()
        {
            // Keeps the device screen awake for the whole download, which can take a long time.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            // ProgressChanged is a static member of the provider, so this subscription must be
            // released in OnDestroy.
            subscriptions
                .Add(PlayAssetDeliveryAssetBundleProvider.ProgressChanged.Subscribe(OnProgressChanged))
                .Add(noInternetAlert.onRetryButtonClicked.Subscribe(() => RetryLoadMainMenu(false)))
                .Add(repeatButton.onClick.Subscribe(() => RetryLoadMainMenu(true)));

            LoadMainMenu().DontWait();
        }

        private void Update()
        {
            // Cycles through the messages, for example with a period of 3 and four messages the
            // index runs 0, 1, 2, 3, 0, changing every 3 seconds; at least one message is needed.
            if (lastChangeTime < Time.time)
            {
                lastChangeTime = Time.time + changeMessagePeriod;
                downloadText.text = downloadMessages[messageIndex];
                messageIndex++;
                if (messageIndex >= downloadMessages.Length)
                    messageIndex = 0;
            }
        }

        private async Task LoadMainMenu()
        {
            logger.Log("LoadMainMenu");

            // Any exception from the scene load goes through the same path as an unknown
            // asset-pack status, and the base exception's type name serves as the error code.
            try
            {
                await SceneManagerAsync.LoadScene(SceneType.Menu.GetPrimarySceneName());
            }
            catch (Exception e)
            {
                logger.Error(e);
                var exception = e.GetBaseException();
                HandleUnknownStatus(AndroidAssetPackStatus.Unknown, exception.GetType().Name);
            }
        }

        private async Task LoadPreloadingMenu()
        {
            logger.Log("LoadPreloadingMenu");

            await SceneManagerAsync.LoadScene("PreloadingUI");
        }

        /// <summary>
        /// Hides the panel and error UI first, and raises the retry count before ShowRuntimeInfo so
        /// the new count is shown at once; asset packs are removed only when the repeat button
        /// triggered the retry.
        /// </summary>
        private async void RetryLoadMainMenu(bool removeAssetPacks)
        {
            HideProgress(false);
            retryCount++;
            ShowRuntimeInfo();

            if (removeAssetPacks)
                RemoveAssetPacks();

            await Task.Delay(TimeSpan.FromSeconds(RetryDelay));

            await LoadMainMenu();
        }

        private void RemoveAssetPacks()
        {
            logger.Log("RemoveAssetPacks");

            // Logs each bundle-to-pack mapping before removal.
            foreach (var bundlesKvp in PlayAssetDeliveryRuntimeData.Instance.BundleNameToAssetPack)
                logger.Log("RemoveAssetPacks", bundlesKvp.Key, bundlesKvp.Value.AssetPackName);

            // Copies the pack names into an array before the loop; the map itself is cleared after
            // the loop.
            var packNames = PlayAssetDeliveryRuntimeData.Instance.AssetPackNameToDownloadPath.Keys.ToArray();
            foreach (var packName in packNames)
            {
                var assetPackPath = AndroidAssetPacks.GetAssetPackPath(packName);
                logger.Log("RemoveAssetPacks", packName, assetPackPath);

                // An empty path means the pack is not on the device, so only packs that are
                // present are removed; a failure on one pack is logged and the loop goes on.
                if (!string.IsNullOrEmpty(assetPackPath))
                {
                    try
                    {
                        AndroidAssetPacks.RemoveAssetPack(packName);
                    }
                    catch (Exception e)
                    {
                        logger.Error(e);
                    }
                }
            }

            PlayAssetDeliveryRuntimeData.Instance.AssetPackNameToDownloadPath.Clear();
        }

        private void OnProgressChanged(AndroidAssetPackInfo info)
        {
            var status = info.status;
            var error = info.error;

            logger.Log(
                "OnProgressChanged",
                info.name,
                status,
                $"{info.bytesDownloaded}/{info.size}",
                info.transferProgress,
                error
            );

            // Pending, downloading and transferring update the panel. Completed only plays the
            // close animation. Failed shows the error enum's name, and canceled or not-installed
            // shows the status name. Waiting-for-Wi-Fi is ignored, and any status not listed
            // throws.
            switch (status)
            {
                case AndroidAssetPackStatus.Pending:
                case AndroidAssetPackStatus.Downloading:
                case AndroidAssetPackStatus.Transferring:
                    ShowProgress(info.bytesDownloaded, info.size);
                    break;

                case AndroidAssetPackStatus.Completed:
                    AppMetricaManager.SendPreloadingStatus(status, null);
                    HideProgress(true);
                    break;

                case AndroidAssetPackStatus.Unknown:
                    HandleUnknownStatus(status, error.ToString());
                    break;

                case AndroidAssetPackStatus.Failed:
                    AppMetricaManager.SendPreloadingStatus(status, error.ToString());
                    ShowRetryMessage(error.ToString());
                    break;

                case AndroidAssetPackStatus.Canceled:
                case AndroidAssetPackStatus.NotInstalled:
                    AppMetricaManager.SendPreloadingStatus(status, null);
                    ShowRetryMessage(status.ToString());
                    break;

                case AndroidAssetPackStatus.WaitingForWifi:
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void ShowProgress(ulong bytes, ulong totalBytes)
        {
            progressPanel.SetActive(true);

            // The slider uses raw byte counts, so its fill matches the exact fraction even when
            // the MB text rounds down.
            progressSlider.maxValue = totalBytes;
            progressSlider.value = bytes;

            // Integer division truncates, for example 157286400 bytes gives 150 MB and 1500000
            // bytes gives 1 MB.
            var currentBytes = bytes / 1024 / 1024;
            var totalBytesInt = totalBytes / 1024 / 1024;
            progressText.text = $"{currentBytes} MB / {totalBytesInt} MB";

            // Fires the open trigger on every progress event, not only the first.
            animator.SetTrigger("Open");
        }

        private void HideProgress(bool onlyAnimator)
        {
            // True only fires the close animation and leaves every object active; false hides the
            // panel, error text and repeat button without touching the animator.
            if (onlyAnimator)
            {
                animator.SetTrigger("Close");
                return;
            }

            progressPanel.SetActive(false);

            errorText.gameObject.SetActive(false);
            repeatButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// The checks run in order: network, then remote config, then the pad flag. Each outcome is
        /// reported with a prefix on the error code, for example "NetworkUnavailable+" plus the
        /// code. When the pad flag is off, this loads the PreloadingUI scene instead of offering a
        /// retry.
        /// </summary>
        private async void HandleUnknownStatus(AndroidAssetPackStatus status, string error)
        {
            if (!NetworkChecker.IsConnected())
            {
                AppMetricaManager.SendPreloadingStatus(status, "NetworkUnavailable+" + error);
                ShowNoInternetAlert();
                return;
            }

            var init = await PreloadingConfigManager.Init();
            if (!init)
            {
                AppMetricaManager.SendPreloadingStatus(status, "RemoteConfigUnavailable+" + error);
                ShowNoInternetAlert();
                return;
            }

            if (!PreloadingConfigManager.IsPadEnabled)
            {
                AppMetricaManager.SendPreloadingStatus(status, "PadDisabled+" + error);
                await LoadPreloadingMenu();
                return;
            }

            AppMetricaManager.SendPreloadingStatus(status, "PadEnabled+" + error);
            ShowRetryMessage(error);
        }

        private void ShowNoInternetAlert()
        {
            noInternetAlert.Show(errorMessage);
        }

        private void ShowRetryMessage(string errorCode)
        {
            HideProgress(false);

            // Joins the localized message with the code in brackets, for example a canceled
            // download ends in "[Canceled]".
            errorText.text = $"{errorMessage} [{errorCode}]";
            errorText.gameObject.SetActive(true);
            repeatButton.gameObject.SetActive(true);

            animator.SetTrigger("Error");
        }

        private void ShowRuntimeInfo()
        {
            // The retry line is added only after the first retry.
            deviceInfoText.text = $"Device: {SystemInfo.deviceModel}\n" +
                                  $"System: {SystemInfo.operatingSystem}" +
                                  (retryCount > 0 ? $"\nRetry: {retryCount}" : string.Empty);
        }

        private void OnDestroy()
        {
            subscriptions.UnsubscribeAll();
        }
    }
}
