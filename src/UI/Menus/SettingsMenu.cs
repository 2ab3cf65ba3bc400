/*
 * Binds the settings screen's sliders, toggles, dropdowns and buttons to the values held by
 * SettingsManager, and runs the account actions: restoring purchases, linking accounts, logging
 * out and deleting the account. OnEnable first copies every stored value into its control, then
 * subscribes handlers that write changes back. The subscriptions go into the inherited
 * subscriptions collection. OnEnable and OnDisable also dispatch SettingsMenuEnabled events and
 * reload the map loader. Several settings have separate mobile and Steam controls that read and
 * write the same SettingsManager property, so either control reflects the shared value the next
 * time the menu opens. Account actions are guarded by confirmation dialogs and report results
 * through notifications, alerts and analytics UserEvents.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using ElteVan.Mimicry.Analytics.Events;
using ElteVan.Mimicry.UI.Events;
using ElteVan.Mimicry.UI.Mapping;
using ElteVan.Mimicry.UI.Menus.Popups;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.User.Settings;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Localization;
using Photon.Voice.PUN;
using Photon.Voice.Unity;
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace ElteVan.Mimicry.UI.Menus
{
    /// <summary>
    /// Tab menu for all user settings. Its account tab is shown only when the route arguments built
    /// by CreateArguments set the account flag.
    /// </summary>
    public class SettingsMenu : TabMenu
    {
        [SerializeField] private Button backButton;
        [SerializeField] private Slider soundsSlider;
        [SerializeField] private Slider musicSlider;
        [SerializeField] private Toggle vibrationToggle;
        [SerializeField] private Dropdown microphoneDropdown;
        [SerializeField] private Button microphoneInfoButton;
        [SerializeField] private Slider microphoneSensitivity;
        [SerializeField] private Slider voiceVolumeSlider;
        [SerializeField] private Dropdown qualityDropdown;
        [SerializeField] private Dropdown fpsDropdown;
        [SerializeField] private Toggle disableEffectsToggle;
        [SerializeField] private Slider uiTransparencySlider;
        // pc, steam
        [SerializeField] private Dropdown resolutionDropdown;
        [SerializeField] private Toggle fullScreenToggle;
        [SerializeField] private Dropdown qualityDropdownSteam;
        [SerializeField] private Slider sensitivitySlider;
        [SerializeField] private Slider sensitivitySliderSteam;
        [SerializeField] private Toggle autoAimToggle;
        [SerializeField] private Toggle autoAimToggleSteam;
        [SerializeField] private Toggle shootingButtonDeathmatchToggle;
        [SerializeField] private Button controlsButtonSteam;
        [SerializeField] private Button mapperButton;
        [SerializeField] private Button mapperBackButton;
        [SerializeField] private UIMapperHandler mapperHandler;
        [SerializeField] private GameMapLoader mapLoader;
        [SerializeField] private Tab accountTab;
        [SerializeField] private Slider ageSlider;
        [SerializeField] private TMP_Text ageTitle;
        [SerializeField] private Button restorePurchasesButton;
        [SerializeField] private TMP_Text userIdText;
        [SerializeField] private Button copyUserIdButton;
        [SerializeField] private Button addMimicryAccountButton;
        [SerializeField] private AddMimicryConfirmation addMimicryConfirmation;
        [SerializeField] private Button linkGoogleButton;
        [SerializeField] private Button linkAppleButton;
        [SerializeField] private Toggle blockFriendshipRequestsToggle;
        [SerializeField] private Button logoutButton;
        [SerializeField] private Button deleteAccountButton;

        /// <summary>
        /// Deduplicated list from GetResolutions. Resolution dropdown indices are positions in this
        /// array, so it must be rebuilt before the dropdown is read.
        /// </summary>
        private Resolution[] resolutions;
        private int currentResolutionIndex;
        
        /// <summary>
        /// Route-argument key written by CreateArguments and read by IsAccountActive.
        /// </summary>
        const string IsAccountActiveKey = "isAccountActive";

        /// <summary>
        /// Shadows the type name, so every SettingsManager use in this class goes through the
        /// singleton instance.
        /// </summary>
        private SettingsManager SettingsManager => SettingsManager.Instance;

        protected override void OnEnable()
        {
            base.OnEnable();
            
            // Stored audio levels are decibel-style values; ConvertToFraction maps them to slider
            // positions, and ConvertToDecibel reverses that when the slider moves.
            soundsSlider.value = ConvertToFraction(SettingsManager.SoundsLevel);
            musicSlider.value = ConvertToFraction(SettingsManager.MusicLevel);
            voiceVolumeSlider.value = ConvertToFraction(SettingsManager.VoiceLevel);
            
            vibrationToggle.isOn = SettingsManager.Vibration;
            // Relies on the dropdown options being in the same order as the Recorder.MicType enum
            // values.
            microphoneDropdown.value = (int)SettingsManager.Microphone;
            // Sensitivity is stored mirrored within the slider's range, so the same Invert call is
            // used both when loading and when saving.
            microphoneSensitivity.value =
                Invert(SettingsManager.MicrophoneSensitivity, microphoneSensitivity.minValue,
                    microphoneSensitivity.maxValue);
            UpdateMicrophoneFields();
            
            // Dropdown options must follow the order of QualityHelper.AllValues (and FpsValues
            // below), because stored values are mapped to positions by index.
            qualityDropdown.value = Array.IndexOf(QualityHelper.AllValues, SettingsManager.Quality);
            fpsDropdown.value = Array.IndexOf(QualityHelper.FpsValues, SettingsManager.Fps);
            disableEffectsToggle.isOn = SettingsManager.VisualEffects;
            uiTransparencySlider.value = SettingsManager.UITransparency;

            InitResolutionDropdown();
            fullScreenToggle.isOn = SettingsManager.FullScreen;

            qualityDropdownSteam.value = Array.IndexOf(QualityHelper.AllValues, SettingsManager.Quality);
            sensitivitySlider.value = SettingsManager.Sensitivity;
            sensitivitySliderSteam.value = SettingsManager.Sensitivity;
            autoAimToggle.isOn = SettingsManager.AutoAim;
            autoAimToggleSteam.isOn = SettingsManager.AutoAim;
            // The toggle shows the shooting button, which is the opposite of auto-fire, so the
            // stored flag is negated here and in its handler.
            shootingButtonDeathmatchToggle.isOn = !SettingsManager.AutoFireDeathmatch;

            microphoneDropdown.value = (int)SettingsManager.Microphone;

            // Hidden unless the route arguments explicitly set the account flag to true.
            accountTab.button.gameObject.SetActive(IsAccountActive);
            
            ageSlider.value = SettingsManager.Age;
            ageTitle.text = ageSlider.value.ToString(CultureInfo.InvariantCulture);
            userIdText.text = $"UID: {UserService.PlayFabId}";

            // Starts from an empty account info, so every link button is treated as unlinked until
            // the AccountInfo subscription below supplies real data.
            UpdateLinkedAccounts(new UserAccountInfo());
            
            blockFriendshipRequestsToggle.isOn = SettingsManager.IsFriendshipRequestsBlocked;

            // Handlers are subscribed only after all controls are filled, so the assignments above
            // do not reach these handlers and write values back. Slider handlers are debounced, so
            // rapid changes during a drag are coalesced before being stored.
            subscriptions
                .Add(backButton.onClick.Subscribe(router.Back))
                .Add(EscHandler.Instance.Subscribe(router.Back))
                .Add(soundsSlider.onValueChanged.Subscribe(ActionHelper.Debounce<float>(value => SettingsManager.SoundsLevel = ConvertToDecibel(value))))
                .Add(musicSlider.onValueChanged.Subscribe(ActionHelper.Debounce<float>(value => SettingsManager.MusicLevel = ConvertToDecibel(value))))
                .Add(voiceVolumeSlider.onValueChanged.Subscribe(ActionHelper.Debounce<float>(value => SettingsManager.VoiceLevel = ConvertToDecibel(value))))
                .Add(vibrationToggle.onValueChanged.Subscribe(value => SettingsManager.Vibration = value))
                .Add(microphoneDropdown.onValueChanged.Subscribe(index =>
                {
                    // The dropdown index is cast straight to the enum. The sensitivity row is then
                    // refreshed because it depends on the recorder's voice detection.
                    SettingsManager.Microphone = (Recorder.MicType)index;
                    UpdateMicrophoneFields();
                }))
                .Add(microphoneInfoButton.onClick.Subscribe(ShowMicrophoneInfo))
                .Add(microphoneSensitivity.onValueChanged.Subscribe(ActionHelper.Debounce<float>(value => SettingsManager.MicrophoneSensitivity = Invert(value, microphoneSensitivity.minValue, microphoneSensitivity.maxValue))))
                .Add(qualityDropdown.onValueChanged.Subscribe(index => SettingsManager.Quality = QualityHelper.AllValues[index]))
                .Add(qualityDropdownSteam.onValueChanged.Subscribe(index => SettingsManager.Quality = QualityHelper.AllValues[index]))
                .Add(fpsDropdown.onValueChanged.Subscribe(index => SettingsManager.Fps = QualityHelper.FpsValues[index]))
                .Add(disableEffectsToggle.onValueChanged.Subscribe(value => SettingsManager.VisualEffects = value))
                .Add(uiTransparencySlider.onValueChanged.Subscribe(ActionHelper.Debounce<float>(value => SettingsManager.UITransparency = value)))
                .Add(resolutionDropdown.onValueChanged.Subscribe(OnResolutionDropdownValueChanged))
                .Add(fullScreenToggle.onValueChanged.Subscribe(OnFullScreenToggleValueChanged))
                .Add(sensitivitySlider.onValueChanged.Subscribe(ActionHelper.Debounce<float>(value => SettingsManager.Sensitivity = value))) 
                .Add(sensitivitySliderSteam.onValueChanged.Subscribe(ActionHelper.Debounce<float>(value => SettingsManager.Sensitivity = value))) 
                .Add(autoAimToggle.onValueChanged.Subscribe(value => SettingsManager.AutoAim = value))
                .Add(autoAimToggleSteam.onValueChanged.Subscribe(value => SettingsManager.AutoAim = value))
                .Add(shootingButtonDeathmatchToggle.onValueChanged.Subscribe(value => SettingsManager.AutoFireDeathmatch = !value))
                .Add(controlsButtonSteam.onClick.Subscribe(() => router.Push("/controls")))
                .Add(mapperButton.onClick.Subscribe(() => router.Push("/mapper")))
                .Add(mapperBackButton.onClick.Subscribe(ConfirmExitMapper))
                .Add(copyUserIdButton.onClick.Subscribe(CopyUserId))
                .Add(ageSlider.onValueChanged.Subscribe((float value) =>
                {
                    // The age is truncated to an int before storing. At the slider maximum the
                    // title gains a "+", so a maximum of 18 would read "18+".
                    SettingsManager.Age = (int)value;
                    ageTitle.text = SettingsManager.Age.ToString();
                    
                    if (value.Equals(ageSlider.maxValue))
                    {
                        ageTitle.text += "+";
                    }
                }))
                .Add(restorePurchasesButton.onClick.Subscribe(RestorePurchases)) 
                .Add(addMimicryAccountButton.onClick.Subscribe(AddMimicry))
                .Add(linkGoogleButton.onClick.Subscribe(LinkGoogle))
                .Add(linkAppleButton.onClick.Subscribe(LinkApple))
                .Add(blockFriendshipRequestsToggle.onValueChanged.Subscribe(value => SettingsManager.IsFriendshipRequestsBlocked = value))
                .Add(logoutButton.onClick.Subscribe(Logout))
                .Add(deleteAccountButton.onClick.Subscribe(DeleteAccount))
                .Add(UserService.AccountInfo.Subscribe(UpdateLinkedAccounts, true));
            
            EventBus.Dispatch(new SettingsMenuEnabled(true));
        }

        /// <summary>
        /// The map loader is reloaded only when it is assigned; Unity's implicit bool check also
        /// treats a destroyed object as absent.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();
            
            if (mapLoader)
                mapLoader.Reload();
            
            EventBus.Dispatch(new SettingsMenuEnabled(false));
        }

        /// <summary>
        /// Shows the whole sensitivity row (the slider's parent object) only when the primary
        /// Photon voice recorder uses voice detection.
        /// </summary>
        private void UpdateMicrophoneFields()
        {
            var primaryRecorder = PunVoiceClient.Instance.PrimaryRecorder;
            microphoneSensitivity.transform.parent.gameObject.SetActive(primaryRecorder.VoiceDetection);
        }

        /// <summary>
        /// A Mimicry account counts as linked when a private email is present, and Google or Apple
        /// count as linked when their info block is non-null. Linked buttons become
        /// non-interactable. A Google or Apple button is shown if it is already linked, on its own
        /// platform (Android or iPhone), or in the editor.
        /// </summary>
        private void UpdateLinkedAccounts(UserAccountInfo userAccountInfo)
        {
            var mimicryConnected = userAccountInfo.PrivateInfo?.Email != null;
            addMimicryAccountButton.interactable = !mimicryConnected;

            var googleConnected = userAccountInfo.GooglePlayGamesInfo != null;
            linkGoogleButton.interactable = !googleConnected;

            linkGoogleButton.gameObject.SetActive(googleConnected ||
                                                  Application.platform == RuntimePlatform.Android ||
                                                  Application.isEditor);

            var appleConnected = userAccountInfo.AppleAccountInfo != null;
            linkAppleButton.interactable = !appleConnected;

            linkAppleButton.gameObject.SetActive(appleConnected ||
                                                 Application.platform == RuntimePlatform.IPhonePlayer ||
                                                 Application.isEditor);
        }
        
        /// <summary>
        /// Mirrors a value within [minValue, maxValue]; with 0 and 1, 0.3 becomes 0.7. Applying it
        /// twice returns the original, which is why one function serves both directions.
        /// </summary>
        private static float Invert(float value, float minValue = 0, float maxValue = 1)
            => maxValue - value + minValue;
        
        /// <summary>
        /// ConvertToDecibel and ConvertToFraction are inverses for levels of -80 and above: a level
        /// of -70 gives slider 100, and slider 100 gives back -70. A level of -80 maps to slider 0.
        /// </summary>
        private static float ConvertToDecibel(float value) => Mathf.Sqrt(value) - 80;
        private static float ConvertToFraction(float value) => Mathf.Pow(value + 80, 2);
        
        /// <summary>
        /// Leaves the mapper screen only if the mapper handler's exit confirmation returns true.
        /// </summary>
        private async Task ConfirmExitMapper()
        {
            if (await mapperHandler.ExitConfirm())
            {
                router.Back();
            }
        }
        
        private async Task ShowMicrophoneInfo()
        {
            await DefaultAlert.Instance.Show(Strings.microphoneInfo);
        }

        /// <summary>
        /// Rebuilds the options on every enable from the current screen resolutions, then selects
        /// the entry matching the screen. The saved index is what the change handler relies on.
        /// </summary>
        private void InitResolutionDropdown()
        {
            resolutions = GetResolutions();
            var options = resolutions.Select(resolution => $"{resolution.width}x{resolution.height}").ToList();
            
            resolutionDropdown.ClearOptions();
            resolutionDropdown.AddOptions(options);
            
            currentResolutionIndex = GetCurrentResolutionIndex();
            resolutionDropdown.value = currentResolutionIndex;
        }

        /// <summary>
        /// Screen.resolutions can list the same size several times, for example at different
        /// refresh rates. Keying on "widthxheight" leaves one dropdown entry per size.
        /// </summary>
        private Resolution[] GetResolutions()
        {
            return Screen.resolutions
                .Distinct(resolution => $"{resolution.width}x{resolution.height}")
                .ToArray();
        }

        /// <summary>
        /// Compares only width and height. If no entry matches, or the list is empty, it falls back
        /// to index 0.
        /// </summary>
        private int GetCurrentResolutionIndex()
        {
            var currentResolution = Screen.currentResolution;
            for (var i = 0; i < resolutions.Length; i++)
            {
                var resolution = resolutions[i];
                if (resolution.width == currentResolution.width && resolution.height == currentResolution.height)
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// Applies the chosen size while keeping the stored full-screen flag, then persists the
        /// size so the full-screen toggle can reapply it.
        /// </summary>
        private void OnResolutionDropdownValueChanged(int index)
        {
            var resolution = resolutions[index];
            Screen.SetResolution(resolution.width, resolution.height, SettingsManager.FullScreen);
            currentResolutionIndex = index;
            SettingsManager.ScreenWidth = resolution.width;
            SettingsManager.ScreenHeight = resolution.height;
        }
        
        /// <summary>
        /// Reuses the stored width and height, which the resolution handler keeps up to date, so
        /// toggling full screen does not change the size.
        /// </summary>
        private void OnFullScreenToggleValueChanged(bool value)
        {
            Screen.SetResolution(SettingsManager.ScreenWidth, SettingsManager.ScreenHeight, value);
            SettingsManager.FullScreen = value;
        }
        
        /// <summary>
        /// LocalizedException must stay before the general catch so its translated message is
        /// shown. Any other failure is logged and shows the generic unknown-error text.
        /// </summary>
        private async Task RestorePurchases()
        {
            try
            {
                await UserService.RestorePurchases();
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

        /// <summary>
        /// Copies the raw PlayFab id, without the "UID: " prefix shown in the text field, to the
        /// system clipboard.
        /// </summary>
        private async Task CopyUserId()
        {
            GUIUtility.systemCopyBuffer = UserService.PlayFabId;
            await Notification.Show(Strings.userIdCopied, 2);
        }
        
        /// <summary>
        /// The confirmation popup performs the linking. Success shows a notification and sends a
        /// "login_settings" analytics event tagged "mimicry"; cancelling only logs a trace.
        /// </summary>
        private async Task AddMimicry()
        {
            logger.Trace(nameof(AddMimicry), "started");
            
            if (await addMimicryConfirmation.Confirm())
            {
                logger.Trace(nameof(AddMimicry), "completed");
                await Notification.Show(Strings.accountLinked, 2);
                EventBus.Dispatch(new UserEvent("login_settings", "mimicry"));
            }
            else
            {
                logger.Trace(nameof(AddMimicry), "cancelled");
            }            
        }

        /// <summary>
        /// Runs inside UsingLoading. The notification and analytics event follow only if LinkGoogle
        /// completes without throwing; a successful link also changes AccountInfo, which refreshes
        /// the buttons through the subscription.
        /// </summary>
        private void LinkGoogle() =>
            UsingLoading(async () =>
            {
                logger.Trace(nameof(LinkGoogle));
                
                await UserService.LinkGoogle();
                await Notification.Show(Strings.accountLinked, 2);
                EventBus.Dispatch(new UserEvent("login_settings", "google"));
            });

        /// <summary>
        /// Same flow as LinkGoogle, with the Apple link call and the "apple" analytics tag.
        /// </summary>
        private void LinkApple() =>
            UsingLoading(async () =>
            {
                logger.Trace(nameof(LinkApple));
                
                await UserService.LinkApple();
                await Notification.Show(Strings.accountLinked, 2);
                EventBus.Dispatch(new UserEvent("login_settings", "apple"));
            });
        
        /// <summary>
        /// After confirmation, logs out and clears the route stack down to "/auth", so Back cannot
        /// return to an authenticated screen.
        /// </summary>
        private async Task Logout()
        {
            if (!await Confirmation.Confirm(Strings.logoutConfirmationTitle,
                    Strings.logoutConfirmationDescription)) return;
            
            UserService.Logout();
            router.Clear("/auth");
        }

        /// <summary>
        /// Confirmation is asked before the loading wrapper starts. Inside it the steps run in
        /// order, so if DeleteAccount throws, logout and navigation to "/auth" do not happen.
        /// </summary>
        private async Task DeleteAccount()
        {
            if (!await Confirmation.Confirm(Strings.deleteAccountConfirmationTitle,
                    Strings.deleteAccountConfirmationDescription)) return;
            
            UsingLoading(async () =>
            {
                await UserService.DeleteAccount();
                UserService.Logout();
                router.Clear("/auth");
            });
        }

        /// <summary>
        /// Builds the route arguments that this menu reads through IsAccountActive.
        /// </summary>
        public static Dictionary<string, object> CreateArguments(bool isAccountActive) => new()
        {
            { IsAccountActiveKey, isAccountActive }
        };

        /// <summary>
        /// False when the key is missing or its value cannot be cast to bool; true only for an
        /// explicit true.
        /// </summary>
        private bool IsAccountActive => Arguments.TryCastValue<string, bool>(IsAccountActiveKey, out var isAccountActive) && isAccountActive;
    }
}
