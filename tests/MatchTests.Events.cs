/*
 * Runs one deathmatch round in-process. It counts PlayerRewarded toasts from the Tasks phase on,
 * kills the first bot through Shoot and a second bot with damage that names no attacker, then cuts
 * the phase timer so the round ends with HumansDead. Once the stored silver has risen to 302,
 * exactly one toast must have fired.
 */
using System.IO;
using System.Linq;
using ElteVan.Mimicry.Game.Levels;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Game.Phases;
using ElteVan.Mimicry.Objects.Weapons;
using ElteVan.Mimicry.User.PlayFab.Events;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using Opsive.UltimateCharacterController.Objects.CharacterAssist;
using UnityEngine;
using Xunit;

namespace Tests
{
    public partial class MatchTests
    {
        [Fact]
        public void G48_TheRoundsBatchWithAKillerlessKillCreditsTheDeathmatchKillAndItsToastFires()
        {
            StartHost();
            Host.Execute("click authMenu/guestButton");
            UntilShown("characterEditorMenu/saveButton [button]");
            OpenMatch(GameMode.Deathmatch, SceneType.PolarBase, 1, 4);
            UntilPhase(GamePhase.Tasks);
            var toasts = 0;
            var subscription = EventBus.Subscribe<PlayerRewarded>(_ => toasts++);
            Shoot(Object.FindObjectsOfType<WeaponHolder>().First(holder => holder.IsActiveWeapon).GetComponentInChildren<ItemPickupBase>());
            var bots = Spawn.GetBots();
            // No attacker is passed here, so this death has no killer.
            Host.Run(() => bots[1].Health.Damage(10000));

            Host.Run(() => SceneSingleton<ElteVan.Mimicry.Utility.Timer.TimerManager>.Instance.RestartTimer("DeathmatchPhase", 2));
            UntilFinished(FinishReason.HumansDead);
            Until(() => File.ReadAllText(Path.Combine(DataFolder, "playfab-store.json")).Contains("\"SL\":302"));
            // The subscription is dropped only after the store shows the round's reward, so every
            // toast raised up to then is counted.
            subscription.Unsubscribe();
            Assert.Equal(1, toasts);
        }
    }
}
