/*
 * Refuses to equip while a Grab ability is active. Otherwise it stops every active Use ability
 * before deferring to the base equip decision, so no use carries over, even when the base then
 * declines.
 */
using Opsive.Shared.Inventory;
using Opsive.UltimateCharacterController.Character.Abilities.Items;

namespace ElteVan.Mimicry.Character.Abilities
{
    public class EquipUnequip : Opsive.UltimateCharacterController.Character.Abilities.Items.EquipUnequip
    {
        public override bool ShouldEquip(IItemIdentifier itemIdentifier, int slotID, int amount)
        {
            if (m_CharacterLocomotion.IsAbilityTypeActive<Grab>())
            {
                return false;
            }
            
            foreach (Use use in m_CharacterLocomotion.GetAbilities<Use>())
            {
                if (use.IsActive)
                {
                    use.StopAbility();
                }
            }
            
            return base.ShouldEquip(itemIdentifier, slotID, amount);
        }
    }
}
