/*
 * Keeps the user's preferences in one Settings object behind a process-wide singleton. Property
 * setters write a field, then call Save, which stamps a timestamp and writes the whole object
 * under the "settings" key. Many setters then dispatch a change event on the EventBus, so a
 * handler that reads back from the manager sees a value that is already stored. Enum values are
 * stored as their names and parsed on read, with a fixed fallback. Until Load runs, every getter
 * returns the defaults of a freshly constructed Settings.
 */
using System.Collections.Generic;
using System.Globalization;
using System;
using ElteVan.Mimicry.Analytics;
using ElteVan.Mimicry.UI;
using ElteVan.Mimicry.UI.Events;
using ElteVan.Mimicry.UI.Mapping;
using ElteVan.Mimicry.User.RemoteConfig;
using ElteVan.Mimicry.User.Settings.Events;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.UI.Menus.SpecialOffers;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Game.Levels;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Utility.Extensions;
using Photon.Voice.Unity;

using ElteVan.Mimicry.IO;

namespace ElteVan.Mimicry.User.Settings
{
	public class SettingsManager
	{
		public static SettingsManager Instance { get; } = new SettingsManager();

		public const string SettingsKey = "settings";

		private Settings settings = new Settings();

		public int LaunchCount {
			get => settings.launchCount;
			set {
				settings.launchCount = value;
				Save();
			}
		}

		/// <summary>
		/// True only when the count is exactly 1; a count of 0 or of 2 and above both give false.
		/// </summary>
		public bool IsFirstLaunch => LaunchCount == 1;

		public bool SetAppMetricaDeviceId {
			get => settings.setAppMetricaDeviceId;
			set {
				settings.setAppMetricaDeviceId = value;
				Save();
			}
		}

		public float MusicLevel {
			get => settings.musicLevel;
			set {
				settings.musicLevel = value;
				Save();
				EventBus.Dispatch(new MusicVolumeChanged());
			}
		}
		
		public float SoundsLevel {
			get => settings.soundsLevel;
			set {
				settings.soundsLevel = value;
				Save();
				EventBus.Dispatch(new SoundVolumeChanged());
			}
		}

		public float VoiceLevel {
			get => settings.voiceLevel;
			set {
				settings.voiceLevel = value;
				Save();
				EventBus.Dispatch(new VoiceVolumeChanged());
			}
		}

		public bool Vibration {
			get => settings.vibration;
			set {
				settings.vibration = value;
				Save();
			}
		}

		/// <summary>
		/// The enum is stored as its name string; Photon is passed to ParseOrDefault as the
		/// fallback for a stored value it cannot read.
		/// </summary>
		public Recorder.MicType Microphone {
			get => settings.microphone.ParseOrDefault<Recorder.MicType>(Recorder.MicType.Photon);
			set {
				settings.microphone = value.ToString();
				Save();
				EventBus.Dispatch(new MicrophoneChanged());
			}
		}

		public float MicrophoneSensitivity {
			get => settings.microphoneSensitivity;
			set {
				settings.microphoneSensitivity = value;
				Save();
				EventBus.Dispatch(new MicrophoneSensitivityChanged());
			}
		}

		public float Sensitivity {
			get => settings.sensitivity;
			set {
				settings.sensitivity = value;
				Save();
				EventBus.Dispatch(new SensitivityChanged());
			}
		}
		
		public bool AutoAim {
			get => settings.autoAim;
			set {
				settings.autoAim = value;
				Save();
				EventBus.Dispatch(new AutoAimChanged(value));
			}
		}
		
		public bool AutoFireDeathmatch {
			get => settings.autoFireDeathmatch;
			set {
				settings.autoFireDeathmatch = value;
				Save();
				EventBus.Dispatch(new AutoFireDeathmatchChanged(value));
			}
		}

		public float UITransparency {
			get => settings.uiTransparency;
			set {
				settings.uiTransparency = value;
				Save();
				EventBus.Dispatch(new UITransparencyChanged());
			}
		}

