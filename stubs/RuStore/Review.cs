// Stand-in for the RuStore review manager (plain stand-in: the RuStore app is not installed, so a
// review flow fails).
using System;

namespace RuStore.Review
{
    public class RuStoreReviewManager
    {
        public static RuStoreReviewManager Instance { get; } = new RuStoreReviewManager();

        public bool Init() => true;

        public void RequestReviewFlow(Action<RuStoreError> onFailure, Action onSuccess) => onFailure(RuStoreApp.NotInstalled);

        public void LaunchReviewFlow(Action<RuStoreError> onFailure, Action onSuccess) => onFailure(RuStoreApp.NotInstalled);
    }
}
