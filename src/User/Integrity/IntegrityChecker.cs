/*
 * Runs code-hash generation at most once per process and exposes the outcome as a task. Callers
 * can await Result before or after Start has been called. The result is set only after the hash
 * run completes or the platform is rejected.
 */
using CodeStage.AntiCheat.Genuine.CodeHash;
using ElteVan.Mimicry.Utility.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace ElteVan.Mimicry.User.Integrity
{
    public static class IntegrityChecker
    {
        /// <summary>
        /// The first caller to enter keeps the gate, and every later call to Start returns at once.
        /// </summary>
        private static readonly MonitorSlim once
            = new MonitorSlim();

        private static readonly TaskCompletionSource<BundleInfo> promise
            = new TaskCompletionSource<BundleInfo>();

        public static async void Start()
        {
            // Guard double-execution since this operation is expensive and not thread-safe.
            if (!once.TryEnter())
                return;

            // In the editor or on an unsupported platform an error result is stored instead, so
            // Result still completes.
            if (!Application.isEditor && CodeHashGenerator.IsTargetPlatformCompatible())
            {
                var result = await CodeHashGenerator.GenerateAsync(1);
                promise.SetResult(BundleInfo.FromHashGeneratorResult(result));
            }
            else
            {
                var result = HashGeneratorResult.FromError("Incorrect platform.");
                promise.SetResult(BundleInfo.FromHashGeneratorResult(result));
            }
        }

        public static Task<BundleInfo> Result => promise.Task;
    }
}
