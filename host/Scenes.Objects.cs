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
using ElteVan.Mimicry.Objects.SpaceGateway;
using ElteVan.Mimicry.UI.Markers;
using ElteVan.Mimicry.User.RemoteConfig;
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
                State(Child(bot, "GateEscape").AddComponent<AIActionGateEscape>(), Go(near, "Flee"))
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
        /// markers, the hatch, the sabotage panels and the gate with its panel and escape zone stand
        /// far from the spawn points (a minute or two of walk); the school has rain and a room, space
        /// an airlock, floors and a radar.
        /// </summary>
        private static void BuildObjects(GameObject managers, GameObject level, ElteVan.Mimicry.Game.Levels.SceneType map)
        {
            foreach (var character in managers.GetComponentsInChildren<UltimateCharacterLocomotion>(true))
            {
                Child(character.gameObject, "Marker").AddComponent<Marker>();
                character.transform.Find("Capsule").gameObject.tag = character.GetComponent<AIBrain>() ? "Bot" : "Player";
                var view = Child(character.gameObject, "RenderController");
                view.AddComponent<CapsuleCollider>();
                view.tag = "RenderController";
            }
            if (map == ElteVan.Mimicry.Game.Levels.SceneType.School)
            {
                RainAndRoom(level);
            }
            if (map == ElteVan.Mimicry.Game.Levels.SceneType.Space)
            {
                Airlock(level);
                Floors(managers, level);
            }
            // The map's remote config starts as the signed-in menu's does (AuthCallbacksMenu), for the bots' switches.
            managers.GetComponentInChildren<RemoteConfigManager>(true).Init();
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
                var place = new Vector3(200 + i * 10, 0, 200);
                zones[i].transform.position = place;
                Get<ApplySubtaskLocation>(zones[i], "applyLocation").transform.position = place + new Vector3(0, 0, -3);
                level.transform.Find("PickupSubtaskLocation" + zones[i].name.Substring(4)).position = new Vector3(i * 3, 0, -4);
                var station = zones[i].GetComponentInChildren<ActionSubtaskLocation>(true);
                Set(Child(station.gameObject, "Marker").AddComponent<ActionSubtaskMarker>(), "actionSubtask", station);
            }
            level.GetComponentInChildren<Hatch>(true).transform.position = new Vector3(-400, 0, 0);
            var panels = level.GetComponentsInChildren<SabotageDeactivationPoint>(true);
            for (var i = 0; i < panels.Length; i++)
            {
                panels[i].transform.position = new Vector3(i * 10, 0, -200);
            }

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
            safe.AddComponent<CapsuleCollider>();
            Set(safe.AddComponent<SafeZone>(), "pointAfterEscape", Child(safe, "AfterEscape").transform);
            WeaponPickups(level);
            var points = level.GetComponentInChildren<AIMovePointManager>(true);
            Set(points, "gatePanelPoints", new[] { Point(panel, panel.transform.position + Vector3.back) });
            Set(points, "beforeGatePoint", Point(gate.gameObject, new Vector3(0, 0, 245)));
            Set(points, "gatePoint", Point(safe, safe.transform.position));
        }

        /// <summary>
        /// Each weapon holder's pickups hand their weapon over on interaction.
        /// </summary>
        private static void WeaponPickups(GameObject level)
        {
            foreach (var holder in level.GetComponentsInChildren<ElteVan.Mimicry.Objects.Weapons.WeaponHolder>(true))
            {
                foreach (var weapon in abilityItems.Weapons)
                {
                    var pickup = Get<Opsive.UltimateCharacterController.AddOns.Multiplayer.PhotonPun.Objects.PunItemPickup>(holder, weapon.name);
                    pickup.SetItemDefinitionAmounts(new[] { new Opsive.UltimateCharacterController.Inventory.ItemDefinitionAmount(weapon, 1) });
                    pickup.gameObject.AddComponent<PickupInteractable>();
                    pickup.gameObject.AddComponent<CapsuleCollider>().isTrigger = true;
                }
            }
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
            zone.AddComponent<CapsuleCollider>();
            var controller = airlock.AddComponent<SpaceGatewayController>();
            Set(controller, "gatewayZone", zone.AddComponent<SpaceGatewayZone>());
            Set(controller, "doorsBase", new[] { Child(airlock, "DoorBase").AddComponent<Switch>() });
            Set(controller, "doorsSpace", new[] { Child(airlock, "DoorSpace").AddComponent<Switch>() });
            Set(controller, "doorOpenDelay", 5);
            Set(controller, "disinfectionDelay", 3);
        }

        /// <summary>
        /// Two floors with a zone each, and a radar screen that shows the monster's floor.
        /// </summary>
        private static void Floors(GameObject managers, GameObject level)
        {
            Set(Child(managers, "FloorManager").AddComponent<FloorManager>(), "floorMarkers", new[] { new FloorMarkers(1), new FloorMarkers(2) });
            for (var floor = 1; floor <= 2; floor++)
            {
                var zone = Child(level, "Floor" + floor);
                zone.AddComponent<CapsuleCollider>();
                Set(zone.AddComponent<FloorZone>(), "floor", floor);
            }
            Child(level, "Radar").AddComponent<ElteVan.Mimicry.Objects.Interactive.Tasks.Space.SpaceMonitor>();
        }

        /// <summary>
        /// Rain over the yard, and a room whose insides show while a character looks in through its
        /// open door or stands inside.
        /// </summary>
        private static void RainAndRoom(GameObject level)
        {
            var yard = Child(level, "RainZone");
            yard.AddComponent<RainActivationZone>();
            var trigger = Child(yard, "Trigger");
            trigger.AddComponent<CapsuleCollider>();
            trigger.AddComponent<TriggerZone>();
            var rain = Child(level, "Rain");
            var follow = rain.AddComponent<RainCameraFollow>();
            follow.RainFallParticleSystem = Child(rain, "RainFall").AddComponent<ParticleSystem>();
            follow.RainSoundAudioMixer = new UnityEngine.Audio.AudioMixerGroup { name = "Rain" };
            Set(rain.AddComponent<RainController>(), "soundStopDelay", 2f);

            var room = Child(level, "Room");
            room.AddComponent<CapsuleCollider>();
            var zone = room.AddComponent<RenderersEnabledZone>();
            Set(zone, "renderers", new Renderer[] { Child(room, "Inside").AddComponent<MeshRenderer>() });
            foreach (var name in new[] { "outerTrigger", "innerTrigger" })
            {
                var part = Child(room, name);
                part.AddComponent<CapsuleCollider>();
                Set(zone, name, part.AddComponent<TriggerZone>());
            }
            Set(zone, "doors", new[] { Child(room, "Door").AddComponent<Switch>() });
        }

        private static PatrolPoint Point(GameObject parent, Vector3 position)
        {
            var point = Child(parent, "MovePoint").AddComponent<PatrolPoint>();
            point.transform.position = position;
            return point;
        }
    }
}
