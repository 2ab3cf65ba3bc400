/*
 * Decides whether the bot may attack. Remote config must allow bot attacks, and the bot needs a
 * living target and an active weapon with bullets.
 */
using ElteVan.Mimicry.User.RemoteConfig;
using ElteVan.Mimicry.Utility;
using Opsive.Shared.Inventory;
using UnityEngine;

namespace ElteVan.Mimicry.Character.AI.Decisions
{
    public class AIDecisionCanAttack : AIDecision
    {
        [SerializeField] private ItemDefinitionBase flamethrower;
        
        private ItemController _itemController;
        
        private RemoteConfigManager RemoteConfig => SceneSingleton<RemoteConfigManager>.Instance;

        public override void Initialization()
        {
            _itemController = _brain.Owner.ItemController;
            
            base.Initialization();
        }

        public override bool Decide()
        {
            // Short-circuiting checks HasTarget before Target is used. A stunned target can be
            // attacked only while the active weapon's definition is the flamethrower one.
            return RemoteConfig.CurrentConfig.botAttack
                   && _brain.HasTarget()
                   && _itemController.GetActiveWeapon() != null
                   && _itemController.GetWeaponBullets() > 0
                   && _brain.Target.IsAlive()
                   && (!_brain.Target.IsStunned()
                       || (_brain.Target.IsStunned()
                           && _itemController.GetActiveWeapon().ItemDefinition == flamethrower));
        }
    }
}
