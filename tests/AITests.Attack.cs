/*
 * Bot combat tests that share StartTasks and Spawn with the other part of this partial class. In
 * them a bot armed with a pistol starts its Use ability once the local player's monster form is
 * close. A bot placed near a weapon holder's pickup ends up with an active weapon. In a
 * deathmatch, a bot first takes a seen weapon and then aims at another bot that is kept in front
 * of it. Every scene change goes through Host.Run, and every check polls with Until under a time
 * limit.
 */
using System.Linq;
using ElteVan.Mimicry.Character.AI;
using ElteVan.Mimicry.Game.Levels;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Game.Phases;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Objects.Interactive;
using ElteVan.Mimicry.Objects.Weapons;
using ElteVan.Mimicry.Photon;
using Opsive.UltimateCharacterController.Character.Abilities.Items;
using Photon.Pun;
using UnityEngine;
using Xunit;

namespace Tests
{
    public partial class AITests
    {
        [Fact]
        public void G42_ArmedBotShootsTheMonsterInItsFormNearby()
        {
            var bot = StartTasks();
            var monster = Spawn.GetLocalCharacter();
            // The pistol definition is taken from the bot's own items by Weapon and added on the
            // host, because the bot starts unarmed.
            Host.Run(() => bot.ItemController.AddItem(Weapon(bot, "pistol")));
            Host.Execute("press MonsterForm");
            Until(() => monster.IsMonsterForm());
            // Places the bot 5 m along +z from the monster, close enough for it to be seen.
            Host.Run(() => bot.GameObject.transform.position = monster.Position + new Vector3(0, 0, 5));
            // Use becoming active stands for the shot, and it must happen within 5 s.
            Until(() => bot.CharacterLocomotion.IsAbilityTypeActive<Use>(), 5);
        }

        [Fact]
        public void G42_BotTakesAnItemItSees()
        {
            var bot = StartTasks();
            var holder = Object.FindObjectsOfType<WeaponHolder>().First();
            // The pickup is searched for only after ActivatePistol, among the holder's children.
            Host.Run(() => holder.ActivatePistol());
            var pickup = holder.GetComponentInChildren<PickupInteractable>();
            Host.Run(() => bot.GameObject.transform.position = pickup.transform.position + new Vector3(0, 0, 4));
            Until(() => bot.ItemController.GetActiveWeapon() != null, 10);
        }

        [Fact]
        public void G42_DeathmatchBotShootsASeenEnemyAndTakesASeenWeapon()
        {
            StartMatch(GameMode.Deathmatch, SceneType.PolarBase);
            Until(() => PhotonNetwork.CurrentRoom.IsGamePhase(GamePhase.Tasks) && Spawn.GetLocalCharacter() != null, 60);
            var bot = Spawn.GetBots()[0];
            var enemy = Spawn.GetBots()[1];
            // Takes the first pickup found across all weapon holders in the scene, so it does not
            // matter which holder carries one.
            var pickup = Object.FindObjectsOfType<WeaponHolder>().SelectMany(x => x.GetComponentsInChildren<PickupInteractable>()).First();
            Host.Run(() => bot.GameObject.transform.position = pickup.transform.position + new Vector3(0, 0, 4));
            Until(() => bot.ItemController.GetActiveWeapon() != null, 10);

            // The enemy stays 8 m ahead while the bot takes the rounds it sees beside the weapon, then is seen.
            Until(() =>
            {
                // The enemy is moved again on every poll because the bot keeps walking, which
                // keeps it 8 m ahead.
                Host.Run(() => enemy.GameObject.transform.position = bot.Position + new Vector3(0, 0, 8));
                return bot.CharacterLocomotion.IsAbilityTypeActive<Use>();
            }, 10);
            // Same demands that the brain's target is this exact enemy bot and not just any
            // character.
            Assert.Same(enemy, bot.GameObject.GetComponent<AIBrain>().Target);
        }

        private static Opsive.Shared.Inventory.ItemDefinitionBase Weapon(SpawnedCharacter character, string name)
        {
            // Includes inactive items; Single throws when no item, or more than one, has this
            // definition name.
            return character.ItemController.GetComponentsInChildren<Opsive.UltimateCharacterController.Items.Item>(true).Single(i => i.ItemDefinition.name == name).ItemDefinition;
        }
    }
}
