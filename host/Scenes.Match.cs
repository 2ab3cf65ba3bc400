/*
 * Registers the builders for the loading scene and every map, and builds a map scene in code from
 * three roots. Managers holds the networked managers, the phase strategies for each mode and the
 * hidden character prefabs. Level holds the spawn points, task locations, weapon holders, a hatch
 * and a gate, and Canvas holds the match screens. BuildMap wires the pieces by handing objects to
 * components through Set and reading them back through Get. It then calls the other builders of
 * this partial class in a fixed order, because later builders look up what earlier ones created.
 * The three roots are set active only at the end.
 */
using System;
using System.Linq;
using ElteVan.Mimicry.Character;
using ElteVan.Mimicry.Character.AI;
using ElteVan.Mimicry.Character.Skins;
using ElteVan.Mimicry.Character.Upgrade;
using ElteVan.Mimicry.Game.Hatches;
using ElteVan.Mimicry.Game.Levels;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Game.Monster;
using ElteVan.Mimicry.Game.Phases;
using ElteVan.Mimicry.Game.Phases.Deathmatch;
using ElteVan.Mimicry.Game.Sabotage;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Game.Tasks;
using ElteVan.Mimicry.Objects.Interactive;
using ElteVan.Mimicry.Objects.Weapons;
using ElteVan.Mimicry.Seasons.Rewards;
using ElteVan.Mimicry.UI.Game.Messages;
using ElteVan.Mimicry.UI.Game.QuickCommands;
using ElteVan.Mimicry.UI.Game.Screens;
using ElteVan.Mimicry.UI.Input;
using ElteVan.Mimicry.UI.Input.State;
using ElteVan.Mimicry.UI;
using ElteVan.Mimicry.UI.Menus;
using ElteVan.Mimicry.UI.Menus.Popups;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.User.PlayFab;
using ElteVan.Mimicry.Utility.Timer;
using ElteVan.Mimicry.Character.Camera;
using ElteVan.Mimicry.Character.Monsters;
using ElteVan.Mimicry.Objects.Interactive.Tasks;
using ElteVan.Mimicry.Character.Abilities;
using Opsive.UltimateCharacterController.Character;
using Opsive.UltimateCharacterController.Character.Abilities;
using Opsive.UltimateCharacterController.Traits;
using Photon.Voice.Unity;
using Photon.Pun;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>
    /// The match's scenes: "Loading" between scenes, and each map scene with what a round needs.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>
        /// Runs once and only adds builders keyed by scene name; nothing is built until the scene
        /// manager asks for that name.
        /// </summary>
        private static void RegisterMatch()
        {
            SceneManager.RegisterBuilder(SceneType.Loading.GetPrimarySceneName(), _ => Create<Loading>("Loading", Root("Canvas").transform));
            // The placement delegate is static on Respawner, so every character in every map
            // respawns at a random spawn point grouping.
            Respawner.SpawnPointPlacement = (ref Vector3 position, ref Quaternion rotation) => SpawnPointManager.GetPlacement(SpawnPointManager.GetRandomGrouping(), true, ref position, ref rotation);
            // Each foreach iteration gets its own map variable, so every builder lambda builds the
            // map it was registered for, not the last one in the list.
            foreach (var map in MapExtension.scenes)
            {
                SceneManager.RegisterBuilder(map.GetPrimarySceneName(), _ => BuildMap(map));
                foreach (var secondary in map.GetSecondarySceneNames())
                {
                    // A map's secondary scenes get only an empty object named after the scene.
                    SceneManager.RegisterBuilder(secondary, _ => new GameObject(secondary));
                }
            }
        }

        /// <summary>
        /// A map scene: managers, phase strategies per mode, spawn points, hatches, the gate and
        /// the match's screens.
        /// </summary>
        private static void BuildMap(SceneType map)
        {
            // Prefabs is deactivated before the character prefabs are built under it, so those
            // prefabs never run as live scene objects.
            var managers = Root("Managers");
            var prefabs = Child(managers, "Prefabs");
            prefabs.SetActive(false);
            // Each manager sits on its own child named after its type, with its own PhotonView.
            foreach (var type in new[]
            {
                typeof(SpawnPointManager), typeof(TimerManager), typeof(TaskManager), typeof(SabotageManager), typeof(MonsterManager),
                typeof(HatchesManager), typeof(GameModeObjectsManager), typeof(GameModeManager), typeof(WeaponManager),
                typeof(WeaponManagerDeathmatch), typeof(RewardsManager),
                typeof(EscHandler), typeof(StateUIManager), typeof(QuickCommandSender), typeof(PlayFabGameEventHandler)
            })
            {
                var child = Child(managers, type.Name);
                child.AddComponent<PhotonView>();
                child.AddComponent(type);
            }
            var strategies = Child(managers, "Strategies");
            var classic = Child(strategies, "Classic");
            var deathmatch = Child(strategies, "Deathmatch");
            // Both strategy sets start disabled, so none of them runs its per-frame work while
            // disabled. Below, ProgressManager gets the Classic object for GameMode.Default and
            // the Deathmatch object for GameMode.Deathmatch.
            foreach (var type in new[] { typeof(NonePhaseStrategy), typeof(LootPhaseStrategy), typeof(TasksPhaseStrategy), typeof(HatchPhaseStrategy), typeof(GatePhaseStrategy), typeof(EndPhaseStrategy) })
            {
                ((Behaviour)classic.AddComponent(type)).enabled = false;
            }
            foreach (var type in new[] { typeof(NonePhaseStrategy), typeof(LootDeathmatchPhaseStrategy), typeof(DeathmatchPhaseStrategy), typeof(EndDeathmatchPhaseStrategy) })
            {
                ((Behaviour)deathmatch.AddComponent(type)).enabled = false;
            }
            // Lookups pass true so they also find components on inactive objects; the Managers,
            // Level and Canvas roots are activated only at the end.
            Set(managers.GetComponentInChildren<GameModeManager>(true), "infos", Data.Modes());
            var progress = Child(managers, "ProgressManager").AddComponent<ProgressManager>();
            Set(progress, "strategiesObjects", new[]
            {
                new StrategyGameMode { gameMode = GameMode.Default, strategyObject = classic },
                new StrategyGameMode { gameMode = GameMode.Deathmatch, strategyObject = deathmatch }
            });
            // The MainCamera tag lets Unity's Camera.main return this camera.
            var camera = Child(managers, "CharacterCamera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.AddComponent<CharacterCamera>();
            var spawn = Child(managers, "SpawnManager").AddComponent<SpawnManager>();
            Set(spawn, "m_Mode", SpawnManager.SpawnMode.SpawnPoint);
            // The player prefab is the only entry in characters; BuildExecution later reads it
            // back as element 0.
            Set(spawn, "characters", new[] { Character(prefabs, "Character", false) });
            Set(spawn, "botCharacter", Character(prefabs, "Bot", true));
            // Deathmatch bots use their own prefab, and Character makes only that one schedule its
            // own respawn on death.
            Set(spawn, "botCharacterDeathmatch", Character(prefabs, "BotDeathmatch", true));
            Set(spawn, "botNicks", "Bot");

            var level = Root("Level");
            // Nine spawn points in a row along x, two units apart: SpawnPoint0 at 0 through
            // SpawnPoint8 at 16.
            for (var i = 0; i < 9; i++)
            {
                var point = Child(level, "SpawnPoint" + i);
                point.transform.position = new Vector3(i * 2, 0, 0);
                point.AddComponent<SpawnPoint>();
            }
            // Each task gets a hidden pickup location, a zone holding its apply location, and
            // three action stations inside that zone.
            var tasks = Data.Tasks(map);
            Set(managers.GetComponentInChildren<TaskManager>(true), "taskInfos", tasks);
            foreach (var task in tasks)
            {
                Location<PickupSubtaskLocation>(level, task).gameObject.SetActive(false);
                var zone = Child(level, "Zone" + task.name).AddComponent<ActionObjectsZone>();
                Set(zone, "applyLocation", Location<ApplySubtaskLocation>(level, task));
                // The station class is the single subclass of BaseActionSubtask whose name equals
                // the task's name. Single throws when there is none or more than one, so every
                // task name must match exactly one such class.
                var kind = typeof(BaseActionSubtask).Assembly.GetTypes().Single(x => x.IsSubclassOf(typeof(BaseActionSubtask)) && x.Name == task.name);
                // The three stations share one name and are told apart only by position, at local
                // x 0, 2 and 4 inside the zone.
                for (var i = 0; i < 3; i++)
                {
                    var station = Location<ActionSubtaskLocation>(zone.gameObject, task);
                    station.transform.localPosition = new Vector3(i * 2, 0, 0);
                    Station(station.gameObject, kind);
                }
            }
            // The same twelve holders serve both weapon managers; the deathmatch manager is also
            // given a cap of six weapons.
            var holders = Enumerable.Range(0, 12).Select(i => Holder(level, "WeaponHolder" + i)).ToArray();
            Set(managers.GetComponentInChildren<WeaponManager>(true), "configuration", Data.Weapons());
            Set(managers.GetComponentInChildren<WeaponManager>(true), "holders", holders);
            Set(managers.GetComponentInChildren<WeaponManagerDeathmatch>(true), "holders", holders);
            Set(managers.GetComponentInChildren<WeaponManagerDeathmatch>(true), "maxWeaponsCount", 6);
            var hatch = Child(level, "Hatch").AddComponent<Hatch>();
            // The hatch starts disabled and is the only entry in the HatchesManager's hatches.
            hatch.enabled = false;
            hatch.gameObject.AddComponent<Opsive.UltimateCharacterController.Traits.Interactable>();
            Set(managers.GetComponentInChildren<HatchesManager>(true), "hatches", new[] { hatch });
            Child(level, "Gate").AddComponent<Gate>();

            var canvas = Root("Canvas");
            // Share later finds each of these screens again by its child name, so each screen's
            // object name must stay equal to its type name.
            var screens = new[] { typeof(Loading), typeof(MessageManager), typeof(EndRoundScreen), typeof(VictoryScreen), typeof(StatisticsScreen) };
            foreach (var type in screens)
            {
                var screen = Child(canvas, type.Name);
                if (type == typeof(VictoryScreen))
                {
                    // VictoryScreen is the only screen given an AudioSource, added before the
                    // screen component itself.
                    screen.AddComponent<AudioSource>();
                }
                screen.AddComponent(type);
            }
            // A second StatisticsScreen is added for deathmatch. The classic screen from the loop
            // above was created first, so the canvas lookup on the next line finds it and gives it
            // the classic cells.
            var statisticsDeathmatch = Child(canvas, "StatisticsDeathmatchScreen").AddComponent<StatisticsScreen>();
            Cells<ElteVan.Mimicry.UI.Game.Screens.LeaderboardCell>(canvas.GetComponentInChildren<StatisticsScreen>(true), "cells");
            Cells<LeaderboardDeathmatchCell>(statisticsDeathmatch, "cellsDeathmatch");
            var router = Child(canvas, "Router").AddComponent<Router>();
            router.config = router.gameObject.AddComponent<GameMenuConfig>();
            Child(canvas, "UIController").AddComponent<UIController>();
            Set(canvas.GetComponentInChildren<UIController>(true), "statisticsDeathmatchScreen", statisticsDeathmatch);
            Set(canvas.GetComponentInChildren<UIController>(true), "loading", canvas.GetComponentInChildren<Loading>(true));
            // The end round, victory and deathmatch statistics screens start hidden, and the
            // classic statistics screen right after them.
            foreach (var screen in new Component[] { canvas.GetComponentInChildren<EndRoundScreen>(true), canvas.GetComponentInChildren<VictoryScreen>(true), statisticsDeathmatch })
            {
                screen.gameObject.SetActive(false);
            }
            canvas.GetComponentInChildren<StatisticsScreen>(true).gameObject.SetActive(false);
            // These builders run in this order because later ones find what earlier ones made. For
            // example, BuildMatchHud reads the pause menu through the GameMenuConfig added above,
            // and it reads the character prefabs under Managers.
            BuildMonsterLevel(managers, level, map);
            InventoryUI(canvas);
            Rows(canvas);
            RouterMenus(router.transform);
            GameControls(canvas);
            Tabs(canvas);
            MiniGames(canvas, map, tasks);
            BuildObjects(managers, level, map);
            BuildMatchHud(managers, level, canvas);
            // The execution parts go on the player prefab, read back as characters[0].
            BuildExecution(Get<GameObject[]>(spawn, "characters")[0], camera, canvas);
            // Share receives the five screens, each found again by its child name, plus the
            // QuickCommandSender; the Managers root receives the character camera.
            Share(canvas, screens.Select(type => canvas.transform.Find(type.Name).GetComponent(type)).Append(managers.GetComponentInChildren<QuickCommandSender>(true)).ToArray());
            Share(managers, camera.GetComponent<CharacterCamera>());
            // The roots are activated last, so their components' Awake and OnEnable run only after
            // every reference above has been set.
            managers.SetActive(true);
            level.SetActive(true);
            canvas.SetActive(true);
        }

        /// <summary>
        /// A leaderboard's hidden row per player.
        /// </summary>
        private static void Cells<T>(StatisticsScreen screen, string field) where T : Component
        {
            // Nine rows, cell0 to cell8, each starting hidden. The array is stored under the given
            // field name, so the classic and deathmatch screens keep their rows in different
            // fields.
            Set(screen, field, Enumerable.Range(0, 9).Select(i =>
            {
                var cell = Child(screen.gameObject, "cell" + i);
                cell.SetActive(false);
                return cell.AddComponent<T>();
            }).ToArray());
        }

        /// <summary>
        /// A weapon holder with a hidden pickup of each kind.
        /// </summary>
        private static WeaponHolder Holder(GameObject level, string name)
        {
            var holder = Child(level, name).AddComponent<WeaponHolder>();
            // For each weapon name, the pickup the holder exposes under that name is hidden and
            // given its own PhotonView.
            foreach (var weapon in new[] { "pistol", "shotgun", "flamethrower", "rifle" })
            {
                var pickup = Get<Opsive.UltimateCharacterController.AddOns.Multiplayer.PhotonPun.Objects.PunItemPickup>(holder, weapon).gameObject;
                pickup.SetActive(false);
                pickup.AddComponent<PhotonView>();
            }
            return holder;
        }

        /// <summary>
        /// Creates a networked child named after the component type and the task, such as
        /// PickupSubtaskLocation followed by the task name, and hands the task to it as taskInfo.
        /// BuildMap calls it once per task for the pickup and apply locations and three times for
        /// stations.
        /// </summary>
        private static T Location<T>(GameObject level, TaskInfo task) where T : Component
        {
            var location = Child(level, typeof(T).Name + task.name);
            location.AddComponent<PhotonView>();
            var component = location.AddComponent<T>();
            Set(component, "taskInfo", task);
            return component;
        }

        /// <summary>
        /// The station class named after the task (src's BaseActionSubtask classes): its lamps, doors,
        /// fan, gas and props follow the station's state. A server's blinking lamps get their three
        /// slots, the film camera its looped sound, a hibernator its gas and the defence a panel.
        /// </summary>
        private static void Station(GameObject location, System.Type kind)
        {
            // The component added is the class found for the task; only the four kinds below get
            // extra parts, and any other kind gets nothing more.
            switch (location.AddComponent(kind))
            {
                case Server server:
                    // The server lamps' renderer gets three material slots.
                    Get<Renderer>(Get<ServerLampsBlinking>(server, "lampsBlinking"), "lampsRenderer").sharedMaterials = new Material[3];
                    break;
                case ElteVan.Mimicry.Objects.Interactive.Tasks.School.TakeFilm film:
                    var camera = Get<AudioSource>(film, "camaraSource");
                    // The film's camaraSource plays a looped clip named Camera.
                    camera.clip = new AudioClip { name = "Camera" };
                    camera.loop = true;
                    break;
                case ElteVan.Mimicry.Objects.Interactive.Tasks.Space.Hibernator hibernator:
                    // The hibernator's only gas system is a particle system on a child named Gas.
                    Set(hibernator, "gasSystems", new[] { Child(location, "Gas").AddComponent<ParticleSystem>() });
                    break;
                case ElteVan.Mimicry.Objects.Interactive.Tasks.Space.Defence defence:
                    // The defence's only panel is a Switch on a child named Panel.
                    Set(defence, "panels", new[] { Child(location, "Panel").AddComponent<ElteVan.Mimicry.Objects.Doors.Switch>() });
                    break;
            }
        }

        /// <summary>
        /// A character prefab from the real character classes on the Opsive stand-in; bots carry
        /// their navigation and PunBot.
        /// </summary>
        private static GameObject Character(GameObject prefabs, string name, bool bot)
        {
            var character = Child(prefabs, name);
            character.AddComponent<PhotonView>();
            character.AddComponent<Animator>();
            var locomotion = character.AddComponent<UltimateCharacterLocomotion>();
            // Every character gets these four abilities. Bots then take PunNavMeshAgentMovement
            // where players take Stunning, and only players also get Interact and a locomotion
            // handler.
            var abilities = new System.Collections.Generic.List<Ability>
            {
                new SpeedChange(), new MiniGameAbility(), new Freezing(), new StopMovement()
            };
            abilities.Add(bot ? new PunNavMeshAgentMovement() : new Stunning());
            if (!bot)
            {
                abilities.Add(new Opsive.UltimateCharacterController.Character.Abilities.Interact());
                character.AddComponent<UltimateCharacterLocomotionHandler>();
            }
            // The whole list is assigned at once, after the bot or player choice has been made.
            locomotion.Abilities = abilities.ToArray();
            character.AddComponent<AttributeManager>();
            character.AddComponent<SpeedController>();
            // isAI follows bot, so both bot prefabs are marked as AI and the player prefab is not.
            Set(character.AddComponent<MimicryHealth>(), "isAI", bot);
            character.AddComponent<ItemController>();
            character.AddComponent<SkillController>();
            var respawner = character.AddComponent<Respawner>();
            Set(respawner, "m_PositioningMode", Respawner.SpawnPositioningMode.SpawnPoint);
            // Only the BotDeathmatch prefab schedules its own respawn on death; the player and the
            // classic Bot do not.
            Set(respawner, "m_ScheduleRespawnOnDeath", name == "BotDeathmatch");
            character.AddComponent<PunRespawnerMonitor>();
            SkinSlots(character, SkinManager.Instance);
            var speaker = Child(character, "Speaker");
            speaker.AddComponent<AudioSource>();
            speaker.AddComponent<Speaker>();
            // One hidden child for each MonsterType value, each holding a Monster set to that
            // type.
            foreach (var type in (MonsterType[])Enum.GetValues(typeof(MonsterType)))
            {
                var monster = Child(character, type.ToString());
                monster.SetActive(false);
                Set(monster.AddComponent<Monster>(), "type", type);
            }
            if (bot)
            {
                character.AddComponent<NavMeshAgent>();
                character.AddComponent<PunBot>();
            }
            // CompleteCharacter and LookAtOthers run last, after the bot's navigation parts are in
            // place.
            CompleteCharacter(character, bot);
            LookAtOthers(character, bot);
            return character;
        }
    }
}