		public MapId MapId {
			// Enum.TryParse is case-sensitive here and also accepts numeric strings, so "7" parses
			// to (MapId)7 even if no member has that value; null or an unknown name falls back to
			// OptionA.
			get => Enum.TryParse(settings.mapId, out MapId id) ? id : MapId.OptionA;
			set {
				settings.mapId = value.ToString();
				Save();
				EventBus.Dispatch(new UIMapChanged());
			}
		}
		
		public Quality Quality {
			get => Enum.TryParse(settings.quality, out Quality quality) ? quality : Quality.Medium;
			set {
				settings.quality = value.ToString();
				Save();
				EventBus.Dispatch(new QualityChanged(value));
			}
		}

		/// <summary>
		/// Only the setter applies targetFrameRate. Load does not, so a restored value takes effect
		/// only once Fps is assigned again.
		/// </summary>
		public int Fps {
			get => settings.fps;
			set {
				settings.fps = value;
				Save();
				UnityEngine.Application.targetFrameRate = value;
			}
		}

		public bool VisualEffects {
			get => settings.visualEffects;
			set {
				settings.visualEffects = value;
				Save();
				EventBus.Dispatch(new VisualEffectsChanged(value));
			}
		}

		public bool RateUsActive {
			get => settings.rateUsActive;
			set {
				settings.rateUsActive = value;
				Save();
			}
		}

		/// <summary>
		/// Returns the live list, so direct edits change memory but are written only on a later
		/// Save. AddRateUsLevel appends without a duplicate check.
		/// </summary>
		public List<int> RateUsLevels => settings.rateUsLevels;

		public void AddRateUsLevel(int level)
		{
			settings.rateUsLevels.Add(level);
			Save();
		}

		public bool GoToShopActive {
			get => settings.goToShopActive;
			set {
				settings.goToShopActive = value;
				Save();
			}
		}
		
		/// <summary>
		/// Also the live list: entries added through it are not written until some other member
		/// calls Save.
		/// </summary>
		public List<string> GoldOffersUsed => settings.goldOffersUsed;
		public void ClearGoldOffersUsed()
		{
			settings.goldOffersUsed.Clear();
			Save();
		}

		public bool IsTrainingCompleted(string training) => settings.completedTrainings.Contains(training);
		public void SetTrainingCompleted(string training)
		{
			settings.completedTrainings.Add(training);
			Save();
		}

		public bool IsSelectedNewItem(string itemName) => settings.selectedNewItems.Contains(itemName);
		public void SetSelectedNewItem(string itemName)
		{
			settings.selectedNewItems.Add(itemName);
			Save();
		}

		public int Age {
			get => settings.age;
			set {
				settings.age = value;
				Save();
			}
		}

		public bool IsFriendshipRequestsBlocked {
			get => settings.isFriendshipRequestsBlocked;
			set {
				settings.isFriendshipRequestsBlocked = value;
				Save();
			}
		}

		public string PreferredLanguage {
			get => settings.preferredLanguage;
			set {
				settings.preferredLanguage = value;
				Save();
				EventBus.Dispatch(new PreferredLanguageChanged());
			}
		}

		public string Region {
			get => settings.region;
			set {
				settings.region = value;
				Save();
				EventBus.Dispatch(new RegionChanged());
			}
		}

		public string Version {
			get => settings.version;
			set {
				settings.version = value;
				Save();
			}
		}

		/// <summary>
		/// The setter compares string forms, so assigning the current map again neither saves nor
		/// dispatches. If the stored string is unreadable, the getter reports PolarBase, yet
		/// assigning PolarBase still differs from the stored text, so it saves and dispatches.
		/// </summary>
		public SceneType SelectedMap {
			get => Enum.TryParse(settings.selectedMap, out SceneType scene) ? scene : SceneType.PolarBase;
			set {
				string strValue = value.ToString();
				if(strValue != settings.selectedMap) {
					settings.selectedMap = strValue;
					Save();
					EventBus.Dispatch(new SelectedMapChanged(value));
				}
			}
		}

