/*
 * Wraps Sign in with Apple results in tasks and exceptions. AppleIdPromise turns success and error
 * callbacks into a Task of an Apple ID credential. On error, the task fails with an AppleException
 * whose message is the error's domain and code and whose localized text joins the error's readable
 * fields. The manager component disables itself on Awake.
 */
using System.Threading.Tasks;
using System.Text;
using AppleAuth;
using AppleAuth.Enums;
using AppleAuth.Extensions;
using AppleAuth.Interfaces;
using AppleAuth.Native;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Localization;

namespace ElteVan.Mimicry.User.AppleAuth
{
	public class AppleAuthManager: SceneSingleton<AppleAuthManager>
	{
		private void Awake() {
			enabled = false;
		}
	}
	
	public class AppleException: LocalizedException
	{
		public AppleException(IAppleError error) : base(GetMessage(error), GetLocalizedMessage(error)) {}
		
		private static string GetMessage(IAppleError error) {
			return $"{error.Domain} [{error.Code}]";
		}
		
		private static string GetLocalizedMessage(IAppleError error) {
			// Each optional part is added only when non-empty and is separated by a blank line, so
			// description, reason and suggestion give three paragraphs.
			var populated = new StringBuilder(error.LocalizedDescription);
			if (!string.IsNullOrEmpty(error.LocalizedFailureReason)) {
				populated.AppendLine().AppendLine().Append(error.LocalizedFailureReason);
			}
			if (!string.IsNullOrEmpty(error.LocalizedRecoverySuggestion)) {
				populated.AppendLine().AppendLine().Append(error.LocalizedRecoverySuggestion);
			}
			return populated.ToString();
		}
	}
	
	public class AppleIdPromise
	{
		private readonly TaskCompletionSource<IAppleIDCredential> taskCompletionSource = new ();
		
		public void SetResult(ICredential credential) {
			// The cast throws if the credential isn't an Apple ID credential; calling either
			// setter after the task has completed throws, since it completes only once.
			taskCompletionSource.SetResult((IAppleIDCredential) credential);
		}
		
		public void SetError(IAppleError error) {
			taskCompletionSource.SetException(new AppleException(error));
		}
		
		public Task<IAppleIDCredential> Task => taskCompletionSource.Task;
	}
}
