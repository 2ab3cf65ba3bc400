/*
 * Tests of the monster's attacks. Each test starts a match where the local player is the monster,
 * drives it through host calls and key presses, and polls with Until until the expected state
 * shows. TakeForm and Weapon are shared helpers. TakeForm presses the form key of the spawned
 * local character, so it must run after the match has reached its tasks phase.
 */
using System.Linq;
using ElteVan.Mimicry.Character.Abilities;
using ElteVan.Mimicry.Photon;
using Opsive.Shared.Inventory;
using Photon.Pun;
using UnityEngine;
using Xunit;

namespace Tests
{
    public partial class MonsterTests
    {
        [Fact]
        public void G40_StunnedMonsterDiesOnlyToTheKillWeaponAfterItsFall()
        {
            StartTasks();
            var bot = Spawn.GetBots()[0];
            TakeForm();
            // 1000 points is far above the 300 maximum, and the monster is expected to end up
            // stunned rather than dead.
            Host.Run(() => Monster.Health.Damage(1000));
            Until(() => Monster.IsStunned());
            Host.Run(() => bot.ItemController.AddItem(Weapon(bot, "pistol")));
            // The pistol has just been added, and a 50-point hit from the bot with it must leave
            // the stunned monster alive after 1 s.
            Host.Run(() => Monster.Health.Damage(50, Monster.Position, Vector3.forward, 0, bot.GameObject));
            Host.Wait(1);
            Assert.True(Monster.Health.IsAlive());

            Host.Run(() => bot.ItemController.AddItem(Weapon(bot, "flamethrower")));
            // Adding the flamethrower must make it the bot's active weapon, because the same
            // 50-point hit below is expected to kill only with it.
            Assert.Equal("flamethrower", bot.ItemController.GetActiveWeapon().ItemDefinition.name);
            Host.Run(() => Monster.Health.Damage(50, Monster.Position, Vector3.forward, 0, bot.GameObject));
            // Death is checked on the Photon player, and the killer must be the bot whose
            // GameObject was passed as the attacker.
            Until(() => !PhotonNetwork.LocalPlayer.IsAlive());
            Assert.Equal(bot.Id, Monster.Killer.Id);
        }

        [Fact]
        public void G40_StunLastsItsThirtySecondsLessHalfASecondPerSpeedUpPress()
        {
            StartTasks();
            TakeForm();
            Host.Run(() => Monster.Health.Damage(1000));
            // The speed-up presses only make sense once the Stunning ability is active, so the
            // test waits for it first.
            Until(() => Monster.CharacterLocomotion.IsAbilityTypeActive<Stunning>());
            for (var i = 0; i < 4; i++)
            {
                Host.Execute("press SpeedUpStunning");
            }
            // Four presses take 4 × 0.5 = 2 s off the 30 s stun, so it ends at 28 s. At 27.5 s
            // health is still below 300 with the regeneration slider shown, and at 28.5 s it is
            // full.
            Host.Wait(27.5f);
            Assert.True(Monster.Health.HealthAttribute.Value < 300);
            Assert.Contains("RegenerationProgress/generalSlider [slider", Host.Screen());
            Host.Wait(1);
            Assert.Equal(300, Monster.Health.HealthAttribute.Value);
        }

        [Fact]
        public void G40_MonsterKillsAHumanWithinReachInItsFormAndThenTakesItsLook()
        {
            StartTasks();
            var bot = Spawn.GetBots()[0];
            TakeForm();
            var place = new Vector3(50, 0, -50);
            // The monster faces forward at a fixed spot. The bot is first put 6 units in front of
            // it, out of the attack's reach, then 2 units in front, within it.
            Host.Run(() => Monster.GameObject.transform.SetPositionAndRotation(place, Quaternion.identity));
            Host.Run(() => bot.GameObject.transform.position = place + new Vector3(0, 0, 6));
            Host.Execute("press Fire1");
            Host.Wait(0.1f);
            Assert.True(bot.IsAlive());
            Host.Run(() => bot.GameObject.transform.position = place + new Vector3(0, 0, 2));
            Host.Execute("press Fire1");
            // The kill from the second press must land within 1 s.
            Until(() => !bot.IsAlive(), 1);
            Host.Execute("press HumanForm");
            Until(() => !Monster.IsMonsterForm());

            // The first press takes the victim's name and skin, and a second press after the
            // ability ends gives back the local player's own name.
            Host.Execute("press SkinChange");
            var skinChange = Monster.CharacterLocomotion.GetAbility<SkinChange>();
            Until(() => skinChange.CurrentName == bot.NickName);
            Assert.Same(bot.Info.Skin, skinChange.CurrentSkin);
            // Waiting for the first change to finish keeps the second press from landing while the
            // ability is still active.
            Until(() => !skinChange.IsActive, 1);
            Host.Execute("press SkinChange");
            Until(() => skinChange.CurrentName == PhotonNetwork.LocalPlayer.NickName, 1);
        }

        [Fact]
        public void G40_DeathmatchShowsMonsterTokensUpToItsCapAndATokenTurnsItsTakerIntoTheMonster()
        {
            StartMatch(ElteVan.Mimicry.Game.Modes.GameMode.Deathmatch, ElteVan.Mimicry.Game.Levels.SceneType.PolarBase);
            // Monster is the local character and can still be null when the tasks phase begins, so
            // both are awaited for up to 60 s.
            Until(() => PhotonNetwork.CurrentRoom.IsGamePhase(ElteVan.Mimicry.Game.Phases.GamePhase.Tasks) && Monster != null, 60);
            // Passing true includes inactive tokens, so the later counts see every token whether
            // shown or not.
            var tokens = Object.FindObjectsOfType<ElteVan.Mimicry.Objects.Interactive.MonsterTokenInteractable>(true);
            var token = Assert.Single(tokens, t => t.IsActive);
            // Standing on the token takes it: the token must hide within 1 s and the taker must
            // enter monster form.
            Host.Run(() => Monster.GameObject.transform.position = token.transform.position);
            Until(() => !token.IsActive, 1);
            Until(() => Monster.CharacterLocomotion.IsAbilityTypeActive<MonsterForm>());
            Until(() => Monster.IsMonsterForm());
            // Away from the bots, whose weapons would take the monster out of its form.
            Host.Run(() => Monster.GameObject.transform.position = new Vector3(100, 0, 150));

            // After 21 s exactly one token is active again. After another 20 s there is still only
            // one, which is the cap the test name refers to.
            Host.Wait(21);
            Assert.Single(tokens, t => t.IsActive);
            Host.Wait(20);
            Assert.Single(tokens, t => t.IsActive);
        }

        private static ItemDefinitionBase Weapon(ElteVan.Mimicry.Game.Spawn.SpawnedCharacter character, string name)
        {
            // Single throws unless exactly one item under the controller has that definition name.
            // Inactive items are searched too, so weapons that are not yet equipped are found.
            return character.ItemController.GetComponentsInChildren<Opsive.UltimateCharacterController.Items.Item>(true).Single(i => i.ItemDefinition.name == name).ItemDefinition;
        }

        private void TakeForm()
        {
            // Returns only once the local character reports monster form, so callers can act on
            // the form straight away.
            Host.Execute("press MonsterForm");
            Until(() => Monster.IsMonsterForm());
        }
    }
}
