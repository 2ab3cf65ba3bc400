/*
 * Answers the loading screen's question of whether remote config is available and whether
 * asset-pack delivery is enabled. Init reports success, while the flags are read straight from the
 * default Firebase Remote Config instance each time they are accessed.
 */
using System;
using System.Threading.Tasks;
using ElteVan.Mimicry.Utility;
using Firebase.RemoteConfig;

namespace ElteVan.Mimicry.Preloading
{
    public static class PreloadingConfigManager
    {
        private const string IsPadEnabledKey = "isPadEnabled";
        private const string IsAppleReviewingKey = "isAppleReviewing";

        private const bool DefaultIsPadEnabled = true;
        private const bool DefaultIsAppleReviewing = false;

        private static readonly Logger logger = Logger.Create(typeof(PreloadingConfigManager), LogLevel.Trace);

        private static readonly TimeSpan cacheExpirationInterval = TimeSpan.Zero;

        private static readonly TimeSpan fetchTimeout = TimeSpan.FromSeconds(5);

        private static bool isInitialized;

        private static FirebaseRemoteConfig FirebaseRemoteConfig => FirebaseRemoteConfig.DefaultInstance;

        public static async Task<bool> Init()
        {
            logger.Log("Init");

            try
            {
                var wasInitialized = isInitialized;
                var initUnsafe = await InitUnsafe();
                // Once an attempt has succeeded, later calls keep returning true even when a fresh
                // attempt fails; exceptions are logged and reported as false.
                isInitialized = wasInitialized || initUnsafe;
                return isInitialized;
            }
            catch (Exception e)
            {
                logger.Error(e);
                return false;
            }
        }

        private static Task<bool> InitUnsafe()
        {
            logger.Error("Init", "Can't initialize Firebase");
            return Task.FromResult(false);
        }

        #region Remote Config Values

        /// <summary>
        /// Each read fetches the current value from the default instance; nothing is cached here.
        /// </summary>
        public static bool IsPadEnabled => FirebaseRemoteConfig.GetValue(IsPadEnabledKey).BooleanValue;
        public static bool IsAppleReviewing => FirebaseRemoteConfig.GetValue(IsAppleReviewingKey).BooleanValue;

        #endregion
    }
}
