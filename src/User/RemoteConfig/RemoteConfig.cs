/*
 * A serializable set of feature flags, delays and bot tuning values. Field initializers give a
 * newly constructed instance its starting values, and fields without one start at zero or false.
 */
using System;

namespace ElteVan.Mimicry.User.RemoteConfig
{
    [Serializable]
    public class RemoteConfig
    {
        public bool purchasingGoogle = true;
        public bool fastFirstExperience = false;
        public bool showNewGameTraining = false;
        public bool showNewGameSurvey = false;
        public bool disableAdsFistLaunch = false;
        public bool disableAdsFistLaunchFistMatch = false;
        public bool disableAdsFistMatch = false;
        public bool disableAds = false;
        public int leaveLobbyDelay;
        public int maxHumanKill;
        public bool rateUsGoogle = false;
        
        // Bot
        public int maxBotCount;
        public int maxBotDeathmatchCount;
        public int startDeathmatchTime;
        public float botAimSpeed;
        public int spawnBotTime = 0;
        public int spawnBotDeathmatchTime;
        public bool botAttack = true;
        public bool botSabotage = true;
        public bool botTasks = true;
        /// <summary>
        /// A float starting at 50, unlike the integer timing fields around it.
        /// </summary>
        public float takeBoxChance = 50f;
        
        /// <summary>
        /// Starts as a fresh instance, so a newly constructed config has a non-null voice section.
        /// </summary>
        public VoiceConfig voice = new();
    }
}
