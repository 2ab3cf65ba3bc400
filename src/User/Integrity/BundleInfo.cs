/*
 * Serializable snapshot of one code-hash run. On failure only errorMessage is set; on success the
 * summary hash, the per-file hashes as strings and the duration are filled in.
 */
using CodeStage.AntiCheat.Genuine.CodeHash;
using System;
using System.Linq;

namespace ElteVan.Mimicry.User.Integrity
{
    [Serializable]
    public class BundleInfo
    {
        public string errorMessage;
        public string summaryHash;
        public string[] fileHashes;
        public double durationSeconds;

        public static BundleInfo FromHashGeneratorResult(HashGeneratorResult result)
        {
            // A failed result leaves errorMessage non-null. MimicryDataGatherer relies on this by
            // choosing it over the hash.
            if (!result.Success)
                return new BundleInfo
                {
                    errorMessage = result.ErrorMessage
                };

            return new BundleInfo
            {
                summaryHash = result.SummaryHash,
                fileHashes = result.FileHashes.Select(hash => hash.ToString()).ToArray(),
                durationSeconds = result.DurationSeconds
            };
        }
    }
}
