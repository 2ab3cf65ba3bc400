/*
 * Prepares the match's character prefabs and the monster map for play by adding components and
 * writing their private fields by name through Set. CompleteCharacter gives every character its
 * colliders and attack zone, adds the monster form to players only, and then writes
 * Data.AbilityValues into each ability. It also sets up each Monster child and adds a brain to
 * bots. Brain builds a Wait, Patrol and Flee state list that BrainTasks and BrainAttack then
 * extend. BuildMonsterLevel places the move points, sabotage panels and locked door that the
 * brains and BuildObjects later look up in the level.
 */
using System.Collections.Generic;
using System.Linq;
using ElteVan.Mimicry.AI;
using ElteVan.Mimicry.Character;
using ElteVan.Mimicry.Character.Abilities;
using ElteVan.Mimicry.Character.AI;
using ElteVan.Mimicry.Character.AI.Actions;
using ElteVan.Mimicry.Character.AI.Decisions;
using ElteVan.Mimicry.Character.Monsters;
using ElteVan.Mimicry.Game.Levels;
using ElteVan.Mimicry.Game.Sabotage;
using ElteVan.Mimicry.Objects;
using ElteVan.Mimicry.Objects.Doors;
using Opsive.UltimateCharacterController.Character;
using Opsive.Shared.Inventory;
using Opsive.UltimateCharacterController.Character.Abilities;
using Opsive.UltimateCharacterController.Inventory;
using Opsive.UltimateCharacterController.Items;
using Opsive.UltimateCharacterController.Items.Actions;
using Photon.Pun;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// What the monster, the abilities, the bots' brains and the map objects need on the match's
    /// character prefabs and map scenes.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>
        /// Completes a character prefab: the abilities with their data and objects, the monsters'
        /// values, and a bot's brain.
        /// </summary>
        private static void CompleteCharacter(GameObject character, bool bot)
        {
            character.AddComponent<CharacterFootEffects>();
            character.AddComponent<ElteVan.Mimicry.Character.Inventory>();
            var human = Child(character, "Human");
            character.AddComponent<Rigidbody>().isKinematic = true;
            var attackZone = Child(character, "MonsterAttackZone");
            // The attack zone sits one unit up and one unit ahead of the character's root, and its
            // TriggerZoneStay is what the monster form receives as its attack zone.
            attackZone.transform.localPosition = new Vector3(0, 1, 1);
            Trigger<CapsuleCollider>(attackZone);
            var zone = attackZone.AddComponent<TriggerZoneStay>();
            var capsule = Child(character, "Capsule");
            // Raising the center by one unit lifts the capsule off the ground at the character's
            // feet; the Trigger child added later for players uses the same offset.
            capsule.AddComponent<CapsuleCollider>().center = Vector3.up;
            capsule.layer = Opsive.UltimateCharacterController.Game.LayerManager.Character;
            character.AddComponent<ElteVan.Mimicry.Character.Camera.AimAssistOffset>();

            HumanAbilities(character);
            var locomotion = character.GetComponent<UltimateCharacterLocomotion>();
            // The monster is always a player: a bot, a room object with no owner, takes no monster form, so it carries
            // neither the form nor the collider controller that reads its owner's form each frame from its respawn on.
            if (!bot)
            {
                var trigger = Child(capsule, "Trigger");
                Trigger<CapsuleCollider>(trigger).center = Vector3.up;
                var colliders = capsule.AddComponent<CapsuleColliderController>();
                Set(colliders, "triggerZone", trigger.AddComponent<TriggerZoneStay>());
                // The controller needs both its own trigger zone and the radius to return to, so
                // both are written before the form is given the controller.
                Set(colliders, "defaultRadius", 0.4f);
                var form = new MonsterForm();
                Set(form, "humanObject", human);
                Set(form, "colliderController", colliders);
                Set(form, "speaker", character.GetComponentInChildren<AudioSource>(true));
                Set(form, "monsterAttackZone", zone);
                // The form goes ahead of every ability already in the array, so the value loop
                // below reaches it as well.
                locomotion.Abilities = new Ability[] { form }.Concat(locomotion.Abilities).ToArray();
            }
            // Each ability, the monster form included, gets each (field, value) pair from
            // Data.AbilityValues, and each pair is written by field name.
            foreach (var ability in locomotion.Abilities)
            {
                foreach (var (field, value) in Data.AbilityValues(ability))
                {
                    Set(ability, field, value);
                }
            }
            Set(character.GetComponent<MimicryHealth>(), "monsterDamageLayers", Characters);
            character.AddComponent<AnimatorMonitor>();
            var animations = Data.MonsterAnimations();
            // Passing true includes inactive children, so every Monster under the character gets
            // the same values, even a disabled one.
            foreach (var monster in character.GetComponentsInChildren<Monster>(true))
            {
                Set(monster, "animatorController", animations);
                Set(monster, "health", 300f);
                // A Monster has 300 health in the usual mode and 150 in deathmatch.
                Set(monster, "healthDeathmatch", 150f);
                Set(monster, "speedMultiplier", 1.3f);
                // Each monster's body is named after its own object, so every monster has a
                // separate body item.
                Set(monster, "bodyItem", MonsterBody(character, monster.name));
            }
            if (bot)
            {
                Brain(character);
            }
            CharacterParts(character, bot);
        }

        /// <summary>
        /// A monster's body: an item of the character with a melee weapon that hits characters in its reach.
        /// </summary>
        private static ItemDefinitionBase MonsterBody(GameObject character, string name)
        {
            // The child is named by adding "Body" to the monster's name, so a monster called "X"
            // gets the child "XBody" and an item type with the same name.
            var item = Child(character, name + "Body").AddComponent<Item>();
            item.ItemDefinition = Data.Asset<ItemType>(name + "Body", _ => { });
            var melee = item.gameObject.AddComponent<MeleeWeapon>();
            melee.DamageAmount = 100;
            // The melee weapon only hits the Characters layers, the same mask that health uses
            // above for monster damage.
            melee.ImpactLayers = Characters;
            // The method returns the item's definition rather than the Item, because a definition
            // is what the Monster's bodyItem field holds.
            return item.ItemDefinition;
        }

        /// <summary>
        /// A bot's brain: waits for the tasks phase, patrols the map and flees when the monster in monster form comes near;
        /// it waits again once the round ends.
        /// </summary>
        private static void Brain(GameObject character)
        {
            var brain = character.AddComponent<AIBrain>();
            var near = Child(brain.gameObject, "MonsterNear").AddComponent<AIDecisionIsMonsterNear>();
            Set(near, "distance", 8f);
            // The decision only fires for a monster that is in monster form and within 8 units.
            Set(near, "onlyMonsterForm", true);
            var tasks = Child(brain.gameObject, "TasksPhase").AddComponent<AIDecisionActiveGamePhase>();
            Set(tasks, "gamePhases", new[] { ElteVan.Mimicry.Game.Phases.GamePhase.Tasks });
            // Wait must stay first in this list, because the Skip(1) below relies on that order.
            Set(brain, "states", new List<AIState>
            {
                new AIState
                {
                    // Wait moves to Patrol as soon as the tasks phase is active.
                    StateName = "Wait",
                    Actions = { Child(brain.gameObject, "Wait").AddComponent<AIActionDoNothing>() },
                    Transitions = { new AITransition { Decision = tasks, TrueState = "Patrol" } }
                },
                new AIState
                {
                    StateName = "Patrol",
                    Actions = { Child(brain.gameObject, "Patrol").AddComponent<AIActionMovePatrol>() },
                    Transitions = { new AITransition { Decision = near, TrueState = "Flee" } }
                },
                new AIState
                {
                    StateName = "Flee",
                    Actions = { Child(brain.gameObject, "Flee").AddComponent<AIActionFleeFromMonster>() },
                    Transitions = { new AITransition { Decision = near, FalseState = "Patrol" } }
                }
            });
            // BrainTasks finds Patrol by its name and takes its first transition's decision as the
            // monster-near check, so Patrol's Flee transition has to stay first.
            BrainTasks(character, Get<List<AIState>>(brain, "states"));
            // Both calls add to the list read back from the brain, so the states they append are
            // included in the Skip(1) pass below.
            BrainAttack(character, Get<List<AIState>>(brain, "states"));
            // Out of the phases a round is played in (Tasks, and the classic Hatch and Gate), each state that moves or attacks waits again.
            var playing = Child(brain.gameObject, "PlayingPhase").AddComponent<AIDecisionActiveGamePhase>();
            Set(playing, "gamePhases", new[] { ElteVan.Mimicry.Game.Phases.GamePhase.Tasks, ElteVan.Mimicry.Game.Phases.GamePhase.Hatch, ElteVan.Mimicry.Game.Phases.GamePhase.Gate });
            // Every state except Wait, including those added by BrainTasks and BrainAttack, gets a
            // transition that only has a false branch. That branch sends the bot back to Wait once
            // the phase is not Tasks, Hatch or Gate.
            Get<List<AIState>>(brain, "states").Skip(1).ToList().ForEach(state => state.Transitions.Add(Go(playing, null, "Wait")));
        }

        /// <summary>
        /// The map's objects: patrol and flee points, the sabotage panels and a locked door.
        /// </summary>
        private static void BuildMonsterLevel(GameObject managers, GameObject level, SceneType map)
        {
            var patrol = Child(level, "PatrolPoints");
            var flee = Child(level, "FleePoints");
            // Loop i = 1 puts a patrol point at (5, 0, 10) and a flee point at (30, 0, -5). The
            // flee points switch sides of x and step 10 along z, from -15 to 15.
            for (var i = 0; i < 4; i++)
            {
                Child(patrol, "Patrol" + i).AddComponent<PatrolPoint>().transform.position = new Vector3(i * 5, 0, 10);
                Child(flee, "Flee" + i).AddComponent<PatrolPoint>().transform.position = new Vector3(i % 2 == 0 ? -30 : 30, 0, i * 10 - 15);
            }
            // The space map gets AISpaceMovePointManager, which is the type Airlock looks up to
            // add its airlock points; BuildObjects finds either type as AIMovePointManager.
            var points = (AIMovePointManager)Child(level, "AIMovePointManager").AddComponent(map == SceneType.Space ? typeof(AISpaceMovePointManager) : typeof(AIMovePointManager));
            Set(points, "patrolPoints", patrol);
            Set(points, "fleePoints", flee);

            // Each of the three panels gets its own PhotonView before its deactivation point is
            // added; BuildObjects later lines them up along z = -40.
            var panels = Enumerable.Range(0, 3).Select(i =>
            {
                var panel = Child(level, "SabotagePanel" + i);
                panel.AddComponent<PhotonView>();
                return panel.AddComponent<SabotageDeactivationPoint>();
            }).ToArray();
            // The search includes inactive children, so the manager is found even while disabled.
            Set(managers.GetComponentInChildren<SabotageManager>(true), "points", panels);

            var door = Child(level, "Door");
            door.transform.position = new Vector3(30, 0, 30);
            door.AddComponent<PhotonView>();
            var trigger = Child(door, "Trigger");
            Trigger<BoxCollider>(trigger);
            // The door lock and its panel point at each other: the lock lists the panel, and the
            // panel targets the lock.
            var doorLock = door.AddComponent<DoorLock>();
            Set(doorLock, "trigger", trigger.AddComponent<SwitchTrigger>());
            var lockPanel = Child(door, "LockPanel");
            // The PUN interactable monitor is added to the lock panel before its DoorLockPanel.
            lockPanel.AddComponent<Opsive.UltimateCharacterController.AddOns.Multiplayer.PhotonPun.Traits.PunInteractableMonitor>();
            Set(doorLock, "panels", new[] { lockPanel.AddComponent<DoorLockPanel>() });
            lockPanel.GetComponent<DoorLockPanel>().Targets = new MonoBehaviour[] { doorLock };
            Child(level, "MonsterWall").AddComponent<MonsterWall>();
            AidStation(level);
            MonsterTokens(managers, level);
        }
    }
}
