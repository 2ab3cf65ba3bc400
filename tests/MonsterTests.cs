/*
 * Monster tests on the polar base. StartTasks opens a default match and waits for the tasks phase
 * with the local player as the monster. After that, Monster gives the local character and Spawn
 * gives the bots. The tests drive abilities, AI, sabotage and doors through host runs, key presses
 * and polls, and read ability and manager state directly.
 */
using System.Linq;
using ElteVan.Mimicry.Character.Abilities;
using ElteVan.Mimicry.Character.AI;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Game.Levels;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Game.Phases;
using ElteVan.Mimicry.Game.Sabotage;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Game.Tasks;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.Utility;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using Opsive.UltimateCharacterController.Traits;
using Xunit;

namespace Tests
{
    public partial class MonsterTests : EngineTest
    {
        /// <summary>
        /// Both are read each time they are used, so they follow the SpawnManager and local
        /// character of the match that was just started.
        /// </summary>
        private static SpawnManager Spawn => SceneSingleton<SpawnManager>.Instance;

        private static SpawnedCharacter Monster => Spawn.GetLocalCharacter();

        [Fact]
        public void G40_MonsterTakesItsFormIsStunnedByDamageAndRisesWithFullHealth()
        {
            StartTasks();
            Assert.Equal(300, Monster.Health.HealthAttribute.MaxValue);
            Host.Execute("press MonsterForm");
            Until(() => Monster.IsMonsterForm());

            Host.Run(() => Monster.Health.Damage(1000));
            // After 1000 damage the health must sit between 0 and one point above its minimum, not
            // below it, so the monster is not killed.
            Assert.InRange(Monster.Health.HealthAttribute.Value, 0, Monster.Health.HealthAttribute.MinValue + 1);
            Until(() => Monster.CharacterLocomotion.GetAbility<Stunning>().IsActive && Monster.IsStunned());
            Assert.True(Monster.Health.IsAlive());
            // Regeneration back to the full 300 may take up to 30 s, and the stun must end within
            // 2 s after that.
            Until(() => Monster.Health.HealthAttribute.Value == 300, 30);
            Until(() => !Monster.CharacterLocomotion.GetAbility<Stunning>().IsActive && !Monster.IsStunned(), 2);
        }

        [Fact]
        public void G40_FreezingFillsInItsTimeThenHurtsAndThawsTwiceAsFast()
        {
            StartTasks();
            // Despite its name, bot here is the local character, that is the monster.
            var bot = Monster;
            var freezing = bot.CharacterLocomotion.GetAbility<Freezing>();
            Host.Run(() => freezing.Freeze());
            Host.Wait(2);
            // After 2 s the freezing value must lie between 40 and 60, and by 5 s it must be full.
            // By then health must have dropped below its maximum.
            Assert.InRange(freezing.FreezingCurrentValue, 40, 60);
            Host.Wait(3);
            Assert.Equal(freezing.FreezingMaxValue, freezing.FreezingCurrentValue);
            Assert.True(bot.Health.HealthAttribute.Value < bot.Health.HealthAttribute.MaxValue);

            // After Unfreeze the ability must be inactive within 2.2 s, less than the 5 s that
            // filling took.
            Host.Run(() => freezing.Unfreeze());
            Host.Wait(2.2f);
            Assert.False(freezing.IsActive);
        }

        [Fact]
        public void G42_BotPatrolsThenFleesFromTheMonsterInItsForm()
        {
            StartTasks();
            var bot = Spawn.GetBots()[0];
            var start = bot.Position;
            // Three seconds of patrol must move the bot away from where it spawned, with the
            // patrol action in progress.
            Host.Wait(3);
            Assert.NotEqual(start, bot.Position);
            Assert.Contains(bot.GameObject.GetComponentInChildren<AIBrain>().GetComponentsInChildren<ElteVan.Mimicry.Character.AI.Actions.AIActionMovePatrol>(), a => a.ActionInProgress);

            // Putting the monster 1 unit from the bot before taking the form gives the flee check
            // a known, short starting distance.
            Host.Run(() => Monster.GameObject.transform.position = bot.Position + new UnityEngine.Vector3(1, 0, 0));
            Host.Execute("press MonsterForm");
            Until(() => bot.GameObject.GetComponentInChildren<ElteVan.Mimicry.Character.AI.Actions.AIActionFleeFromMonster>().ActionInProgress);
            var distance = UnityEngine.Vector3.Distance(bot.Position, Monster.Position);
            Host.Wait(2);
            Assert.True(UnityEngine.Vector3.Distance(bot.Position, Monster.Position) > distance);

            // 10000 damage kills the bot. After a 0.1 s settle, its position must not change for 2
            // s and no AI action may be in progress.
            Host.Run(() => bot.Health.Damage(10000));
            Host.Wait(0.1f);
            var position = bot.Position;
            Host.Wait(2);
            Assert.Equal(position, bot.Position);
            Assert.DoesNotContain(bot.GameObject.GetComponentsInChildren<AIAction>(), action => action.ActionInProgress);
        }

