/*
 * Adds the HUD pieces that depend on what BuildMatchHud already made. It moves the existing task
 * panel into a sliding holder, sizes each inventory, gives usable inventory cells a fill, and puts
 * minimap icons on every character prefab under Managers. BuildMatchHud calls HudIndicators last,
 * so the task panel, inventory cells, controls and the MessageLine prefab already exist when it
 * runs. HealthBar and Banners build self-contained pieces. Timed gives message components the
 * shared four-second show time and one-second hide.
 */
using System;
using System.Linq;
using ElteVan.Mimicry.Character;
using ElteVan.Mimicry.Game.Map;
using ElteVan.Mimicry.Objects.Floor;
using ElteVan.Mimicry.UI.Game.Character;
using ElteVan.Mimicry.UI.Game.Inventory;
using ElteVan.Mimicry.UI.Game.Messages;
using ElteVan.Mimicry.UI.Game.Tasks;
using ElteVan.Mimicry.UI.Input.Buttons;
using ElteVan.Mimicry.UI.Menus.Components;
using Opsive.UltimateCharacterController.Character;
using Opsive.UltimateCharacterController.Traits;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The match HUD's own indicators: the health bar, the stun recovery bars, the radio panel, the
    /// sabotage meter, the Steam mic, pause and key hints, the banners and kill lines, the task
    /// panel's slide, the inventory's opened layout and fills, the crouch and item buttons, and the
    /// minimap's character icons and floors.
    /// </summary>
    public static partial class Scenes
    {
        private static void HudIndicators(GameObject managers, GameObject level, GameObject canvas)
        {
            HealthBar(canvas);
            Set(Child(canvas, nameof(ElteVan.Mimicry.UI.Game.MiniGames.RegenerationProgress)).AddComponent<ElteVan.Mimicry.UI.Game.MiniGames.RegenerationProgress>(), "updateProgressDelay", 0.5f);
            Child(canvas, nameof(RadioPanel)).AddComponent<RadioPanel>();
            Child(canvas, nameof(SabotageIndicator)).AddComponent<SabotageIndicator>();
            Child(canvas, "MicIndicator").AddComponent<MicIndicatorButton>();
            Child(canvas, nameof(PauseButtonSteam)).AddComponent<PauseButtonSteam>();
            Child(canvas, "HintButtons").AddComponent<SteamHintItem>();
            Banners(managers.transform.Find("Prefabs").gameObject, canvas);

            // Adding a RectTransform replaces the object's plain Transform, so the sliding holder
            // is laid out in UI space.
            var tasks = Child(canvas, nameof(TaskPanelMove)).AddComponent<RectTransform>().gameObject.AddComponent<TaskPanelMove>();
            Get<Button>(tasks, "moveButton").gameObject.AddComponent<RectTransform>();
            Set(tasks, "deltaWidth", 300f);
            Set(tasks, "moveDuration", 0.5f);
            // The TaskPanel made by TaskHud moves under the sliding holder; worldPositionStays is
            // false, so it keeps its local layout.
            canvas.GetComponentInChildren<TaskPanel>(true).transform.SetParent(tasks.transform, false);
            foreach (var inventory in canvas.GetComponentsInChildren<InventoryController>(true))
            {
                var size = inventory.gameObject.AddComponent<RectTransform>().gameObject.AddComponent<InventorySteamSize>();
                // Each inventory is given an opened position of (0, 300), a scale of 1.5 on x and
                // y, and a duration of 0.3 seconds.
                Set(size, "openedInventoryPosition", new Vector2(0, 300));
                Set(size, "openedInventorySize", new Vector3(1.5f, 1.5f, 1));
                Set(size, "duration", 0.3f);
            }
            // Only cells whose usable flag is true get the UsableBackground fill, which is linked
            // back to its cell.
            foreach (var cell in canvas.GetComponentsInChildren<InventoryCell>(true).Where(cell => Get<bool>(cell, "usable")))
            {
                var fill = Child(cell.gameObject, nameof(UsableBackground));
                fill.AddComponent<Image>();
                Set(fill.AddComponent<UsableBackground>(), "inventoryCell", cell);
            }
            var controls = canvas.transform.Find("Controls").gameObject;
            controls.transform.Find("crouchButton").gameObject.AddComponent<CrouchButton>();
            // One use button each for the aid kit and the energy drink, named "use" plus the
            // item's name plus "Button".
            foreach (var item in new[] { abilityItems.AidKit, abilityItems.EnergyDrink })
            {
                Set(Child(controls, "use" + item.name + "Button").AddComponent<UseAmmoButton>(), "itemDefinition", item);
            }

            // Every character prefab under Managers, player and both bots, gets its own
            // MinimapIcon child.
            foreach (var character in managers.GetComponentsInChildren<UltimateCharacterLocomotion>(true))
            {
                Child(character.gameObject, "MinimapIcon").AddComponent<MinimapPlayerController>();
            }
            // Floor maps are added only when a FloorManager exists under Managers. Floors 1 and 2
            // each get a child map, and Floor2Map starts hidden, so only floor 1's map is shown at
            // first.
            if (managers.GetComponentInChildren<FloorManager>(true) != null)
            {
                var minimap = level.GetComponentInChildren<MinimapController>(true).gameObject;
                Set(minimap.AddComponent<MinimapFloor>(), "maps", new[] { 1, 2 }.Select(floor => new FloorMap { floor = floor, map = Child(minimap, "Floor" + floor + "Map") }).ToArray());
                minimap.transform.Find("Floor2Map").gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The followed character's health on a slider whose fill flashes on a hit and pulses on a heal.
        /// </summary>
        private static void HealthBar(GameObject canvas)
        {
            var bar = Child(canvas, "HealthBar");
            var fill = Child(bar, "Fill").AddComponent<Image>();
            // The slider sits on the bar itself; the fill is a child image shared by both colour
            // components below.
            var monitor = bar.AddComponent<ObservableAttributeMonitor>();
            Set(monitor, "m_Slider", bar.AddComponent<Slider>());
            // Left empty in the scene, so the monitor reads the attached character's attributes.
            UnityEngine.Object.DestroyImmediate(Get<AttributeManager>(monitor, "m_AttributeManager").gameObject);
            Set(monitor, "m_AttributeManager", null);
            // A hit turns the fill red and a heal turns it green, each for one second.
            var damage = bar.AddComponent<DamageSliderColor>();
            Set(damage, "fillImage", fill);
            Set(damage, "damageColor", Color.red);
            Set(damage, "showTime", 1f);
            var regeneration = bar.AddComponent<RegenerationSliderColor>();
            Set(regeneration, "fillImage", fill);
            Set(regeneration, "regenerationColor", new Color(0, 1, 0, 1));
            Set(regeneration, "showTime", 1f);
        }

        /// <summary>
        /// A hidden banner per special message type, and the kill lines' panel with its row prefab.
        /// </summary>
        private static void Banners(GameObject prefabs, GameObject canvas)
        {
            var special = Child(canvas, nameof(SpecialMessageController)).AddComponent<SpecialMessageController>();
            Set(special, "messages", ((SpecialMessageType[])Enum.GetValues(typeof(SpecialMessageType))).Select(type =>
            {
                var banner = Child(special.gameObject, type.ToString());
                banner.SetActive(false);
                // KillByGun and Execution get their own info classes; every other type uses the
                // base SpecialMessageInfo.
                var info = (SpecialMessageInfo)banner.AddComponent(type switch
                {
                    SpecialMessageType.KillByGun => typeof(KillSpecialMessageInfo),
                    SpecialMessageType.Execution => typeof(ExecutionSpecialMessageInfo),
                    _ => typeof(SpecialMessageInfo)
                });
                Set(info, "type", type);
                // The banner's text holds the key "SpecialMessage/" followed by the type's name.
                Get<TMPro.TextMeshProUGUI>(info, "textMesh").text = "SpecialMessage/" + type;
                return Timed(info);
            }).ToArray());
            var main = Child(canvas, nameof(MainMessagePanel)).AddComponent<MainMessagePanel>();
            Set(main, "backgroundImages", new[] { main.gameObject.AddComponent<Image>() });
            // MessageLine must already exist under Prefabs: TaskHud creates it before this runs,
            // and Find would return null otherwise.
            Set(main, "messageInfoPrefab", prefabs.transform.Find("MessageLine").GetComponent<MessageInfo>());
            Set(main, "killMessagePrefab", Timed(Child(prefabs, "KillLine").AddComponent<KillMessageInfo>()));
        }

        /// <summary>
        /// Gives a message four seconds on screen and a one-second hide, then returns it, so the
        /// call can sit inside Set or Select.
        /// </summary>
        private static T Timed<T>(T message) where T : Component
        {
            Set(message, "showTime", 4f);
            Set(message, "hideDuration", 1f);
            return message;
        }
    }
}
