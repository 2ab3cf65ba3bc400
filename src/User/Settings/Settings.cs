/*
 * Holds the user's persisted preferences and progress as a serializable object. Several defaults
 * are computed whenever a new instance is built. These include a timestamp, a random map, a
 * device-based recommended quality and the current screen resolution and full-screen state. A
 * fresh instance therefore reflects the device it is created on. Enum-like choices such as quality
 * and microphone are kept as their name strings.
 */
using System.Collections.Generic;
using ElteVan.Mimicry.Game.Levels;
using ElteVan.Mimicry.UI.Mapping;
using ElteVan.Mimicry.UI.Menus.SpecialOffers;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Extensions;
using Photon.Voice.Unity;
using UnityEngine;

namespace ElteVan.Mimicry.User.Settings
{
    [System.Serializable]
    public class Settings
    {
        public string version;
        /// <summary>
        /// The timestamp is formatted with no separators in the time part, such as
        /// "2000-01-31T235959".
        /// </summary>
        public string timestamp = Timestamp.Now("yyyy-MM-ddTHHmmss");
        public int launchCount;
        public int age;
        public string gameMode;
        /// <summary>
        /// Each new instance picks a scene at random, so two fresh settings objects can start on
        /// different maps.
        /// </summary>
        public string selectedMap = MapExtension.scenes.Random().ToString();
        public float musicLevel = -4.0f;
        public float soundsLevel;
        public float voiceLevel = 2.0f;
        public bool autoAim;
        public bool vibration = true;
        /// <summary>
        /// The microphone is stored as the enum name, "Photon", not its numeric value.
        /// </summary>
        public string microphone = Recorder.MicType.Photon.ToString();
        public float microphoneSensitivity = 0.03f;
        public float sensitivity = 0.09f;
        public bool hintButtonsActive = true;
        public float uiTransparency = 0.75f;
        /// <summary>
        /// The recommended quality is stored by name, such as "Medium", and QualityManager later
        /// reads it back through SettingsManager.
        /// </summary>
        public string quality = QualityHelper.GetRecommendedQuality().ToString();
        /// <summary>
        /// Width and height come from the current resolution at the moment of construction, not
        /// from a fixed value.
        /// </summary>
        public int screenWidth = Screen.currentResolution.width;
        public int screenHeight = Screen.currentResolution.height;
        public bool fullScreen = Screen.fullScreen;
        public bool visualEffects;
        public int fps = 60;
        public bool rateUsActive;
        public List<int> rateUsLevels = new();
        public bool goToShopActive = true;
        public List<string> goldOffersUsed = new();
        public List<string> completedTrainings = new();
        public bool autoFireDeathmatch;
        public List<string> selectedNewItems = new();
        public int season = -1;
        public bool isFriendshipRequestsBlocked;
        public string preferredLanguage = null;
        public List<PurchasedOffer> purchasedOffers = new();
        public bool setAppMetricaDeviceId = true;
        public string region;
        public string offerEndTime;
        public string mapId;
        public MapSerializedData serializedData;
    }
}