		public GameMode GameMode {
			get => Enum.TryParse(settings.gameMode, out GameMode mode) ? mode : GameMode.Default;
			set {
				string strValue = value.ToString();
				if(strValue != settings.gameMode) {
					settings.gameMode = strValue;
					Save();
					EventBus.Dispatch(new GameModeChanged(value));
				}
			}
		}

		public int SeasonIndex {
			get => settings.season;
			set {
				settings.season = value;
				Save();
			}
		}

		public bool FullScreen {
			get => settings.fullScreen;
			set {
				settings.fullScreen = value;
				Save();
			}
		}

		public int ScreenWidth {
			get => settings.screenWidth;
			set {
				settings.screenWidth = value;
				Save();
			}
		}

		public int ScreenHeight {
			get => settings.screenHeight;
			set {
				settings.screenHeight = value;
				Save();
			}
		}

		public bool HintButtonsActive {
			get => settings.hintButtonsActive;
			set {
				settings.hintButtonsActive = value;
				Save();
				EventBus.Dispatch(new HintButtonsActiveChanged());
			}
		}

		/// <summary>
		/// An unparseable or null stored value reads as DateTime.MinValue. The invariant "G" format
		/// keeps whole seconds only and no DateTimeKind, so the value read back loses milliseconds
		/// and has Kind Unspecified.
		/// </summary>
		public DateTime OfferEndTime {
			get => DateTime.TryParse(settings.offerEndTime, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime endTime) ? endTime : DateTime.MinValue;
			set {
				settings.offerEndTime = value.ToString(CultureInfo.InvariantCulture);
				Save();
			}
		}

		/// <summary>
		/// A loaded file can leave serializedData null, so each map accessor creates it on demand;
		/// GetMapData does not save that new object.
		/// </summary>
		public MapElementData[] GetMapData(MapId id)
		{
			if(settings.serializedData == null) {
				settings.serializedData = new MapSerializedData();
			}
			return settings.serializedData.GetData(id);
		}
		
		public void SetMapData(MapElementData[] data, MapId id)
		{
			if(settings.serializedData == null) {
				settings.serializedData = new MapSerializedData();
			}
			settings.serializedData.SetData(id, data);
			Save();
			EventBus.Dispatch(new UIMapChanged());
		}

		/// <summary>
		/// Unlike SetMapData, this neither saves nor dispatches, so its changes reach the file only
		/// at the next Save.
		/// </summary>
		public void ReplaceEmptyMaps(MapElementData[] defaultPreset)
		{
			if(settings.serializedData == null) {
				settings.serializedData = new MapSerializedData();
			}
			settings.serializedData.RelpaceEmpty(defaultPreset);
		}

		public void AddPurchasedOffer(string offerId)
		{
			// DateTime.Today records the local date with a midnight time, not the moment of
			// purchase.
			settings.purchasedOffers.Add(new PurchasedOffer(DateTime.Today, offerId));
			Save();
		}

		public List<PurchasedOffer> GetPurchasedOffers() => settings.purchasedOffers;

		/// <summary>
		/// Static check for the file, usable before the instance has loaded anything.
		/// </summary>
		public static bool ExistsSettingsFile()
		{
			return FileManager.Default.Exists(SettingsKey);
		}

		public void Load()
		{
			// The out argument is assigned even when the read fails, so the fallback replaces
			// whatever it left, null included, with fresh defaults.
			if (!FileManager.Default.TryRead(SettingsKey, out settings)) {
				settings = new Settings();
			}
		}

		/// <summary>
		/// Each call rewrites the whole Settings object, so every setter costs a full file write.
		/// </summary>
		private void Save()
		{
			settings.timestamp = Timestamp.Now("yyyy-MM-ddTHHmmss");
			FileManager.Default.Write(SettingsKey, settings);
		}
	}
}
