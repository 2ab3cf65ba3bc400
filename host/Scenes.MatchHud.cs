/*
 * Fills the character prefabs with weapon items and ammo, and builds most of the match HUD. That
 * covers the pause menu parts, quick commands, the minimap, the inventory, the mode monitors, the
 * task and message panels and the deathmatch panel. BuildMatchHud works on every ItemController
 * under Managers, which are the ones on the character prefabs, so each prefab gets the same
 * weapons. TaskHud runs before the deathmatch panel and HudIndicators, because the indicators move
 * its task panel and read its MessageLine prefab.
 */
using System.Linq;
using ElteVan.Mimicry.Character;
using ElteVan.Mimicry.Character.Monsters;
using ElteVan.Mimicry.Objects.Interactive;
using ElteVan.Mimicry.Objects.Weapons;
using ElteVan.Mimicry.UI.Game.Messages;
using ElteVan.Mimicry.UI.Game.Tasks;
using ElteVan.Mimicry.UI.Game.Character;
using ElteVan.Mimicry.UI.Game.Screens;
using Opsive.UltimateCharacterController.Inventory;
using Opsive.UltimateCharacterController.Items;
using Opsive.UltimateCharacterController.Objects.CharacterAssist;
using ElteVan.Mimicry.Game.Reports;
using ElteVan.Mimicry.UI.Menus.Components;
using ElteVan.Mimicry.UI;
using ElteVan.Mimicry.Game.Map;
using ElteVan.Mimicry.UI.Game.Inventory;
using ElteVan.Mimicry.UI.Game.Monitors;
using ElteVan.Mimicry.UI.Game.QuickCommands;
using ElteVan.Mimicry.UI.Menus;
using ElteVan.Mimicry.UI.Menus.Popups;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.User.Friends;
using ElteVan.Mimicry.Vibration;
using Photon.Pun;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// What the deathmatch and the match's HUD need on a map scene: the characters' weapon items
    /// and the HUD's panels.
    /// </summary>
    public static partial class Scenes
    {
        private static void BuildMatchHud(GameObject managers, GameObject level, GameObject canvas)
        {
            var prefabs = managers.transform.Find("Prefabs").gameObject;
            var weapons = abilityItems.Weapons;
            // The rounds drop as one stack, the aid kits and drinks one pickup each.
            var ammo = abilityItems.Rounds.Select(round => ((Opsive.Shared.Inventory.ItemDefinitionBase)round, false)).Append((abilityItems.AidKit, true)).Append((abilityItems.EnergyDrink, true))
                .Select(entry => new AmmoItem { itemDefinition = entry.Item1, dropPrefab = Pickup(prefabs, entry.Item1.name, entry.Item1, 1), usable = entry.Item2 }).ToArray();
            // A shot vibrates as its weapon hits: the pistol lightly, the rifle medium, the shotgun and the flamethrower heavily.
            var impacts = new[] { VibrationImpact.Light, VibrationImpact.Heavy, VibrationImpact.Heavy, VibrationImpact.Medium };
            // Runs once per character prefab, and all of them share the same ammo array and drop
            // prefabs.
            foreach (var controller in managers.GetComponentsInChildren<ItemController>(true))
            {
                // weapons, impacts and Rounds are matched by index, so their orders must agree:
                // weapon i vibrates with impacts[i] and consumes Rounds[i].
                Set(controller, "weaponsImpact", weapons.Select((weapon, i) => new ItemDefinitionImpact { ItemDefinition = weapon, VibrationImpact = impacts[i] }).ToArray());
                Set(controller, "ammo", ammo);
                Set(controller, "messageFullInventory", new I2.Loc.LocalizedString { mTerm = "Messages/fullInventory" });
                for (var i = 0; i < weapons.Length; i++)
                {
                    var weapon = weapons[i];
                    var item = Child(controller.gameObject, weapon.name).AddComponent<Item>();
                    item.ItemDefinition = weapon;
                    var gun = item.gameObject.AddComponent<Opsive.UltimateCharacterController.Items.Actions.ShootableWeapon>();
                    gun.ConsumableItemDefinition = abilityItems.Rounds[i];
                    // Each gun starts with a full clip of twelve.
                    gun.ClipSize = 12;
                    Set(gun, "m_ClipRemaining", 12);
                    // Shots hit the Characters layers plus the single bit shifted in for the
                    // RemoteCharacter layer.
                    gun.ImpactLayers = Characters | 1 << Opsive.UltimateCharacterController.Game.LayerManager.RemoteCharacter;
                    // Only the rifle gets the Bullet projectile; every other gun gets none.
                    gun.Projectile = weapon.name == "rifle" ? Bullet(prefabs) : null;
                    // A rifle's speed: 1.7 m a frame, less than the bullet's trigger and a breakable's width together.
                    Set(gun, "m_ProjectileFireVelocityMagnitude", 100f);
                    item.Icon = new Sprite { name = weapon.name };
                    WeaponParts(item, ElteVan.Mimicry.Character.Weapons.WeaponType.Shootable, gun.DamageAmount, gun.ImpactLayers);
                    // Only the flamethrower also gets fire parts on its controller.
                    if (weapon == abilityItems.Flamethrower)
                    {
                        FireParts(controller, item);
                    }
                }
            }
            Child(managers, nameof(FriendsManager)).AddComponent<FriendsManager>();
            // The pause menu is read through the GameMenuConfig added in BuildMap and gets nine
            // player cells, playerCell0 to playerCell8.
            var pause = Get<PauseMenu>(canvas.GetComponentInChildren<GameMenuConfig>(true), "pauseMenu");
            Set(pause, "playerCells", Enumerable.Range(0, 9).Select(i => Child(pause.gameObject, "playerCell" + i).AddComponent<PauseMenuPlayerCell>()).ToArray());
            // The leave confirmation and the report alert start hidden; the report offers only
            // Inactivity and Abuse as reasons.
            Get<Confirmation>(pause, "leaveConfirmation").gameObject.SetActive(false);
            var report = Get<ReportAlert>(pause, "reportAlert");
            report.gameObject.SetActive(false);
            report.gameObject.AddComponent<Alert>();
            Set(report, "reasonOptions", new[] { ReportReason.Inactivity, ReportReason.Abuse }.Select(reason =>
            {
                var option = Child(report.gameObject, reason + "Option").AddComponent<ReportReasonOption>();
                option.reason = reason;
                return option;
            }).ToArray());
            var list = Get<QuickCommandsList>(Child(canvas, "QuickCommands").AddComponent<QuickCommandsController>(), "quickCommandsList");
            // The preset buttons, keys 1 to 4 while the list shows.
            var presets = new[] { "help", "followMe", "monsterHere", "thanks" };
            // Each preset's key is KeyCode.Alpha1 plus its index, so monsterHere, at index 2, is
            // sent with Alpha3.
            for (var i = 0; i < presets.Length; i++)
            {
                var preset = Child(list.gameObject, presets[i]);
                preset.AddComponent<UnityEngine.UI.Button>();
                preset.AddComponent<TMPro.TextMeshProUGUI>();
                // Each label's term is "QuickCommands/" followed by the preset's name.
                preset.AddComponent<I2.Loc.Localize>().Term = "QuickCommands/" + presets[i];
                Set(preset.AddComponent<QuickCommand>(), "keyCodeSend", KeyCode.Alpha1 + i);
            }
            Child(canvas, nameof(PlayerName)).AddComponent<TMPro.TextMeshProUGUI>().gameObject.AddComponent<PlayerName>();
            var sender = managers.GetComponentInChildren<QuickCommandSender>(true);
            // The sender gets a sendingRadius of 10 and two panels, mobile and Steam, each stored
            // under the field that matches its child's name and timed like the other messages.
            Set(sender, "sendingRadius", 10f);
            foreach (var field in new[] { "quickCommandsPanelMobile", "quickCommandsPanelSteam" })
            {
                var commands = Child(canvas, field).AddComponent<QuickCommandsPanel>();
                Set(commands, "showTime", 4f);
                Set(commands, "hideDuration", 1f);
                Set(sender, field, commands);
            }
            // The MinimapController goes under Level, where the NoFog loop below and HudIndicators
            // look for it.
            Child(level, nameof(MinimapController)).AddComponent<MinimapController>();
            // The minimap's cameras draw the level from above without its fog.
            foreach (var camera in new[] { "mapCamera", "mapCameraForMonitor" })
            {
                Get<Camera>(level.GetComponentInChildren<MinimapController>(true), camera).gameObject.AddComponent<NoFog>();
            }
            var inventory = Child(canvas, "Inventory");
            inventory.AddComponent<AudioSource>();
            var items = Child(prefabs, "InventoryItems");
            // One inventory item per weapon, kept under the inactive Prefabs, then four cells,
            // cell0 to cell3.
            Set(inventory.AddComponent<InventoryController>(), "items", weapons.Select(weapon =>
            {
                var item = Child(items, weapon.name);
                item.AddComponent<InventoryIcon>();
                var inventoryItem = item.AddComponent<InventoryItem>();
                Set(inventoryItem, "itemDefinition", weapon);
                return inventoryItem;
            }).ToArray());
            Set(inventory.GetComponent<InventoryController>(), "cells", Enumerable.Range(0, 4).Select(i => Child(inventory, "cell" + i).AddComponent<InventoryCell>()).ToArray());
            Child(canvas, nameof(DeathmatchMonitor)).AddComponent<DeathmatchMonitor>();
            Set(Child(canvas, nameof(ClassicMonitor)).AddComponent<ClassicMonitor>(), "delay", 3f);
            Child(canvas, nameof(EscapeMonitor)).AddComponent<EscapeMonitor>();
            var sabotage = Child(canvas, nameof(SabotageMonitor)).AddComponent<SabotageMonitor>();
            // The sabotage timer text moves into the monitor's panel and keeps its local layout.
            Get<TMPro.TMP_Text>(sabotage, "timerText").transform.SetParent(Get<GameObject>(sabotage, "panel").transform, false);
            Child(canvas, nameof(MonsterFlashMonitor)).AddComponent<UnityEngine.UI.Image>().gameObject.AddComponent<MonsterFlashMonitor>();
            Child(canvas, nameof(BoostFlashMonitor)).AddComponent<UnityEngine.UI.Image>().gameObject.AddComponent<BoostFlashMonitor>();
            Child(canvas, nameof(FreezingFlashMonitor)).AddComponent<FreezingFlashMonitor>();
            Child(canvas, nameof(Notification)).AddComponent<Notification>();
            Child(canvas, nameof(DefaultAlert)).AddComponent<DefaultAlert>().gameObject.SetActive(false);

            TaskHud(prefabs, canvas);
            // The deathmatch panel's kill and suicide prefabs start hidden and get the same
            // four-second show and one-second hide as Timed gives.
            var panel = Child(canvas, nameof(DeathmatchPanel)).AddComponent<DeathmatchPanel>();
            foreach (var message in new[] { "killMessagePrefab", "suicideMessagePrefab" }.Select(field => Get<SpecialMessageInfo>(panel, field)))
            {
                message.gameObject.SetActive(false);
                Set(message, "showTime", 4f);
                Set(message, "hideDuration", 1f);
            }
            // HudIndicators runs last because it uses the task panel, inventory cells and
            // MessageLine prefab built above.
            HudIndicators(managers, level, canvas);
        }

        /// <summary>
        /// The task list, the team's progress row, the common message line and the reward toast,
        /// with their rows' prefabs; the victory screen's winner and reason terms.
        /// </summary>
        private static void TaskHud(GameObject prefabs, GameObject canvas)
        {
            // The TaskManager is found through the parent of Prefabs, which is the Managers root.
            var tasks = prefabs.transform.parent.GetComponentInChildren<ElteVan.Mimicry.Game.Tasks.TaskManager>(true);
            var names = new[] { "default", "processing", "completed", "escape", "monster", "sabotage", "fake" };
            for (var i = 0; i < names.Length; i++)
            {
                // Bits 0, 1 and 2 of the index give red, green and blue. So default, at 0, is
                // black, escape, at 3, is (1, 1, 0) yellow, and fake, at 6, is (0, 1, 1) cyan.
                Set(tasks, names[i] + "TaskColor", new Color(i & 1, i >> 1 & 1, i >> 2 & 1, 1));
            }
            foreach (var term in new[] { "monsterTask", "monsterEscapeTask", "lootTask", "sabotageTask", "hatchTask", "gateTask" })
            {
                // Each task term is "Tasks/" followed by the field's name.
                Set(tasks, term, new I2.Loc.LocalizedString { mTerm = "Tasks/" + term });
            }
            var line = Child(prefabs, "TaskLine");
            // The task line's TaskInfo is given the line's own text and Localize components rather
            // than new ones.
            var task = line.AddComponent<ElteVan.Mimicry.UI.Game.Tasks.TaskInfo>();
            Set(task, "textMesh", line.GetComponent<TMPro.TextMeshProUGUI>());
            Set(task, "localize", line.GetComponent<I2.Loc.Localize>());
            var panel = Child(canvas, nameof(TaskPanel)).AddComponent<TaskPanel>();
            Set(panel, "taskInfoPrefab", task);
            Set(panel, "fakeTasksPrefab", Child(prefabs, "FakeTasks"));
            var progress = Child(canvas, nameof(CommonProgressPanel));
            progress.AddComponent<UnityEngine.UI.Image>();
            Set(progress.AddComponent<CommonProgressPanel>(), "commonProgressItemPrefab", Child(prefabs, "ProgressItem").AddComponent<UnityEngine.UI.Image>());
            // The MessageLine prefab serves the common message panel here and the main message
            // panel in Banners later.
            var message = Child(prefabs, "MessageLine");
            var info = message.AddComponent<MessageInfo>();
            Set(info, "textMesh", message.AddComponent<TMPro.TextMeshProUGUI>());
            message.AddComponent<I2.Loc.Localize>();
            Set(info, "showTime", 4f);
            Set(info, "hideDuration", 1f);
            Set(Child(canvas, nameof(CommonMessagePanel)).AddComponent<CommonMessagePanel>(), "messageInfoPrefab", info);
            Set(Child(canvas, nameof(RewardPanel)).AddComponent<RewardPanel>(), "delay", 3f);
            var victory = canvas.GetComponentInChildren<VictoryScreen>(true);
            // The victory terms take the "Victory/" prefix; below, the end round screen shows for
            // 3 and its terms take "EndRound/".
            foreach (var term in new[] { "winHuman", "winMonster", "humansDeadString", "monstersDeadString", "humansEscapedString", "sabotageCompletedString" })
            {
                Set(victory, term, new I2.Loc.LocalizedString { mTerm = "Victory/" + term });
            }
            var end = canvas.GetComponentInChildren<EndRoundScreen>(true);
            Set(end, "showTime", 3);
            foreach (var term in new[] { "deathTextHuman", "deathTextMonster", "deathTextSuicide", "deathTextExecute", "escaped" })
            {
                Set(end, term, new I2.Loc.LocalizedString { mTerm = "EndRound/" + term });
            }
            // Both statistics screens, classic and deathmatch, start with the new chest's full
            // panel hidden.
            foreach (var statistics in canvas.GetComponentsInChildren<StatisticsScreen>(true))
            {
                Get<NewGameChest>(statistics, "newChest").fullPanel.SetActive(false);
            }
        }
    }
}
