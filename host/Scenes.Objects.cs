using System.Collections.Generic;
using System.Linq;
using ElteVan.Mimicry.AI;
using ElteVan.Mimicry.Character;
using ElteVan.Mimicry.Character.Abilities;
using ElteVan.Mimicry.Character.AI;
using ElteVan.Mimicry.Character.AI.Actions;
using ElteVan.Mimicry.Character.AI.Decisions;
using ElteVan.Mimicry.Game.Hatches;
using ElteVan.Mimicry.Game.Sabotage;
using ElteVan.Mimicry.Game.Tasks;
using ElteVan.Mimicry.Objects;
using ElteVan.Mimicry.Objects.Doors;
using ElteVan.Mimicry.Objects.Floor;
using ElteVan.Mimicry.Objects.Rain;
using ElteVan.Mimicry.Objects.Interactive;
using ElteVan.Mimicry.Objects.Interactive.Tasks;
using ElteVan.Mimicry.Objects.Interactive.Tasks.School;
using ElteVan.Mimicry.Objects.Interactive.Tasks.Space;
using ElteVan.Mimicry.Objects.SpaceGateway;
using ElteVan.Mimicry.UI.Markers;
using Opsive.UltimateCharacterController.Character;
using Opsive.UltimateCharacterController.Character.Abilities.Items;
using Photon.Pun;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The bots' task, sabotage and escape states, and the map's objects they go to.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>
        /// From patrol a bot fixes an active sabotage, carries a held box, after a while of patrol
        /// looks for a free subtask, or heads for the hatch or the gate in their phases.
        /// </summary>
        private static void BrainTasks(GameObject bot, List<AIState> states)
        {
            var locomotion = bot.GetComponent<UltimateCharacterLocomotion>();
            locomotion.Abilities = locomotion.Abilities.Append(new Drop()).ToArray();
            var patrol = states.First(x => x.StateName == "Patrol");
            var near = patrol.Transitions[0].Decision;
            var timer = Child(bot, "PatrolTime").AddComponent<AIDecisionTimer>();
            Set(timer, "minTime", 10f);
            Set(timer, "maxTime", 20f);
            var sabotage = Child(bot, "SabotageActive").AddComponent<AIDecisionSabotageActive>();
            Set(sabotage, "minDelay", 1f);
            Set(sabotage, "maxDelay", 2f);
            var box = Child(bot, "HasBox").AddComponent<AIDecisionHasBox>();
            var subtask = Child(bot, "Subtask");
            var hasSubtask = subtask.AddComponent<AIDecisionHasSubtask>();
            Set(hasSubtask, "checkPeriod", 1f);
            patrol.Actions.Add(Child(bot, "Escape").AddComponent<AIActionEscape>());
            patrol.Transitions.AddRange(new[] { Go(sabotage, "Sabotage"), Go(box, "CarryBox"), Go(timer, "Subtask") });
            states.AddRange(new[]
            {
                State(Child(bot, "Sabotage").AddComponent<AIActionSabotage>(), Go(near, "Flee"), Go(sabotage, null, "Patrol")),
                State(Child(bot, "CarryBox").AddComponent<AIActionCarryBox>(), Go(box, null, "Patrol")),
                State(subtask.AddComponent<AIActionSubtask>(), Go(near, "Flee"), Go(sabotage, "Sabotage"), Go(hasSubtask, null, "Patrol")),
                State(Child(bot, "HatchEscape").AddComponent<AIActionHatchEscape>(), Go(near, "Flee")),
                State(Child(bot, "GateEscape").AddComponent<AIActionGateEscape>(), Go(near, "Flee")),
                State(Child(bot, "SpaceGate").AddComponent<AIActionSpaceGate>(), Go(near, "Flee"))
            });
        }

        private static AITransition Go(AIDecision decision, string trueState, string falseState = null) =>
            new AITransition { Decision = decision, TrueState = trueState, FalseState = falseState };

        private static AIState State(AIAction action, params AITransition[] transitions) => new AIState
        {
            StateName = action.gameObject.name, Actions = { action }, Transitions = transitions.ToList()
        };

        /// <summary>
        /// Characters get a marker, their tag and a view collider; the task stations with their
        /// markers, the boxes, the weapon holders, the hatch and the sabotage panels stand within
        /// their phases' walk of the spawn points, the gate with its panel and escape zone farther;
        /// the school has rain and a room, space an airlock, floors and a radar.
        /// Stations sound as they are used; the school's radar screen shows once its task is done;
        /// the fusion reactor's and the gate generator's sounds follow their tasks; the polar radio
        /// and the school's radar dish break when a bullet enters them; a speaker announces the
        /// special messages; an energy drink is taken by walking into it.
        /// </summary>
        private static void BuildObjects(GameObject managers, GameObject level, ElteVan.Mimicry.Game.Levels.SceneType map)
        {
            var shared = Child(managers, nameof(MaterialManager)).AddComponent<MaterialManager>();
            // The map's shared materials take the chosen quality's shader, a mobile and a Steam one each quality.
            var quality = Child(managers, "QualityMaterials").AddComponent<ElteVan.Mimicry.User.Settings.MaterialManager>();
            Set(quality, "materials", typeof(MaterialManager).GetFields().Where(field => field.FieldType == typeof(Material)).Select(field => (Material)field.GetValue(shared)).ToList());
            Set(quality, "qualityShaders", ElteVan.Mimicry.User.Settings.QualityHelper.AllValues.Select(value => new ElteVan.Mimicry.User.Settings.QualityShader
                { quality = value, mobileShader = new Shader { name = "Mobile " + value }, steamShader = new Shader { name = "Steam " + value } }).ToArray());
            foreach (var character in managers.GetComponentsInChildren<UltimateCharacterLocomotion>(true))
            {
                Child(character.gameObject, "Marker").AddComponent<Marker>();
                character.transform.Find("Capsule").gameObject.tag = character.GetComponent<AIBrain>() ? "Bot" : "Player";
                var view = Child(character.gameObject, "RenderController");
                Trigger<CapsuleCollider>(view);
                view.tag = "RenderController";
            }
            if (map == ElteVan.Mimicry.Game.Levels.SceneType.School)
            {
                RainAndRoom(level);
                Gas(level);
                Set(Floors(managers, level, typeof(SchoolMonitor)), "taskInfo", Info(managers, "Radar"));
                Breakable<ElteVan.Mimicry.RadarBreakable>(level, "RadarDish", new Vector3(40, 0, -20));
            }
            if (map == ElteVan.Mimicry.Game.Levels.SceneType.Space)
            {
                Airlock(level);
                Floors(managers, level, typeof(SpaceMonitor));
                TaskSound<FusionReactorSound>(managers, level, "FusionReactor");
            }
            if (map == ElteVan.Mimicry.Game.Levels.SceneType.PolarBase)
            {
                var radio = Child(level, "RadioRoom");
                radio.transform.position = new Vector3(30, 0, 0);
                Trigger<BoxCollider>(radio).size = new Vector3(6, 4, 6);
                radio.AddComponent<RadioZone>();
                var set = Breakable<ElteVan.Mimicry.RadioBreakable>(radio, "Radio", new Vector3(32, 0, 2));
                set.radio = set.gameObject.AddComponent<AudioSource>();
                set.radio.clip = new AudioClip { name = "Radio" };
                set.radio.loop = true;
                set.radio.Play();
                TaskSound<GateGeneratorSound>(managers, level, "GateGenerator");
            }
            Child(level, nameof(MessageSpeaker)).AddComponent<MessageSpeaker>();
            WalkInPickup(level);
            var boxes = managers.GetComponentInChildren<TaskManager>(true).Infos.Select(x => x.itemUsed).ToArray();
            foreach (var items in managers.GetComponentsInChildren<ItemController>(true))
            {
                Set(items, "taskItems", boxes);
                foreach (var box in boxes)
                {
                    Child(items.gameObject, box.name).AddComponent<Opsive.UltimateCharacterController.Items.Item>().ItemDefinition = box;
                }
            }
            var zones = level.GetComponentsInChildren<ActionObjectsZone>(true);
            for (var i = 0; i < zones.Length; i++)
            {
                var place = new Vector3(i * 8 - 40, 0, 40);
                zones[i].transform.position = place;
                Get<ApplySubtaskLocation>(zones[i], "applyLocation").transform.position = place + new Vector3(0, 0, -3);
                level.transform.Find("PickupSubtaskLocation" + zones[i].name.Substring(4)).position = place + new Vector3(0, 0, -6);
                foreach (var station in zones[i].GetComponentsInChildren<ActionSubtaskLocation>(true))
                {
                    Set(Child(station.gameObject, "Marker").AddComponent<ActionSubtaskMarker>(), "actionSubtask", station);
                    station.gameObject.AddComponent<ElteVan.Mimicry.Audio.SoundOnInteract>();
                }
            }
            var pickups = level.GetComponentsInChildren<PickupSubtaskLocation>(true);
            foreach (var box in pickups)
            {
                Trigger<CapsuleCollider>(box.gameObject);
                Point(level.transform.Find("PatrolPoints").gameObject, box.transform.position + new Vector3(0, 0, -2));
            }
            Row(level.GetComponentsInChildren<ElteVan.Mimicry.Objects.Weapons.WeaponHolder>(true), -33, 6, 20);
            Row(level.GetComponentsInChildren<Hatch>(true), -60, 0, 0);
            Row(level.GetComponentsInChildren<SabotageDeactivationPoint>(true), 0, 10, -40);

            var gate = level.GetComponentInChildren<Gate>(true);
            gate.transform.position = new Vector3(0, 0, 250);
            var panel = Child(gate.gameObject, "GatePanel");
            panel.transform.position = new Vector3(10, 0, 240);
            panel.AddComponent<PhotonView>();
            var gatePanel = panel.AddComponent<GatePanel>();
            gatePanel.Targets = new MonoBehaviour[] { gate };
            Set(gate, "switches", new[] { Child(gate.gameObject, "Door").AddComponent<Switch>() });
            Set(gate, "panels", new[] { gatePanel });
            var safe = Child(gate.gameObject, "SafeZone");
            safe.transform.position = new Vector3(0, 0, 260);
            Trigger<BoxCollider>(safe).size = new Vector3(6, 4, 4);
            Set(safe.AddComponent<SafeZone>(), "pointAfterEscape", Child(safe, "AfterEscape").transform);
            WeaponPickups(level);
            var points = level.GetComponentInChildren<AIMovePointManager>(true);
            Set(points, "gatePanelPoints", new[] { Point(panel, panel.transform.position + Vector3.back) });
            Set(points, "beforeGatePoint", Point(gate.gameObject, new Vector3(0, 0, 245)));
            Set(points, "gatePoint", Point(safe, safe.transform.position));
        }

        /// <summary>
        /// Each weapon holder's pickups hand their weapon over on interaction with a clip of its
        /// rounds; the holders stand in a row away from the spawn points, each with a patrol point,
        /// and the ammunition manager's pickups of each weapon's rounds beside them.
        /// </summary>
        private static void WeaponPickups(GameObject level)
        {
            var holders = level.GetComponentsInChildren<ElteVan.Mimicry.Objects.Weapons.WeaponHolder>(true);
            for (var i = 0; i < holders.Length; i++)
            {
                var holder = holders[i];
                holder.transform.position = new Vector3(-60 + 10 * i, 0, -50);
                Point(level.transform.Find("PatrolPoints").gameObject, holder.transform.position + new Vector3(0, 0, -2));
                for (var w = 0; w < abilityItems.Weapons.Length; w++)
                {
                    var pickup = Get<Opsive.UltimateCharacterController.AddOns.Multiplayer.PhotonPun.Objects.PunItemPickup>(holder, abilityItems.Weapons[w].name);
                    pickup.SetItemDefinitionAmounts(new[]
                    {
                        new Opsive.UltimateCharacterController.Inventory.ItemDefinitionAmount(abilityItems.Weapons[w], 1),
                        new Opsive.UltimateCharacterController.Inventory.ItemDefinitionAmount(abilityItems.Rounds[w], 12)
                    });
                    pickup.gameObject.AddComponent<PickupInteractable>();
                    Trigger<CapsuleCollider>(pickup.gameObject);
                }
            }
            var ammo = Child(level, nameof(ElteVan.Mimicry.Objects.Weapons.AmmoManager));
            ammo.AddComponent<PhotonView>();
            Set(ammo.AddComponent<ElteVan.Mimicry.Objects.Weapons.AmmoManager>(), "weapons", abilityItems.Rounds.Select((round, i) =>
            {
                var pickup = Pickup(ammo, round.name, round, 24);
                pickup.transform.position = new Vector3(-60 + 10 * i, 0, -54);
                return pickup;
            }).ToArray());
        }

        /// <summary>
        /// The space map's airlock: its zone suits those inside on the way out and unsuits them on
        /// the way back, with a door to the base and one to space.
        /// </summary>
        private static void Airlock(GameObject level)
        {
            var airlock = Child(level, "SpaceGateway");
            airlock.transform.position = new Vector3(-100, 0, 100);
            airlock.AddComponent<PhotonView>();
            var zone = Child(airlock, "Zone");
            Trigger<BoxCollider>(zone).size = new Vector3(6, 4, 6);
            var controller = airlock.AddComponent<SpaceGatewayController>();
            Set(controller, "gatewayZone", zone.AddComponent<SpaceGatewayZone>());
            Set(controller, "doorsBase", new[] { Child(airlock, "DoorBase").AddComponent<Switch>() });
            Set(controller, "doorsSpace", new[] { Child(airlock, "DoorSpace").AddComponent<Switch>() });
            Set(controller, "doorOpenDelay", 5);
            Set(controller, "disinfectionDelay", 3);
            var steam = Child(airlock, "Steam");
            Set(Get<GatewaySteam>(controller, "steamEffect"), "systems", new[]
            {
                new SteamSystem { effect = steam.AddComponent<ParticleSystem>(), audioSource = steam.AddComponent<AudioSource>() }
            });
            var platform = Child(level, "Platform");
            platform.AddComponent<PhotonView>();
            Child(platform, "Sound").AddComponent<AudioSource>();
            var stops = new[] { Child(level, "PlatformBase"), Child(level, "PlatformPlanet") };
            stops[1].transform.position = new Vector3(-100, 0, 140);
            Set(platform.AddComponent<SpaceMovingPlatform>(), "m_Waypoints", stops.Select(stop => new Opsive.UltimateCharacterController.Objects.MovingPlatform.Waypoint { Transform = stop.transform, Delay = 5f }).ToArray());
            var points = level.GetComponentInChildren<AISpaceMovePointManager>(true);
            Set(points, "spaceGatePoints", new[]
            {
                new SpaceGatePoints
                {
                    beforeSpaceGatePoint = Point(airlock, airlock.transform.position + new Vector3(0, 0, -5)),
                    spaceGatePoint = Point(zone, airlock.transform.position),
                    afterSpaceGatePoint = Point(airlock, airlock.transform.position + new Vector3(0, 0, 5))
                }
            });
        }

        /// <summary>
        /// The school's sabotage fills the hall with gas and its damage zone; a hall whose
        /// renderers hide while a character's view is inside.
        /// </summary>
        private static void Gas(GameObject level)
        {
            var hall = Child(level, "Hall");
            var gas = hall.AddComponent<SchoolSabotage>();
            Get<GameObject>(gas, "damageZone").SetActive(false);
            hall.transform.position = new Vector3(0, 0, -60);
            Trigger<BoxCollider>(hall).size = new Vector3(20, 4, 20);
            Set(hall.AddComponent<RenderersDisabledZone>(), "renderers", new Renderer[] { Child(hall, "Walls").AddComponent<MeshRenderer>() });
        }

        /// <summary>
        /// Two floors with a zone each, and a radar screen (the map's monitor) that shows the monster's
        /// floor.
        /// </summary>
        private static Component Floors(GameObject managers, GameObject level, System.Type monitor)
        {
            Set(Child(managers, "FloorManager").AddComponent<FloorManager>(), "floorMarkers", new[] { new FloorMarkers(1), new FloorMarkers(2) });
            for (var floor = 1; floor <= 2; floor++)
            {
                var zone = Child(level, "Floor" + floor);
                zone.transform.position = new Vector3(100 * floor - 150, 0, -50);
                Trigger<BoxCollider>(zone).size = new Vector3(20, 4, 20);
                Set(zone.AddComponent<FloorZone>(), "floor", floor);
            }
            return Child(level, "Radar").AddComponent(monitor);
        }

        private static TaskInfo Info(GameObject managers, string task) => managers.GetComponentInChildren<TaskManager>(true).Infos.Single(x => x.name == task);

        /// <summary>
        /// The sound of a task's machine, beside its stations, that follows the task's state.
        /// </summary>
        private static void TaskSound<T>(GameObject managers, GameObject level, string task) where T : Component
        {
            Set(Child(level.transform.Find("Zone" + task).gameObject, typeof(T).Name).AddComponent<T>(), "taskInfo", Info(managers, task));
        }

        /// <summary>
        /// A set that a bullet breaks: it stands in a trigger of its own.
        /// </summary>
        private static T Breakable<T>(GameObject parent, string name, Vector3 position) where T : Component
        {
            var set = Child(parent, name);
            set.transform.position = position;
            Trigger<BoxCollider>(set).size = new Vector3(1, 4, 1);
            return set.AddComponent<T>();
        }

        /// <summary>
        /// The rifle's bullet, which flies from its shot (the other weapons hit at once).
        /// </summary>
        private static GameObject Bullet(GameObject prefabs)
        {
            var bullet = prefabs.transform.Find("Bullet")?.gameObject;
            if (bullet == null)
            {
                bullet = Child(prefabs, "Bullet");
                bullet.tag = "Bullet";
                bullet.AddComponent<Rigidbody>().isKinematic = true;
                Trigger<SphereCollider>(bullet);
                bullet.AddComponent<Opsive.UltimateCharacterController.Objects.Projectile>();
            }
            return bullet;
        }

        /// <summary>
        /// An energy drink that a player takes by walking into it.
        /// </summary>
        private static void WalkInPickup(GameObject level)
        {
            var pickup = Child(level, "WalkInEnergyDrink");
            pickup.transform.position = new Vector3(30, 0, -20);
            pickup.AddComponent<PhotonView>();
            pickup.AddComponent<Opsive.UltimateCharacterController.AddOns.Multiplayer.PhotonPun.Objects.PunItemPickup>()
                .SetItemDefinitionAmounts(new[] { new Opsive.UltimateCharacterController.Inventory.ItemDefinitionAmount(abilityItems.EnergyDrink, 1) });
            pickup.AddComponent<TriggerPickupInteractable>();
            Trigger<CapsuleCollider>(pickup);
        }

        /// <summary>
        /// Rain over the yard, and a room whose insides show while a character looks in through its
        /// open door or stands inside.
        /// </summary>
        private static void RainAndRoom(GameObject level)
        {
            var yard = Child(level, "RainZone");
            yard.transform.position = new Vector3(-50, 0, 50);
            yard.AddComponent<RainActivationZone>();
            var trigger = Child(yard, "Trigger");
            Trigger<BoxCollider>(trigger).size = new Vector3(20, 4, 20);
            trigger.AddComponent<TriggerZone>();
            var rain = Child(level, "Rain");
            var follow = rain.AddComponent<RainCameraFollow>();
            follow.RainFallParticleSystem = Child(rain, "RainFall").AddComponent<ParticleSystem>();
            follow.RainSoundAudioMixer = new UnityEngine.Audio.AudioMixerGroup { name = "Rain" };
            Set(rain.AddComponent<RainController>(), "soundStopDelay", 2f);

            var room = Child(level, "Room");
            room.transform.position = new Vector3(-50, 0, -50);
            Trigger<BoxCollider>(room);
            var zone = room.AddComponent<RenderersEnabledZone>();
            Set(zone, "renderers", new Renderer[] { Child(room, "Inside").AddComponent<MeshRenderer>() });
            foreach (var name in new[] { "outerTrigger", "innerTrigger" })
            {
                var part = Child(room, name);
                Trigger<BoxCollider>(part).size = name == "outerTrigger" ? new Vector3(14, 4, 14) : new Vector3(6, 4, 6);
                Set(zone, name, part.AddComponent<TriggerZone>());
            }
            var door = Child(room, "Door").AddComponent<Switch>();
            door.transform.localPosition = new Vector3(0, 0, 5);
            Set(zone, "doors", new[] { door });
            Set(Trigger<BoxCollider>(Child(door.gameObject, "Trigger")).gameObject.AddComponent<SwitchTrigger>(), "switch", door);
        }

        /// <summary>
        /// Stands the objects in a row along x, step apart, at the given z.
        /// </summary>
        private static void Row(Component[] objects, float x, float step, float z)
        {
            for (var i = 0; i < objects.Length; i++)
            {
                objects[i].transform.position = new Vector3(x + i * step, 0, z);
            }
        }

        /// <summary>
        /// A trigger collider, as the scene's zones have.
        /// </summary>
        private static T Trigger<T>(GameObject owner) where T : Collider
        {
            var collider = owner.AddComponent<T>();
            collider.isTrigger = true;
            return collider;
        }

        private static PatrolPoint Point(GameObject parent, Vector3 position)
        {
            var point = Child(parent, "MovePoint").AddComponent<PatrolPoint>();
            point.transform.position = position;
            return point;
        }
    }
}
