/*
 * Cache validity flag: Dirty, the zero default, or Valid.
 */
namespace ElteVan.Mimicry.Utility.Observables
{
	public enum CachedObservableState
	{
		Dirty,
		Valid
	}
}
