/*
 * Returns true unless Unity reports the internet as not reachable at all.
 */
using UnityEngine;

namespace ElteVan.Mimicry.Utility
{
    public class NetworkChecker
    {
        public static bool IsConnected()
        {
            return Application.internetReachability != NetworkReachability.NotReachable;
        }
    }
}
