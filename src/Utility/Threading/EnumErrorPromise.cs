/*
 * Lets a promise be rejected with an enum value, which is wrapped in an EnumLocalizedException;
 * the struct, IConvertible constraint admits enum types.
 */
using System;
using ElteVan.Mimicry.Utility.Localization;

namespace ElteVan.Mimicry.Utility.Threading
{
    public class EnumErrorPromise<TResult, TError> : Promise<TResult> where TError : struct, IConvertible
    {
        public virtual void Reject(TError error)
        {
            Reject(new EnumLocalizedException<TError>(error));
        }

        public virtual bool TryReject(TError error)
        {
            return TryReject(new EnumLocalizedException<TError>(error));
        }
    }
}
