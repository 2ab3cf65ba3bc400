/*
 * A separate PlayFabException subtype that carries the given error, so callers can catch this case
 * on its own.
 */
using PlayFab;

namespace ElteVan.Mimicry.User.PlayFab
{
    public class LimitExceededException : PlayFabException
    {
        public LimitExceededException(PlayFabError error) : base(error) { }
    }
}
