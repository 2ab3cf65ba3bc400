/*
 * Selects which CloudScript revision to run: the shared Live and Latest instances, or a Specific
 * one with a revision number; the constructor is private, so only these three routes create
 * values.
 */
using PlayFab.ClientModels;

namespace ElteVan.Mimicry.User.PlayFab.Data
{
    public class CloudScriptRevision
    {
        public static readonly CloudScriptRevision Live = new CloudScriptRevision(CloudScriptRevisionOption.Live);
        public static readonly CloudScriptRevision Latest = new CloudScriptRevision(CloudScriptRevisionOption.Latest);

        public readonly CloudScriptRevisionOption option;
        /// <summary>
        /// Set only by Specific; null for Live and Latest.
        /// </summary>
        public readonly int? specific;

        CloudScriptRevision(CloudScriptRevisionOption option, int? specific = null)
        {
            this.option = option;
            this.specific = specific;
        }

        public static CloudScriptRevision Specific(int specific) =>
            new CloudScriptRevision(CloudScriptRevisionOption.Specific, specific);
    }
}
