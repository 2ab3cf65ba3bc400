/*
 * Base class for request and result types that carry a token string.
 */
using System;

namespace ElteVan.Mimicry.User.PlayFab.Data
{
    [Serializable]
    public class TokenHolder
    {
        public string token;
    }
}
