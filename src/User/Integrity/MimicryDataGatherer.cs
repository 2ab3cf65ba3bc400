/*
 * Collects the bundle hash and install details into a serializable object for PlayFab.
 * ToDictionary turns it into a key/value map by round-tripping it through PlayFab's JSON utility.
 */
using ElteVan.Mimicry.User.PlayFab;
using PlayFab;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ElteVan.Mimicry.User.Integrity
{
    [Serializable]
    public class MimicryDataGatherer : PlayFabDataGatherer
    {
        public readonly string Bundle;
        public readonly string InstallerName;
        public readonly ApplicationInstallMode InstallMode;

        public MimicryDataGatherer(BundleInfo bundle)
        {
            // On success errorMessage is null, so the summary hash is used. On failure the error
            // text takes its place.
            Bundle = bundle.errorMessage ?? bundle.summaryHash;
            InstallerName = Application.installerName;
            InstallMode = Application.installMode;
        }

        public Dictionary<string, object> ToDictionary()
        {
            return PlayFabJsonUtility.Parse<Dictionary<string, object>>(PlayFabJsonUtility.ToJson(this));
        }
    }
}
