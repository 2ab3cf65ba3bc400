/*
 * At Start, raises this weapon's base stats with the owning player's skills from the parent
 * SkillController. Human guns get damage and spread upgrades, and monster melee weapons get a
 * damage upgrade. Values pass by ref, so a missing skill leaves them unchanged.
 */
using Opsive.UltimateCharacterController.Items.Actions;
using ElteVan.Mimicry.Character.Upgrade;
using Photon.Pun;
using UnityEngine;

namespace ElteVan.Mimicry.Character.Weapons
{
    public class WeaponUpgrade : MonoBehaviourPun
    {
        [SerializeField] 
        private CharacterType type;
        
        private SkillController skillController;

        private void Start()
        {
            skillController = GetComponentInParent<SkillController>();

            if (type == CharacterType.Human)
            {
                var weapon = GetComponent<ShootableWeapon>();

                // Properties cannot be passed by ref, so the stats are copied into locals and
                // written back afterwards.
                float damage = weapon.DamageAmount;
                float spread = weapon.Spread;

                skillController.UpgradeSkill(CharacterType.Human, "damage", ref damage);
                skillController.UpgradeSkill(CharacterType.Human, "spread", ref spread);

                weapon.DamageAmount = damage;
                weapon.Spread = spread;
            }
            else
            {
                var weapon = GetComponent<MeleeWeapon>();
                
                float damage = weapon.DamageAmount;
                
                skillController.UpgradeSkill(CharacterType.Monster, "damage", ref damage);

                weapon.DamageAmount = damage;
            }
        }
    }
}
