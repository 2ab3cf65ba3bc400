/*
 * Serializable last-match rewards: initial and final player rewards, plus a chest with its id and
 * xp.
 */
using System;

namespace ElteVan.Mimicry.User.PlayFab.Data
{
    [Serializable]
    public class LastMatchReward
    {
        public PlayerReward initial;
        public PlayerReward final;
        public ChestInfo chest;
    }

    [Serializable]
    public class ChestInfo
    {
        public int xp;
        public string id;
    }
}
