/*
 * Builds a scene's mini games in code: each game a map lists gets a root under the host with a
 * hidden View, its component added through Own, and its MiniGameData setup run to fill fields by
 * name with objects made under the view. MiniGames then pairs tasks with the built games by index
 * and gives characters that lack it a Reload ability and an Inventory. Own makes sure each game's
 * component references point only at objects under that game's own root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElteVan.Mimicry.Game.Tasks;
using ElteVan.Mimicry.MiniGames;
using ElteVan.Mimicry.Objects.Interactive.Tasks;
using Opsive.UltimateCharacterController.Character;
using Opsive.UltimateCharacterController.Character.Abilities;
using Opsive.UltimateCharacterController.Character.Abilities.Items;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The mini games: each game's view with its data under the host that opens them; each task's
    /// action station sits in the zone of its apply location and plays one of the games.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>
        /// Setup per game type, called with the game's hidden View object and its freshly added
        /// component. MiniGames reads this with the indexer, so a map listing a game type with no
        /// entry here throws KeyNotFoundException; several types share one setup, such as ScanData
        /// and SamplesData.
        /// </summary>
        private static readonly Dictionary<Type, Action<GameObject, Component>> MiniGameData = new()
        {
            [typeof(QTEGame)] = (view, game) =>
            {
                // On Standalone the game shows a key to press (its keyboard view), not a touch button.
                var qte = Own<QTEGameViewSteam>(view, "QTEGameViewSteam");
                Set(qte, "keyCodes", new[] { KeyCode.Q, KeyCode.E, KeyCode.R, KeyCode.F });
                Set(game, "view", qte);
                Set(game, "bonusTime", 2f);
                Set(game, "buttonDelayMin", 0.5f);
                Set(game, "buttonDelayMax", 1f);
                Set(game, "buttonShowTime", 1.5f);
            },
            [typeof(ActivateComputer)] = ActivateComputerData,
            [typeof(ActivateDefence)] = ActivateDefenceData,
            [typeof(TurnOnCryocapsules)] = TurnOnCryocapsulesData,
            [typeof(CloseCircuit)] = CloseCircuitData,
            [typeof(CloseMeteoriteGame)] = CloseMeteoriteData,
            [typeof(CloseWaterGame)] = CloseWaterData,
            [typeof(CollectBloodSamples)] = CollectBloodSamplesData,
            [typeof(CollectCrewAnalyzes)] = CollectCrewAnalyzesData,
            [typeof(CollectExperimentalPlants)] = CollectExperimentalPlantsData,
            [typeof(DisableSecuritySystem)] = (view, game) =>
            {
                // Ten keys Key1 to Key10 get currentNumber i % 10, so Key1 to Key9 carry 1 to 9
                // and Key10 carries 0.
                Set(game, "securityButtons", Buttons<SecurityButton>(view, "Key", 10, (key, i) => Set(key, "currentNumber", i % 10)));
                Set(game, "confirmButton", Child(view, "Confirm").AddComponent<Button>());
                Set(game, "deleteButton", Child(view, "Delete").AddComponent<Button>());
                var data = ScriptableObject.CreateInstance<DisableSecuritySystemData>();
                Set(data, "<PasswordHints>k__BackingField", new[] { new DisableSecuritySystemData.HintPassword { HintText = "4 2", PasswordValue = "4 2" } });
                Set(game, "passwordHintsData", data);
            },
            [typeof(PlaceEmbryosInHibernators)] = PlaceEmbryosData,
            [typeof(KeysGame)] = KeysData,
            [typeof(DisinfectVentilation)] = DisinfectVentilationData,
            [typeof(DynamiteGame)] = DynamiteData,
            [typeof(CopyDataGame)] = CopyDataData,
            [typeof(ContactEarthGame)] = ContactEarthData,
            [typeof(CollectTissueSamples)] = ScanData,
            [typeof(SearchingGame)] = ScanData,
            [typeof(CollectWaterSamples)] = CollectWaterSamplesData,
            [typeof(SetStationToRemoteControl)] = (view, game) =>
            {
                Set(game, "buttons", Buttons<ComputerButton>(view, "Key", 4));
                Set(game, "availableButtonsCount", 2);
            },
            [typeof(StartGeneratorGame)] = (view, game) =>
            {
                // Buttons are numbered from 1, so the three get Index 1, 2 and 3, the same values
                // the sequence below uses in the order 2, 3, 1.
                Set(game, "buttons", Buttons<GeneratorButton>(view, "Key", 3, (key, i) => Set(key, "<Index>k__BackingField", i)));
                var config = ScriptableObject.CreateInstance<GeneratorConfig>();
                Set(config, "<Sequence>k__BackingField", new[] { 2, 3, 1 });
                // LevelData is nested and reached only by reflection, so its one-element array
                // comes from Array.CreateInstance. If it is a value type, GetValue hands back a
                // boxed copy, and the SetValue after the two Set calls is what stores the filled
                // copy.
                var levels = Array.CreateInstance(typeof(StartGeneratorGame).GetNestedType("LevelData", Any), 1);
                var level = levels.GetValue(0);
                Set(level, "Config", config);
                Set(level, "LevelObject", Child(view, "Hint 2 3 1"));
                levels.SetValue(level, 0);
                Set(game, "levels", levels);
            },
            [typeof(StopFusionReactor)] = (view, game) =>
            {
                // Builds Tank1 to Tank3, each with its own Lamp image and two sprites that carry
                // only a name.
                Set(game, "tanks", Enumerable.Range(1, 3).Select(i =>
                {
                    var tank = Own<FuelTank>(view, "Tank" + i);
                    // The lamp value is read, filled and written back, which matters when it is a
                    // boxed struct copy.
                    var lamp = typeof(FuelTank).GetField("fuelTankLamp", Any);
                    var data = lamp.GetValue(tank);
                    Set(data, "image", Child(tank.gameObject, "Lamp").AddComponent<Image>());
                    Set(data, "greenSprite", new Sprite { name = "green" });
                    Set(data, "redSprite", new Sprite { name = "red" });
                    lamp.SetValue(tank, data);
                    return tank;
                }).ToArray());
                Set(game, "checkButton", Child(view, "Check").AddComponent<Button>());
                Set(game, "timerDuration", 20);
                Set(game, "minSwitchTime", 0.3f);
                Set(game, "maxSwitchTime", 0.9f);
            },
            [typeof(PowerOffRoverGame)] = PowerOffRoverData,
            [typeof(RepairElectricBox)] = RepairElectricBoxData,
            [typeof(RetrievePersonalRecords)] = SamplesData,
            [typeof(TakeSamples)] = SamplesData,
            [typeof(SendSOS)] = SendSOSData,
            [typeof(TakeDocuments)] = TakeDocumentsData,
            [typeof(TakeFilms)] = TakeFilmsData,
            [typeof(TrailGame)] = TrailGameData,
            [typeof(TurnOnAntennas)] = TurnOnAntennasData,
            [typeof(MineBuilding)] = (view, game) => Set(game, "buttons", Buttons<CombinationButton>(view, "Key", 9, (key, i) => Set(key, "currentNumber", i))),

        };

        /// <summary>
        /// Instance and static members, public or not; finds private fields and the nested
        /// LevelData type.
        /// </summary>
        private const System.Reflection.BindingFlags Any = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public;

        /// <summary>
        /// The map's mini games under their host, each the game of the task at the same place.
        /// </summary>
        public static MiniGameHost MiniGames(GameObject canvas, ElteVan.Mimicry.Game.Levels.SceneType map, TaskInfo[] tasks)
        {
            var host = Child(canvas, "MiniGames");
            var games = Data.MapGames[map].Select(entry => MiniGame(host, entry.Game, MiniGameData[entry.Game])).ToArray();
            var component = host.AddComponent<MiniGameHost>();
            Set(component, "games", games);
            // Tasks and games are paired by position, in the order of Data.MapGames[map]: for
            // tasks A, B, C, A gets the first game's marker and C the third's. More tasks than
            // games throws IndexOutOfRangeException; extra games get no task.
            for (var i = 0; i < tasks.Length; i++)
            {
                tasks[i].gameType = games[i].Marker;
                // The item asset's name is "Item" followed by the task's name, so a task named
                // Pump uses ItemPump.
                tasks[i].itemUsed = Data.Asset<Opsive.UltimateCharacterController.Inventory.ItemType>("Item" + tasks[i].name, _ => { });
            }
            // FindObjectsOfType with true also returns inactive characters. Skipping those that
            // already have Reload keeps a second call from adding another Reload and another
            // Inventory.
            foreach (var locomotion in UnityEngine.Object.FindObjectsOfType<UltimateCharacterLocomotion>(true).Where(x => x.GetAbility<Reload>() == null))
            {
                locomotion.Abilities = locomotion.Abilities.Append(new Reload { StartType = Ability.AbilityStartType.ButtonDown }).ToArray();
                locomotion.gameObject.AddComponent<Opsive.UltimateCharacterController.Inventory.Inventory>();
            }
            return component;
        }

        /// <summary>
        /// A game object with the game and its view; the view shows only while the game is open.
        /// </summary>
        private static MiniGameInfo MiniGame(GameObject host, Type type, Action<GameObject, Component> data)
        {
            var root = Child(host, type.Name);
            var view = Child(root, "View");
            view.SetActive(false);
            var game = Own(root, type);
            Set(game, "activate", new[] { view });
            // The setup runs after Own, so it fills a component whose outside references were
            // already replaced.
            data(view, game);
            return new MiniGameInfo { Game = (BaseMiniGame)game, Marker = Data.Marker(type.Name) };
        }

        /// <summary>
        /// Buttons named prefix1..count, each with its game component wired to its button.
        /// </summary>
        private static T[] Buttons<T>(GameObject view, string prefix, int count, Action<T, int> setup = null) where T : Component
        {
            // Names start at 1, so prefix "Key" with count 3 gives Key1, Key2, Key3, and setup
            // receives that same 1-based number.
            return Enumerable.Range(1, count).Select(i =>
            {
                var key = Child(view, prefix + i);
                var button = key.AddComponent<Button>();
                var component = (T)Own(key, typeof(T));
                foreach (var field in typeof(T).GetFields(Any).Where(x => x.FieldType == typeof(Button)))
                {
                    field.SetValue(component, button);
                }
                setup?.Invoke(component, i);
                return component;
            }).ToArray();
        }

        private static T Own<T>(GameObject parent, string name) where T : Component => (T)Own(Child(parent, name), typeof(T));

        /// <summary>
        /// Adds the component; its references to the game's own components that the placeholder
        /// rule took from another game get their own new objects instead.
        /// </summary>
        private static Component Own(GameObject owner, Type type)
        {
            var component = owner.AddComponent(type);
            var root = owner.transform;
            // Climbs to the ancestor directly under the object named MiniGames, which is the
            // game's root in MiniGame; without such an ancestor it stops at the topmost parent.
            while (root.parent != null && root.parent.name != "MiniGames")
            {
                root = root.parent;
            }
            // Walks from the type up to, but not including, MonoBehaviour, with DeclaredOnly so
            // each field is seen once at its declaring class; the type must derive from
            // MonoBehaviour, or BaseType runs out to null.
            for (var t = type; t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var field in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    // A field is replaced only when it already holds a component from
                    // BaseMiniGame's assembly that is not this component and lies outside this
                    // game's root.
                    if (field.GetValue(component) is Component value && value.GetType().Assembly == typeof(BaseMiniGame).Assembly && value != component && !value.transform.IsChildOf(root))
                    {
                        // The replacement is a new child named after the field, built by a
                        // recursive Own, so its own outside references are replaced the same way.
                        field.SetValue(component, Own(Child(owner, field.Name), field.FieldType));
                    }
                }
            }
            return component;
        }
    }
}
