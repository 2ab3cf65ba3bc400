/*
 * Both Share overloads copy the text to the system clipboard, show a two-second "invite copied"
 * notification without waiting for it, and return a task that has already completed. That task
 * reports the share as done, with "SystemCopyBuffer" as the target.
 */
using System.Threading.Tasks;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Utility.Async;
using ElteVan.Mimicry.UI;
using UnityEngine;

namespace ElteVan.Mimicry.Utility.Sharing
{
    public static class ShareManager
    {
        /// <summary>
        /// Read from GameManager.Instance again on every access.
        /// </summary>
        static ElteVan.Mimicry.Utility.Localization.LocalizedStrings Strings => GameManager.Instance.LocalizedStrings;

        public static Task<ShareResult> Share(string text)
        {
            GUIUtility.systemCopyBuffer = text;
            Notification.Instance.Show(Strings.teamInviteCopied, 2f).DontWait();

            return Task.FromResult(new ShareResult(NativeShare.ShareResult.Shared, "SystemCopyBuffer"));
        }

        public static Task<ShareResult> Share(string text, Texture2D texture)
        {
            GUIUtility.systemCopyBuffer = text;
            Notification.Instance.Show(Strings.teamInviteCopied, 2f).DontWait();

            return Task.FromResult(new ShareResult(NativeShare.ShareResult.Shared, "SystemCopyBuffer"));
        }
    }

    /// <summary>
    /// Outcome of a share: the NativeShare result value and the name of the channel that was used.
    /// </summary>
    public class ShareResult
    {
        public readonly NativeShare.ShareResult result;
        public readonly string target;

        public ShareResult(NativeShare.ShareResult result, string target)
        {
            this.result = result;
            this.target = target;
        }
    }
}
