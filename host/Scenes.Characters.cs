using System.Collections.Generic;
using System.Linq;
using ElteVan.Mimicry.Character;
using ElteVan.Mimicry.Character.AI;
using ElteVan.Mimicry.Character.AI.Decisions;
using ElteVan.Mimicry.Character.Monsters;
using ElteVan.Mimicry.Character.Weapons;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Objects.Weapons;
using Opsive.UltimateCharacterController.Items;
using Opsive.UltimateCharacterController.Items.Actions;
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// The character's own parts: its speed monitor, the capsule's push-out, the ragdoll's colliders
        /// kept off while alive, the player's escape event, the monster models' foot effects, the strong
        /// monster's roving eye and the monsters' bodies' tuning; a bot's brain; the game's switch of its gameplay input.
        /// </summary>
        private static void CharacterParts(GameObject character, bool bot)
        {
            character.AddComponent<PunSpeedMonitor>();
            character.AddComponent<CharacterEventHandler>();
            Set(character.transform.Find("Capsule").gameObject.AddComponent<CapsulePenetration>(), "layers", Characters);
            var ragdoll = Child(character.transform.Find("Human").gameObject, "Ragdoll");
            ragdoll.AddComponent<BoxCollider>();
            Set(character.AddComponent<PhysicsOptimization>(), "root", ragdoll);
            if (!bot)
            {
                character.AddComponent<EscapeDissolving>();
            }
            foreach (var monster in character.GetComponentsInChildren<Monster>(true))
            {
                monster.gameObject.AddComponent<MonsterFootEffects>();
                if (monster.name == nameof(MonsterType.Strong))
                {
                    var eye = Child(monster.gameObject, "Eye").AddComponent<StrongEye>();
                    foreach (var (field, value) in new[] { ("minX", -20f), ("maxX", 20f), ("minY", -30f), ("maxY", 30f), ("durationMin", 0.5f), ("durationMax", 1f), ("timeoutMin", 1f), ("timeoutMax", 3f) })
                    {
                        Set(eye, field, value);
                    }
                }
            }
            foreach (var body in character.GetComponentsInChildren<MeleeWeapon>(true))
            {
                WeaponParts(body.GetComponent<Item>(), WeaponType.Melee, body.DamageAmount, body.ImpactLayers);
            }
            if (bot)
            {
                BrainMiniGame(character.GetComponent<AIBrain>());
            }
        }

        /// <summary>
        /// A bot playing a mini game flees from the monster only once it has stopped playing.
        /// </summary>
        private static void BrainMiniGame(AIBrain brain)
        {
            var subtask = Get<List<AIState>>(brain, "states").First(x => x.StateName == "Subtask");
            var playing = Child(brain.gameObject, "MiniGamePlaying").AddComponent<AIDecisionMiniGamePlaying>();
            var flee = playing.gameObject.AddComponent<AICombineDecisions>();
            Set(flee, "decisions", new[] { (subtask.Transitions[0].Decision, true), (playing, false) }.Select(entry =>
            {
                var decision = new CombineDecision();
                Set(decision, "decision", entry.Item1);
                Set(decision, "expectedValue", entry.Item2);
                return decision;
            }).ToArray());
            subtask.Transitions[0].Decision = flee;
        }

        /// <summary>
        /// A weapon's tuning per game mode and its owner's skill upgrades; a gun's muzzle flash lights as
        /// the visual effects setting says.
        /// </summary>
        private static void WeaponParts(Item item, WeaponType type, float damage, LayerMask impactLayers)
        {
            var settings = item.gameObject.AddComponent<WeaponSettings>();
            Set(settings, "weaponType", type);
            Set(settings, "configs", new[] { GameMode.Default, GameMode.Deathmatch }.Select(mode => new WeaponGameModeConfig
            {
                gameMode = mode, dropConsumableItems = true, damageAmount = damage, spread = 1, useRate = 0.1f, impactLayers = impactLayers
            }).ToArray());
            Set(item.gameObject.AddComponent<WeaponUpgrade>(), "type", type == WeaponType.Melee ? CharacterType.Monster : CharacterType.Human);
            if (type == WeaponType.Shootable)
            {
                Child(item.gameObject, "MuzzleFlash").AddComponent<MuzzleFlashLight>();
            }
        }

        /// <summary>
        /// The flamethrower's flame on its visible object, shown while it is out, lit while it fires; the character's
        /// fire, which a flamethrower's hit lights and which burns once after half its delay, then goes out.
        /// </summary>
        private static void FireParts(ItemController controller, Item flamethrower)
        {
            flamethrower.VisibleObject = Child(flamethrower.gameObject, "VisibleObject");
            flamethrower.VisibleObject.SetActive(false);
            var flame = flamethrower.VisibleObject.AddComponent<Flamethrower>();
            Get<ParticleSystem>(flame, "flame").gameObject.AddComponent<Light>().enabled = false;
            Set(flame, "flameDelay", 0.3f);
            var fire = controller.gameObject.AddComponent<FireEffect>();
            var burning = Child(controller.gameObject, "Fire").AddComponent<ParticleSystem>();
            var emission = burning.emission;
            emission.enabled = false;
            burning.gameObject.AddComponent<Light>();
            Set(fire, "particleSystems", new[] { burning });
            Set(fire, "fireAudio", new[] { burning.gameObject.AddComponent<AudioSource>() });
            Set(fire, "flamethrower", flamethrower.ItemDefinition);
            foreach (var (field, value) in new[] { ("fireDelay", 4f), ("fireDamage", 5f), ("fireDamageDeathmatch", 10f) })
            {
                Set(fire, field, value);
            }
        }
    }
}
