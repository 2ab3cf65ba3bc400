/*
 * Ability tests played out in a live match on the host. They cover crouch volume, the aid kit and
 * energy drink, inventory cells and their keys, the aid station and radio room, a bot's grab, suit
 * and radio, aim and aim assist, the name shown when looking at a remote character, and weapon
 * damage and ammo. Most tests enter through StartTasks with the local player as the monster. The
 * others use StartMatch with player names and OthersLoad. The Item helper finds definitions both
 * on the local character's items and inside the UseAidKit and UseEnergyDrink abilities. Results
 * are read from scene objects, from Host.Screen text and, through Host.Scenes.Get, from private
 * fields.
 */
using System.Linq;
using ElteVan.Mimicry.Character;
using ElteVan.Mimicry.Character.Abilities;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Game.Levels;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Game.Phases;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Game.Tasks;
using ElteVan.Mimicry.Objects.Interactive;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.User.Settings;
using ElteVan.Mimicry.Utility;
using Opsive.Shared.Inventory;
using Opsive.UltimateCharacterController.Character.Abilities;
using Photon.Pun;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class AbilityTests : EngineTest
    {
        private static SpawnManager Spawn => SceneSingleton<SpawnManager>.Instance;

        /// <summary>
        /// Fetched again on every access, so a respawned local character is still picked up.
        /// </summary>
        private static SpawnedCharacter Local => Spawn.GetLocalCharacter();

        [Fact]
        public void G41_CrouchQuietsTheFootstepsThroughStealth()
        {
            StartTasks();
            // The AudioSource on the Legs child carries the footsteps whose volume crouching
            // changes.
            var legs = Local.GameObject.transform.Find("Legs").GetComponent<AudioSource>();
            Host.Execute("press Crouch");
            Until(() => Local.CharacterLocomotion.IsAbilityTypeActive<Crouch>());
            // Crouching sets the volume to 0.2; standing up brings it back to 1.
            Assert.Equal(0.2f, legs.volume);
            // While crouched, the crouch button shows its standSprite, and it must switch within 1
            // s.
            Until(() => Object.FindObjectOfType<ElteVan.Mimicry.UI.Input.Buttons.CrouchButton>().GetComponent<UnityEngine.UI.Image>().sprite.name == "standSprite", 1);
            Host.Execute("press Crouch");
            Until(() => !Local.CharacterLocomotion.IsAbilityTypeActive<Crouch>(), 1);
            Assert.Equal(1f, legs.volume);
        }

        [Fact]
        public void G41_AidKitHealsAfterItsDelayAndSpendsTheKitWhileTheEnergyDrinkBoostsTheSpeed()
        {
            StartTasks();
            var health = Local.Health.HealthAttribute;
            Host.Run(() => Local.ItemController.AddItem(Item("AidKit")));
            Host.Execute("press UseAidKit");
            // At full health, pressing the aid kit key does not start the ability.
            Assert.False(Local.CharacterLocomotion.IsAbilityTypeActive<UseAidKit>());

            // 100 damage leaves 200 health, which the bar shows red at slider 0.666…, consistent
            // with a maximum of 300.
            Host.Run(() => Local.Health.Damage(100));
            Assert.Equal(Color.red, global::Host.GameHost.Find("HealthBar/Fill").GetComponent<UnityEngine.UI.Image>().color);
            Assert.Contains("HealthBar [slider 0.666", Host.Screen());
            Host.Run(() => Local.ItemController.AddItem(Item("EnergyDrink")));
            Host.Execute("press UseAidKit");
            // Both items are used at the same moment, so both timings are measured from here.
            Host.Execute("press UseEnergyDrink");
            var speed = Local.CharacterLocomotion.GetAbility<SpeedChange>();
            var normal = speed.SpeedChangeMultiplier;
            var boostFlash = Object.FindObjectOfType<ElteVan.Mimicry.UI.Game.Monitors.BoostFlashMonitor>().GetComponent<UnityEngine.UI.Image>();
            Host.Wait(1.5f);
            // 1.5 s later the speed is 1.5 times normal (to 3 decimals) and the flash is on, but
            // the heal has not landed yet.
            Assert.Equal(normal * 1.5f, speed.SpeedChangeMultiplier, 3);
            Assert.True(boostFlash.enabled);
            Assert.Equal(200, health.Value);
            Host.Wait(1);
            // By 2.5 s the kit has added 50, from 200 to 250, and it has been taken from the
            // inventory.
            Assert.Equal(250, health.Value);
            Assert.False(Local.ItemController.HasItem(Item("AidKit")));
            Host.Wait(5);
            // At 7.5 s the boost and its flash are both gone.
            Assert.Equal(normal, speed.SpeedChangeMultiplier, 3);
            Assert.False(boostFlash.enabled);
        }

        [Fact]
        public void G41_InventoryShowsThePickedUpAidKitAndDrinkAndTheirKeysUseThem()
        {
            StartMatch(GameMode.Default, SceneType.PolarBase, 3, 2, "Monster");
            OthersLoad();
            // The damage makes the aid kit usable, since at full health its ability does not
            // start.
            Host.Run(() => Local.Health.Damage(50));
            InteractAt(GameObject.Find("AidKitPickup").transform);
            InteractAt(GameObject.Find("EnergyDrinkPickup").transform);
            // Each picked-up item shows a count of 1/3 in its inventory cell.
            Assert.Contains("Inventory/Cell0/countText \"1/3\"", Host.Screen());
            Assert.Contains("Inventory/Cell1/countText \"1/3\"", Host.Screen());
            Assert.Contains("Controls/useAidKitButton/countText \"1\"", Host.Screen());
            // UseItem1 uses the first cell and UseItem2 the second; the asserts tie them to the
            // aid kit and the drink.
            Host.Execute("press UseItem1");
            Until(() => Local.CharacterLocomotion.IsAbilityTypeActive<UseAidKit>());
            // The cell's UsableBackground fill grows above 0 while the kit is in use.
            Until(() => global::Host.GameHost.Find("Cell0/UsableBackground").GetComponent<UnityEngine.UI.Image>().fillAmount > 0, 1);
            Host.Execute("press UseItem2");
            Until(() => Local.CharacterLocomotion.IsAbilityTypeActive<UseEnergyDrink>());
        }

        [Fact]
        public void G41_AidStationHoldsTheHumanStillAndHealsItToFullAndTheRadioRoomStartsItsRadio()
        {
            StartMatch(GameMode.Default, SceneType.PolarBase, 3, 2, "Monster");
            OthersLoad();
            Host.Run(() => Local.Health.Damage(60));
            InteractAt(Object.FindObjectOfType<AidKit>());
            // The aid station holds the human in place with StopMovement within 1 s.
            Until(() => Local.CharacterLocomotion.IsAbilityTypeActive<StopMovement>(), 1);
            Host.Wait(3.5f);
            // After 3.5 s the 60 lost points are back to the maximum and the hold has been
            // released.
            Assert.Equal(Local.Health.HealthAttribute.MaxValue, Local.Health.HealthAttribute.Value);
            Assert.False(Local.CharacterLocomotion.IsAbilityTypeActive<StopMovement>());

            // Moves the character through locomotion rather than its transform.
            Host.Run(() => Local.CharacterLocomotion.SetPosition(GameObject.Find("RadioRoom").transform.position));
            Until(() => Local.CharacterLocomotion.IsAbilityTypeActive<RadioVoice>(), 1);
            // The radio panel's private icon image is switched on together with RadioVoice.
            Assert.True(global::Host.Scenes.Get<UnityEngine.UI.Image>(Object.FindObjectOfType<ElteVan.Mimicry.UI.Game.Character.RadioPanel>(), "icon").enabled);
        }

        [Fact]
        public void G41_BotCarryingABoxGrabsItFasterAndWearsTheSuitAndRadioOnTheSpacewalk()
        {
            StartTasks();
            var bot = Spawn.GetBots()[0];
            var speed = bot.CharacterLocomotion.GetAbility<SpeedChange>();
            var normal = speed.SpeedChangeMultiplier;
            // The item used by the first task info serves as the box.
            var box = SceneSingleton<TaskManager>.Instance.Infos[0].itemUsed;
            Host.Run(() => bot.ItemController.AddItem(box));
            // Grab starts as soon as the item is added, with no wait, and the speed becomes 1.2
            // times normal.
            Assert.True(bot.CharacterLocomotion.IsAbilityTypeActive<Grab>());
            Assert.Equal(normal * 1.2f, speed.SpeedChangeMultiplier, 3);
            // Removing the box reverses both the grab and the speed change.
            Host.Run(() => bot.ItemController.RemoveItem(box));
            Assert.False(bot.CharacterLocomotion.IsAbilityTypeActive<Grab>());
            Assert.Equal(normal, speed.SpeedChangeMultiplier, 3);

            var speaker = bot.GameObject.GetComponentInChildren<AudioSource>();
            // The host's wardrobe has no suit piece, so the suit the bot is given shows in the log.
            var log = Log(() => bot.CharacterLocomotion.GetAbility<Spacewalk>().StartAbility());
            Host.Run(() => bot.CharacterLocomotion.GetAbility<RadioVoice>().StartAbility());
            Assert.Contains("SkinController: Skins: SpaceSuit", log);
            // Radio voice makes the bot's speaker fully 2D with spatialBlend 0; stopping it
            // restores full 3D with 1.
            Assert.Equal(0f, speaker.spatialBlend);
            Host.Run(() => bot.CharacterLocomotion.GetAbility<RadioVoice>().StopAbility());
            Assert.Equal(1f, speaker.spatialBlend);
        }

        [Fact]
        public void G41_AimOnlyWithAWeaponAndTheCameraAssistsTheAimAsTheSettingSays()
        {
            StartTasks();
            var aim = Local.CharacterLocomotion.GetAbility<ElteVan.Mimicry.Character.Abilities.Aim>();
            Host.Execute("press Fire2");
            // Fire2 does not start aiming while no weapon is held.
            Assert.False(aim.IsActive);
            Host.Run(() => Local.ItemController.AddItem(Item("pistol")));
            Host.Execute("press Fire2");
            Until(() => aim.IsActive);
            // Once a pistol is held, the aim starts and then ends on its own within 1 s.
            Until(() => !aim.IsActive, 1);

            var assist = Object.FindObjectOfType<Opsive.UltimateCharacterController.Camera.AimAssist>();
            Assert.Equal(SettingsManager.Instance.AutoAim, assist.AssistAim);
            // Flipping the setting must flip AssistAim with it, so the assist follows the setting
            // both ways.
            Host.Run(() => SettingsManager.Instance.AutoAim = !assist.AssistAim);
            Assert.Equal(SettingsManager.Instance.AutoAim, assist.AssistAim);
        }

        [Fact]
        public void G41_LookingAtARemoteCharacterShowsItsNameUntilTheLookTurnsAway()
        {
            // The second name, Other, belongs to actor 2, which is read back with GetPlayer(2).
            StartMatch(GameMode.Default, SceneType.PolarBase, 3, 2, "Other", "Monster");
            OthersLoad();
            var other = Spawn.GetCharacter(PhotonNetwork.CurrentRoom.GetPlayer(2));
            var lookAt = Local.CharacterLocomotion.GetAbility<LookAtRemoteCharacter>();
            var name = global::Host.Scenes.Get<TMPro.TMP_Text>(other.GameObject.GetComponentInChildren<ElteVan.Mimicry.UI.Game.Character.PlayerInfo>(), "nameText");
            Host.Run(() =>
            {
                // The local character faces +z at (40, 0, -40), and the other stands 3 m ahead at
                // z = -37.
                Local.GameObject.transform.SetPositionAndRotation(new Vector3(40, 0, -40), Quaternion.identity);
                other.GameObject.transform.position = new Vector3(40, 0, -37);
            });
            Until(() => lookAt.IsActive, 2);
            Assert.Equal(other.PhotonView, lookAt.RemoteCharacter);
            Until(() => name.text == "Other", 2);
            Assert.Equal(1f, name.color.a);

            // Turning 180° looks away from the other character.
            Host.Run(() => Local.GameObject.transform.rotation = Quaternion.Euler(0, 180, 0));
            Until(() => !lookAt.IsActive, 2);
            Host.Wait(2.7f);
            // The name text fades out to alpha 0 within 2.7 s after the look ends.
            Assert.True(name.color.a <= 0);
        }

        [Fact]
        public void G41_ShotFromTheActiveWeaponTakesItsDamageFromTheCharacterAhead()
        {
            // A level of the human's spread bought in the upgrade menu: its guns' spread of 1 gets 5 % less.
            StartHostWithSkill("spread", 1);
            OpenMatch(GameMode.Default, SceneType.PolarBase, 3, 2, "Monster");
            OthersLoad();
            var bot = Spawn.GetBots()[0];
            Host.Run(() =>
            {
                Local.ItemController.AddItem(Item("pistol"));
                // The shooter stands at the origin facing +z, with the bot 3 m straight ahead.
                Local.GameObject.transform.SetPositionAndRotation(Vector3.zero, Quaternion.identity);
                bot.GameObject.transform.position = new Vector3(0, 0, 3);
            });
            var bullets = Local.ItemController.GetWeaponBullets();
            var gun = Local.ItemController.GetActiveWeapon().GetComponent<Opsive.UltimateCharacterController.Items.Actions.ShootableWeapon>();
            Assert.Equal(0.95f, gun.Spread);
            var damage = gun.DamageAmount;
            var health = bot.Health.HealthAttribute;
            var before = health.Value;

            Host.Execute("press Fire1");
            Until(() => health.Value < before, 2);
            // A single shot costs the bot exactly one DamageAmount and the shooter exactly one
            // bullet.
            Assert.Equal(before - damage, health.Value);
            Assert.Equal(bullets - 1, Local.ItemController.GetWeaponBullets());
        }

        /// <summary>
        /// The aid kit and drink definitions are also read from the private itemDefinition field of
        /// their abilities. Other abilities give null and are filtered out. First throws if no
        /// definition has the name.
        /// </summary>
        private static ItemDefinitionBase Item(string name) => Local.ItemController.GetComponentsInChildren<Opsive.UltimateCharacterController.Items.Item>(true).Select(i => i.ItemDefinition)
            .Concat(Local.CharacterLocomotion.GetAbilities<Ability>().Select(a => a switch { UseAidKit or UseEnergyDrink => global::Host.Scenes.Get<ItemDefinitionBase>(a, "itemDefinition"), _ => null }))
            .First(d => d != null && d.name == name);

        /// <summary>
        /// The same start as in the AI tests, but it returns no bot.
        /// </summary>
        private void StartTasks()
        {
            StartMatch(GameMode.Default, SceneType.PolarBase);
            Until(() => PhotonNetwork.CurrentRoom != null && PhotonNetwork.CurrentRoom.IsGamePhase(GamePhase.Tasks), 60);
            Until(() => PhotonNetwork.LocalPlayer.IsMonster() && SceneSingleton<TaskManager>.Instance.Tasks.Length > 0);
        }
    }
}
