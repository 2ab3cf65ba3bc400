// Stand-in for the Addressables Play Asset Delivery sample (plain stand-in: no asset packs are
// delivered here, so its tables stay empty and no progress is reported).
using System.Collections.Generic;
using UnityEngine.Android;
using UnityEngine.Events;

namespace AddressablesPlayAssetDelivery
{
    public static class PlayAssetDeliveryAssetBundleProvider
    {
        public static readonly UnityEvent<AndroidAssetPackInfo> ProgressChanged = new UnityEvent<AndroidAssetPackInfo>();
    }

    public class PlayAssetDeliveryRuntimeData
    {
        public static PlayAssetDeliveryRuntimeData Instance { get; } = new PlayAssetDeliveryRuntimeData();

        public Dictionary<string, CustomAssetPackDataEntry> BundleNameToAssetPack { get; } = new Dictionary<string, CustomAssetPackDataEntry>();

        public Dictionary<string, string> AssetPackNameToDownloadPath { get; } = new Dictionary<string, string>();
    }

    public class CustomAssetPackDataEntry
    {
        public string AssetPackName;
    }
}
