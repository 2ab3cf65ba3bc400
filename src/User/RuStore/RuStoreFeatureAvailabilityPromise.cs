/*
 * A promise that resolves to true when a feature availability result reports the feature as
 * available. Otherwise it rejects with the result's cause.
 */
using RuStore;

namespace ElteVan.Mimicry.User.RuStore
{
    public class RuStoreFeatureAvailabilityPromise : RuStorePromise<bool>
    {
        public bool TryResolve(FeatureAvailabilityResult result)
        {
            if (result.isAvailable == false)
            {
                return TryReject(result.cause);
            }
            
            return base.TryResolve(true);
        }
    }
}
