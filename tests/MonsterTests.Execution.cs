/*
 * Execution tests. A match is opened with named remote players, and OthersLoad must run before
 * Spawn.GetCharacter so that their characters exist. The test then acts for those players through
 * host calls and checks the confirmation screen, the executed flags, the execution effect and the
 * health that the execution takes.
 */
using System.Linq;
using ElteVan.Mimicry.Character;
using ElteVan.Mimicry.Game.Levels;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Game.Phases;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.User.RemoteConfig;
using ElteVan.Mimicry.Utility;
using Photon.Pun;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Executions between human players: the other clients are players in the room whose
    /// messages the test sends in their name.
    /// </summary>
    public partial class MonsterTests
    {
        [Fact]
        public void G40_HumanKilledByAHumanPlayerConfirmsItsKillersExecution()
        {
            StartMatch(GameMode.Default, SceneType.PolarBase, 3, 2, "Killer", "Monster");
            OthersLoad();
            var killer = PhotonNetwork.CurrentRoom.GetPlayer(2);
            Host.Run(() =>
            {
                // The kill count and the configured limit are both set to 3, so the killer is
                // already at the limit when it kills the local player.
                killer.SetHumanHumanKillCount(3);
                SceneSingleton<RemoteConfigManager>.Instance.CurrentConfig.maxHumanKill = 3;
            });
            var me = Spawn.GetLocalCharacter();
            var killerCharacter = Spawn.GetCharacter(killer);
            Assert.False(PhotonNetwork.LocalPlayer.IsMonster());

            // Passing the killer's GameObject as the attacker makes that player the one whose
            // execution is offered on the confirmation screen.
            Host.Run(() => me.Health.Damage(1000, me.Position, Vector3.forward, 0, killerCharacter.GameObject));
            UntilShown("ExecuteConfirmationHandler/confirmationSteam/confirmButton [button]", 30);
            Host.Execute("click ExecuteConfirmationHandler/confirmationSteam/confirmButton");

            // IsExecuted also reports the executioner, which must be the local player who
            // confirmed.
            Until(() => killer.IsExecuted(out var executioner) && executioner.IsLocal);
            // Reads the handler's executionEffect field by name and expects its object to be
            // switched on by the execution.
            var effect = global::Host.Scenes.Get<ParticleSystem>(killerCharacter.GameObject.GetComponent<ExecutionHandler>(), "executionEffect");
            Assert.True(effect.gameObject.activeSelf);
            UntilShown("EndRoundScreen/message \"EndRound/deathTextHuman\"", 5);
        }

        [Fact]
        public void G40_ExecutedKillerLosesHalfItsHealthThenDies()
        {
            // Two levels of the human's hp bought in the upgrade menu: its health of 100 gets 5 % a level.
            StartHostWithSkill("hp", 2);
            OpenMatch(GameMode.Default, SceneType.PolarBase, 3, 2, "Victim", "Monster");
            OthersLoad();
            var victim = PhotonNetwork.CurrentRoom.GetPlayer(2);
            var me = Spawn.GetLocalCharacter();
            // The health attribute is kept so that MaxValue and Value are read live after the
            // execution.
            var health = me.Health.HealthAttribute;
            Assert.Equal(100 + 10, health.MaxValue);

            Host.Run(() => victim.Kill(me));
            Until(() => victim.GetKiller() == me);
            Host.Run(() => PhotonNetwork.LocalPlayer.Execute(victim));
            Until(() => health.Value < health.MaxValue, 5);
            // With a maximum of 110 the execution must take it to 110 / 2 = 55 at once. The
            // character is still alive then and must die within 3 more seconds.
            Assert.Equal(health.MaxValue / 2, health.Value);
            Assert.True(me.Health.IsAlive());
            Until(() => !me.Health.IsAlive(), 3);
            // Only the executed player's own character is hurt, not the other players' characters.
            var other = Spawn.GetCharacter(PhotonNetwork.PlayerListOthers.Last()).Health.HealthAttribute;
            Assert.Equal(other.MaxValue, other.Value);
        }
    }
}
