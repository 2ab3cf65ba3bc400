// Stand-in for UnityEngine.Android asset packs (plain stand-in: no pack is on the device; the
// Play Asset Delivery stand-in reports progress with AndroidAssetPackInfo).
namespace UnityEngine.Android
{
    public static class AndroidAssetPacks
    {
        public static string GetAssetPackPath(string assetPackName) => string.Empty;

        /// <summary>
        /// Does nothing here, while Unity's call removes the pack from the device.
        /// </summary>
        public static void RemoveAssetPack(string assetPackName)
        {
        }
    }

    public sealed class AndroidAssetPackInfo
    {
        public AndroidAssetPackInfo(string name, AndroidAssetPackStatus status, ulong size, ulong bytesDownloaded, float transferProgress, AndroidAssetPackError error)
        {
            this.name = name;
            this.status = status;
            this.size = size;
            this.bytesDownloaded = bytesDownloaded;
            this.transferProgress = transferProgress;
            this.error = error;
        }

        public string name { get; }
        public AndroidAssetPackStatus status { get; }
        public ulong size { get; }
        public ulong bytesDownloaded { get; }
        public float transferProgress { get; }
        public AndroidAssetPackError error { get; }
    }

    public enum AndroidAssetPackStatus
    {
        Unknown = 0,
        Pending = 1,
        Downloading = 2,
        Transferring = 3,
        Completed = 4,
        Failed = 5,
        Canceled = 6,
        WaitingForWifi = 7,
        NotInstalled = 8
    }

    public enum AndroidAssetPackError
    {
        NoError = 0,
        NetworkError = -6,
        InternalError = -100
    }
}
