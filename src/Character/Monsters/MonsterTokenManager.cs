/*
 * Keeps a cycle of monster tokens in the scene, driven by the shared "MonsterToken" timer. Each
 * time that timer reaches zero, GenerateTokens restarts it on every client, and the master client
 * then shows one random hidden token while monsters plus shown tokens stay below the cap.
 */
using System.Linq;
using ElteVan.Mimicry.Objects.Interactive;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Timer;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

namespace ElteVan.Mimicry.Character.Monsters
{
    public class MonsterTokenManager : SceneSingleton<MonsterTokenManager>
    {
        [SerializeField] private GameObject parentTokens;
        [SerializeField] private int maxTokensCount;
        
        private MonsterTokenInteractable[] tokens;

        private readonly Utility.Events.Subscriptions.Subscriptions subscriptions = new ();
        
        private TimerManager TimerManager => SceneSingleton<TimerManager>.Instance;

        private void Awake()
        {
            // The true argument includes inactive children, so hidden tokens are found too.
            tokens = parentTokens.GetComponentsInChildren<MonsterTokenInteractable>(true);

            subscriptions.Add(TimerManager.OnTick("MonsterToken", OnMonsterTokenTimer));
        }
        
        private void OnMonsterTokenTimer(int time)
        {
            if (time == 0)
                GenerateTokens();
        }

        public void HideAll()
        {
            tokens.ForEach(x => x.Hide());
        }

        public void GenerateTokens()
        {
            // Runs before the master check so every client restarts the countdown, not only the
            // master.
            TimerManager.StartTimer("MonsterToken", Configuration.monsterTokenTime);
            
            if (!PhotonNetwork.IsMasterClient)
                return;

            var monsterCount = PhotonNetworkExtension.ActivePlayers.Count(x => x.IsMonsterForm());
            var activeTokenCount = tokens.Count(x => x.IsActive);

            // Monsters count against the cap like shown tokens: with a cap of 3, one monster and
            // one shown token give 2, so one more is shown.
            var tokensCount = monsterCount + activeTokenCount;

            if (tokensCount >= maxTokensCount)
                return;
            
            tokens.Where(x => !x.IsActive)
                .ToList()
                .Random()
                .Show();
        }
    }
}
