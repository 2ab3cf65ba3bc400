/*
 * Token-bearing request naming a friend and a gift given as string-keyed amounts.
 */
using System;
using System.Collections.Generic;

namespace ElteVan.Mimicry.User.PlayFab.Data
{
    [Serializable]
    public class SendGiftToFriendRequest : TokenHolder
    {
        public string friendId;
        public Dictionary<string, int> gift;
    }
}
