/*
 * A separate PlayFabException subtype that carries the given error, so callers can catch this case
 * on its own.
 */
using PlayFab;

namespace ElteVan.Mimicry.User.PlayFab
{
    public class ConnectionErrorException : PlayFabException
    {
        public ConnectionErrorException(PlayFabError error) : base(error) { }
    }
}
