/*
 * Reference-counted loading overlay: nested Show calls keep it active until the same number of
 * Hide calls. The Esc handler is locked only on the first Show and unlocked only when the count
 * returns to zero.
 */
using System.Threading;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.Utility;
using JetBrains.Annotations;

namespace ElteVan.Mimicry.UI
{
	[UsedImplicitly]
	public class LoadingIndicator: SceneSingleton<LoadingIndicator>
	{
		private int count;
	
		public void Show() {
			if (Interlocked.Increment(ref count) == 1) {
				gameObject.SetActive(true);
				SceneSingleton<EscHandler>.Instance.Lock();
			}
		}
		
		public void Hide() {
			if (Interlocked.Decrement(ref count) == 0) {
				gameObject.SetActive(false);
				SceneSingleton<EscHandler>.Instance.Unlock();
			}
		}
	}
}
