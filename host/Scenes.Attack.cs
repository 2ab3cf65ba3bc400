/*
 * Adds combat and item-taking behaviour to a bot's AI: a Use ability, a look source, decisions and
 * actions for attacking, detecting enemies and detecting items, and the states and transitions
 * that join them. Which transitions are added depends on whether the bot is named BotDeathmatch.
 */
using System.Collections.Generic;
using System.Linq;
using ElteVan.Mimicry.Character.AI;
using ElteVan.Mimicry.Character.AI.Actions;
using ElteVan.Mimicry.Character.AI.Actions.Deathmatch;
using ElteVan.Mimicry.Character.AI.Decisions;
using ElteVan.Mimicry.Character.AI.Decisions.Deathmatch;
using Opsive.UltimateCharacterController.Character;
using Opsive.UltimateCharacterController.Character.Abilities;
using Opsive.UltimateCharacterController.Character.Abilities.Items;
using Opsive.UltimateCharacterController.Game;
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// A mask with only the character layer's bit set, so attack and detection checks consider
        /// characters alone.
        /// </summary>
        private static readonly LayerMask Characters = 1 << LayerManager.Character;

        /// <summary>
        /// A bot with a loaded weapon shoots the near monster and from patrol takes an item it sees; a deathmatch
        /// bot instead walks to a seen enemy and shoots it, and takes a better weapon it sees.
        /// </summary>
        private static void BrainAttack(GameObject bot, List<AIState> states)
        {
            var locomotion = bot.GetComponent<UltimateCharacterLocomotion>();
            // With a manual start type, the ability starts only when code starts it.
            locomotion.Abilities = locomotion.Abilities.Append(new Use { StartType = Ability.AbilityStartType.Manual }).ToArray();
            var look = Child(bot, "LookSource").AddComponent<LocalLookSource>();
            look.Target = Child(look.gameObject, "Target").transform;
            var canAttack = Child(bot, "CanAttack").AddComponent<AIDecisionCanAttack>();
            Set(canAttack, "flamethrower", abilityItems.Flamethrower);
            var attack = Child(bot, "Attack").AddComponent<AIActionAttack>();
            Set(attack, "maxDistance", 30f);
            Set(attack, "layerMask", Characters);
            Set(attack.gameObject.AddComponent<AIActionMoveAttack>(), "flamethrower", abilityItems.Flamethrower);
            var enemies = Child(bot, "Enemies").AddComponent<DetectEnemies>();
            // Enemies are noticed within a trigger sphere of radius 10. The target decision and
            // the attack reach 30, and the chase hands over to attack at 15.
            Trigger<SphereCollider>(enemies.gameObject).radius = 10;
            var target = enemies.gameObject.AddComponent<AIDecisionDetectTarget>();
            Set(target, "detectEnemies", enemies);
            Set(target, "maxDistance", 30f);
            Set(target, "layerMask", Characters);
            var inReach = Child(bot, "Chase").AddComponent<AIDecisionCanAttackDeathmatch>();
            Set(inReach, "attackDistance", 15f);
            Set(inReach, "layerMask", Characters);
            var zone = Child(bot, "Interactables").AddComponent<DetectInteractableZone>();
            Trigger<SphereCollider>(zone.gameObject).radius = 5;
            // LayerMask 1 covers only layer 0, so items to take must sit on that layer.
            Set(zone, "detectLayerMask", (LayerMask)1);
            Set(zone, "weaponsItems", abilityItems.Weapons);
            Set(zone, "ammoItems", abilityItems.Rounds);
            Set(zone, "bandageItem", abilityItems.AidKit);
            Set(zone, "energyItem", abilityItems.EnergyDrink);
            var take = Child(bot, "TakeItem").AddComponent<AIActionTakeItem>();
            var item = take.gameObject.AddComponent<AIDecisionDetectInteractableTarget>();
            var weapon = take.gameObject.AddComponent<AIDecisionDetectWeapons>();
            // Priority is each weapon's index in abilityItems.Weapons, so the order of that list
            // sets the ranking.
            Set(weapon, "weaponsPriority", abilityItems.Weapons.Select((x, i) => new WeaponPriority { weapon = x, priority = i }).ToArray());
            foreach (var decision in new AIDecision[] { item, weapon })
            {
                Set(decision, "interactableZone", zone);
                Set(decision, "layerMask", (LayerMask)1);
            }
            // The chase state is built for every bot but added to the list only for the deathmatch
            // bot.
            var chase = State(inReach.gameObject.AddComponent<AIActionMoveToTarget>(), Go(inReach, "Attack"), Go(target, null, "Patrol"));
            // The list must already hold at least two states, or three for other bots, because
            // indices 1 and 2 are extended here.
            if (bot.name == "BotDeathmatch")
            {
                states[1].Transitions.AddRange(new[] { Go(target, "Chase"), Go(weapon, "TakeItem") });
                states.Add(chase);
            }
            else
            {
                states[1].Transitions.Add(Go(item, "TakeItem"));
                states[2].Transitions.Add(Go(canAttack, "Attack"));
            }
            // The Attack and TakeItem states come last, after any chase state, for both kinds of
            // bot.
            states.AddRange(new[] { State(attack, Go(canAttack, null, "Flee")), State(take, Go(item, null, "Patrol")) });
        }
    }
}