        [Fact]
        public void G43_MonsterActivatesTheChargedSabotageAndTwoPanelsStopIt()
        {
            StartTasks();
            var sabotage = SceneSingleton<SabotageManager>.Instance;
            Assert.Equal(SabotageState.Charging, sabotage.State);
            Host.Execute("press Sabotage");
            // Pressing while the sabotage is charging changes nothing. After 61 s it must be
            // ready, with the indicator image full.
            Assert.Equal(SabotageState.Charging, sabotage.State);
            Host.Wait(61);
            Assert.Equal(SabotageState.Ready, sabotage.State);
            Assert.Equal(1f, UnityEngine.Object.FindObjectOfType<ElteVan.Mimicry.UI.Input.Buttons.SabotageIndicator>().GetComponent<UnityEngine.UI.Image>().fillAmount);
            Host.Execute("press Sabotage");
            Until(() => sabotage.State == SabotageState.Active);
            Assert.Contains("SpecialMessageController/SabotageStartMonster/textMesh", Host.Screen());
            Assert.All(sabotage.Points, point => Assert.Equal(SabotageDeactivationPointState.Disabled, point.State));
            var monitor = UnityEngine.Object.FindObjectOfType<ElteVan.Mimicry.UI.Game.Monitors.SabotageMonitor>();
            // The monitor's panel and timer are fields read by name, and the timer text must parse
            // as a whole number within 2 s.
            Until(() => global::Host.Scenes.Get<UnityEngine.GameObject>(monitor, "panel").activeSelf && int.TryParse(global::Host.Scenes.Get<TMPro.TMP_Text>(monitor, "timerText").text, out _), 2);

            var human = Spawn.GetBots()[0].GameObject;
            // The first panel moves every point to pending. The second panel stops the sabotage,
            // which goes back to charging with every point enabled.
            Host.Run(() => ((IInteractableTarget)sabotage.Points[0]).Interact(human));
            Assert.All(sabotage.Points, point => Assert.Equal(SabotageDeactivationPointState.Pending, point.State));
            Host.Run(() => ((IInteractableTarget)sabotage.Points[1]).Interact(human));
            Assert.Equal(SabotageState.Charging, sabotage.State);
            Assert.All(sabotage.Points, point => Assert.Equal(SabotageDeactivationPointState.Enabled, point.State));
        }

        [Fact]
        public void G44_HumanLocksTheDoorForItsSevenSeconds()
        {
            StartMatch(GameMode.Default, SceneType.PolarBase, 3, 2, "Monster");
            OthersLoad();
            var door = UnityEngine.Object.FindObjectOfType<ElteVan.Mimicry.Objects.Doors.DoorLock>();
            var trigger = door.GetComponentInChildren<ElteVan.Mimicry.Objects.Doors.SwitchTrigger>();
            InteractAt(door.GetComponentInChildren<ElteVan.Mimicry.Objects.Doors.DoorLockPanel>());
            // The lock disables the trigger. It must still be disabled at 6 s and enabled again by
            // 7.5 s, which brackets the seven seconds.
            Until(() => !trigger.enabled);
            Host.Wait(6);
            Assert.False(trigger.enabled);
            Host.Wait(1.5f);
            Assert.True(trigger.enabled);
        }

        private void StartTasks()
        {
            StartMatch(GameMode.Default, SceneType.PolarBase);
            // Waits up to 60 s for the tasks phase, then for the local monster role and a
            // non-empty task list, which every test here relies on.
            Until(() => PhotonNetwork.CurrentRoom != null && PhotonNetwork.CurrentRoom.IsGamePhase(GamePhase.Tasks), 60);
            Until(() => PhotonNetwork.LocalPlayer.IsMonster() && SceneSingleton<TaskManager>.Instance.Tasks.Length > 0);
        }
    }
}
