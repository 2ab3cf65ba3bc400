using System;
using System.Threading.Tasks;
using ElteVan.Mimicry.Utility;
using RuStore.Review;

namespace ElteVan.Mimicry.User.RuStore
{
    public static class RuStoreReviewManagerAsync
    {
        private static readonly Logger Logger = Logger.Create(typeof(RuStoreReviewManagerAsync), LogLevel.Trace);
        
        private static bool IsInitialized;

        public static void Init()
        {
            if (IsInitialized == false)
            {
                IsInitialized = IsPlatformSupported() && RuStoreReviewManager.Instance.Init();
            }
        }

        public static async Task<bool> TryReview()
        {
            if (IsInitialized)
            {
                try
                {
                    await RequestReviewFlow();
                    await LaunchReviewFlow();
                    return true;
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                }
            }
            return false;
        }

        private static Task RequestReviewFlow()
        {
            var promise = new RuStorePromise();
            RuStoreReviewManager.Instance.RequestReviewFlow(promise.Reject, promise.Resolve);
            return promise.Task;
        }

        private static Task LaunchReviewFlow()
        {
            var promise = new RuStorePromise();
            RuStoreReviewManager.Instance.LaunchReviewFlow(promise.Reject, promise.Resolve);
            return promise.Task;
        }

        private static bool IsPlatformSupported()
        {
#if RUSTORE_STANDALONE
            return true;
#else
            return false;
#endif
        }
    }
}
