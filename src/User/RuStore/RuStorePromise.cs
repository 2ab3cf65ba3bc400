/*
 * Plain and typed promise variants that accept a RuStoreError and reject with it wrapped in a
 * RuStoreException. This lets their Reject methods be passed straight to callbacks that hand over
 * such errors.
 */
using ElteVan.Mimicry.Utility.Threading;
using RuStore;

namespace ElteVan.Mimicry.User.RuStore
{
    public class RuStorePromise : Promise
    {
        public void Reject(RuStoreError error)
        {
            Reject(new RuStoreException(error));
        }

        public bool TryReject(RuStoreError error)
        {
            return TryReject(new RuStoreException(error));
        }
    }

    public class RuStorePromise<T> : Promise<T>
    {
        public void Reject(RuStoreError error)
        {
            Reject(new RuStoreException(error));
        }

        public bool TryReject(RuStoreError error)
        {
            return TryReject(new RuStoreException(error));
        }
    }
}
