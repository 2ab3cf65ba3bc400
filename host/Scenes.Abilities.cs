/*
 * Gives human characters and the level their ability-related parts: abilities with settings,
 * monster tokens and aim assist, the inventory panel, an aid station and item pickups. Private
 * fields are set by name through Set. HumanAbilities builds the item definitions once into
 * abilityItems, and InventoryUI, AidStation and BrainAttack read them from there, so
 * HumanAbilities must run before all of them.
 */
using System.Linq;
using ElteVan.Mimicry.Character;
using ElteVan.Mimicry.Character.Abilities;
using ElteVan.Mimicry.Character.Monsters;
using ElteVan.Mimicry.Objects.Interactive;
using ElteVan.Mimicry.UI.Game.Character;
using ElteVan.Mimicry.UI.Game.Inventory;
using ElteVan.Mimicry.Vibration;
using Opsive.UltimateCharacterController.Character;
using Opsive.UltimateCharacterController.Character.Abilities;
using Opsive.UltimateCharacterController.Items;
using Photon.Pun;
using UnityEngine;
using UnityEngine.Audio;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Shared between calls, so every character, inventory template, pickup and bot refers to
        /// the same item definition objects.
        /// </summary>
        private static Data.AbilityItems abilityItems;

        /// <summary>
        /// The human abilities with their items: crouch and stealth, aid kit, energy drink, grab, spacewalk,
        /// radio voice, skin change, aim and equip, and the weapon that kills a stunned monster.
        /// </summary>
        private static void HumanAbilities(GameObject character)
        {
            // Rebuilt when it is absent or when its AidKit reads as null, so the cache never hands
            // out a set without an aid kit.
            if (abilityItems == null || abilityItems.AidKit == null)
            {
                abilityItems = new Data.AbilityItems();
            }
            var items = abilityItems;
            var legs = Child(character, "Legs");
            legs.AddComponent<AudioSource>();
            Child(character, "PlayerInfo").AddComponent<PlayerInfo>();
            // The Set calls below pick abilities by index (1 Stealth, 2 UseAidKit, 3
            // UseEnergyDrink, 4 Grab, 5 Spacewalk, 6 RadioVoice), so reordering this array sends
            // settings to the wrong ability.
            var abilities = new Ability[]
            {
                new Crouch(), new Stealth(), new UseAidKit(), new UseEnergyDrink(), new Grab(), new Spacewalk(), new RadioVoice(),
                new SkinChange(), new ElteVan.Mimicry.Character.Abilities.Aim(), new ElteVan.Mimicry.Character.Abilities.EquipUnequip()
            };
            Set(abilities[1], "legs", new[] { legs });
            Set(abilities[1], "volumeCrouch", 0.2f);
            Set(abilities[1], "volumeRun", 1f);
            Set(abilities[2], "itemDefinition", items.AidKit);
            Set(abilities[2], "delay", 2f);
            Set(abilities[2], "healthAmount", 50f);
            Set(abilities[2], "indicatorColor", Color.red);
            Set(abilities[3], "itemDefinition", items.EnergyDrink);
            Set(abilities[3], "delay", 1f);
            Set(abilities[3], "boostMultiplier", 1.5f);
            Set(abilities[3], "boostDuration", 5f);
            Set(abilities[3], "indicatorColor", new Color(1f, 0.8f, 0f, 1f));
            Set(abilities[4], "boostMultiplier", 1.2f);
            Set(abilities[5], "defaultSuit", items.Suit);
            Set(abilities[5], "premiumSuit", items.PremiumSuit);
            // Takes the first AudioSource on the character or its children, inactive ones
            // included; the Legs source added above ensures that one exists.
            Set(abilities[6], "speaker", character.GetComponentInChildren<AudioSource>(true));
            Set(abilities[6], "radioMixerGroup", new AudioMixerGroup());
            var locomotion = character.GetComponent<UltimateCharacterLocomotion>();
            // Appended after the character's existing abilities rather than replacing them.
            locomotion.Abilities = locomotion.Abilities.Concat(abilities).ToArray();

            character.AddComponent<Opsive.UltimateCharacterController.Inventory.ItemSetManager>();
            var controller = character.GetComponent<ItemController>();
            Set(controller, "maxUsableCount", 3);
            // This is the same Flamethrower definition object that the bots' attack decisions
            // receive.
            Set(character.GetComponent<MimicryHealth>(), "weaponToKillMonster", items.Flamethrower);
        }

        /// <summary>
        /// The camera's aim assist, and the deathmatch's hidden monster tokens; each turns the human that takes it into a monster.
        /// </summary>
        private static void MonsterTokens(GameObject managers, GameObject level)
        {
            var tokens = Child(level, "MonsterTokens");
            // Creates three inactive tokens in a row at x = -20, -25 and -30 with z = -20, each
            // with a network view, a trigger sphere and the interactable that takes it.
            for (var i = 0; i < 3; i++)
            {
                var token = Child(tokens, "Token" + i);
                token.transform.position = new Vector3(-20 - 5 * i, 0, -20);
                token.SetActive(false);
                token.AddComponent<PhotonView>();
                Trigger<SphereCollider>(token);
                token.AddComponent<MonsterTokenInteractable>();
            }
            // The managers object must already have a CharacterCamera child; otherwise Find
            // returns null and .gameObject throws.
            var camera = managers.transform.Find("CharacterCamera").gameObject;
            camera.AddComponent<Opsive.UltimateCharacterController.Camera.AimAssist>();
            camera.AddComponent<ElteVan.Mimicry.Character.Camera.AutoAimController>();
            var manager = Child(managers, "MonsterTokenManager").AddComponent<MonsterTokenManager>();
            Set(manager, "parentTokens", tokens);
            // The manager's limit of two is one fewer than the three tokens made above.
            Set(manager, "maxTokensCount", 2);
        }

        /// <summary>
        /// The inventory panel: two cells for usable items on their own keys, two for the rest.
        /// </summary>
        private static void InventoryUI(GameObject canvas)
        {
            var panel = Child(canvas, "Inventory");
            panel.AddComponent<AudioSource>();
            var prefabs = Child(panel, "Items");
            // The item templates sit under an inactive object, so they exist for the controller
            // without showing in the scene.
            prefabs.SetActive(false);
            // Each template is named after its item definition, is marked usable and names the
            // ability that consumes it.
            var items = new[] { (abilityItems.AidKit, "UseAidKit"), (abilityItems.EnergyDrink, "UseEnergyDrink") }.Select(entry =>
            {
                var item = Child(prefabs, entry.Item1.name);
                item.AddComponent<InventoryIcon>();
                var component = item.AddComponent<InventoryItem>();
                Set(component, "itemDefinition", entry.Item1);
                Set(component, "usable", true);
                Set(component, "abilityName", entry.Item2);
                return component;
            }).ToArray();
            // Cells 0 and 1 are usable and cells 2 and 3 are not; cell i listens to action
            // UseItem(i+1), so the cells map to UseItem1 through UseItem4.
            var cells = Enumerable.Range(0, 4).Select(i =>
            {
                var cell = Child(panel, "Cell" + i).AddComponent<InventoryCell>();
                Set(cell, "usable", i < 2);
                Set(cell, "actionName", "UseItem" + (i + 1));
                return cell;
            }).ToArray();
            var controller = panel.AddComponent<InventoryController>();
            Set(controller, "items", items);
            Set(controller, "cells", cells);
            Set(controller, "weaponIcon", Child(panel, "Weapon").AddComponent<InventoryIcon>());
        }

        /// <summary>
        /// An aid station on the map, and an aid kit and an energy drink to pick up beside it.
        /// </summary>
        private static void AidStation(GameObject level)
        {
            var station = Child(level, "AidStation");
            station.transform.position = new Vector3(-20, 0, 0);
            station.AddComponent<PhotonView>();
            station.AddComponent<CapsuleCollider>();
            station.AddComponent<AidKit>();
            // The aid kit pickup lands at (-25, 0, 5) and the energy drink at (-25, 0, -5), five
            // units past the station. Each is named after its item plus Pickup and holds one.
            foreach (var (item, z) in new[] { (abilityItems.AidKit, 5), (abilityItems.EnergyDrink, -5) })
            {
                Pickup(level, item.name + "Pickup", item, 1).transform.position = new Vector3(-25, 0, z);
            }
        }

        /// <summary>
        /// A pickup that hands the amount of the item over on interaction and tells its count.
        /// </summary>
        private static GameObject Pickup(GameObject parent, string name, Opsive.Shared.Inventory.ItemDefinitionBase item, int amount)
        {
            var pickup = Child(parent, name);
            pickup.AddComponent<PhotonView>();
            pickup.AddComponent<Opsive.UltimateCharacterController.AddOns.Multiplayer.PhotonPun.Objects.PunItemPickup>()
                .SetItemDefinitionAmounts(new[] { new Opsive.UltimateCharacterController.Inventory.ItemDefinitionAmount(item, amount) });
            // showCount makes the interactable display the amount, and the trigger capsule is the
            // area a character must enter to interact.
            Set(pickup.AddComponent<PickupInteractable>(), "showCount", true);
            Trigger<CapsuleCollider>(pickup);
            return pickup;
        }
    }
}
