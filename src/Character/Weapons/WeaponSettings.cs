/*
 * On Awake, applies the WeaponGameModeConfig that matches the current game mode to this item's
 * melee or shootable weapon action. This covers drop behaviour and damage, plus spread, fire rate,
 * recoil and impact layers for guns. It also listens for Photon player property updates, which can
 * cut a classic-mode monster's gun damage once.
 */
namespace ElteVan.Mimicry.Character.Weapons
{
    using System.Linq;
    using UnityEngine;
    using Opsive.UltimateCharacterController.Items;
    using Opsive.UltimateCharacterController.Items.Actions;
    using Opsive.UltimateCharacterController.Traits.Damage;
    using global::Photon.Pun;
    using global::Photon.Realtime;
    using ExitGames.Client.Photon;
    using ElteVan.Mimicry.Game.Modes;
    using ElteVan.Mimicry.Photon;

	[RequireComponent(typeof(Item))]
    public class WeaponSettings : MonoBehaviourPunCallbacks
    {
        [SerializeField]
        private WeaponType weaponType;
        [SerializeField] 
        private WeaponGameModeConfig[] configs;
        
        private Item item;
		private MeleeWeapon meleeWeapon;
		private ShootableWeapon shootableWeapon;

		private WeaponGameModeConfig currentConfig;
		/// <summary>
		/// Guards the damage cut so that repeated property updates do not compound it.
		/// </summary>
		private bool monsterDamageSet;
        
		private void Awake()
		{
			item = GetComponent<Item>();

			if (weaponType == WeaponType.Melee)
				meleeWeapon = GetComponent<MeleeWeapon>();
			else
				shootableWeapon = GetComponent<ShootableWeapon>();

			// Single throws unless exactly one config matches the current mode, so each mode needs
			// exactly one entry.
			currentConfig = configs.Single(x => x.gameMode == GameModeObjectsManager.CurrentGameMode);
            SetWeaponSettings();
		}

        private void SetWeaponSettings()
        {
	        item.DropConsumableItems = currentConfig.dropConsumableItems;

			if (currentConfig.dontDrop)
				item.DropPrefab = null;
	        
			if (weaponType == WeaponType.Melee)
			{
				meleeWeapon.DamageAmount = currentConfig.damageAmount;
				return;
			}
			
		    shootableWeapon.DamageAmount = currentConfig.damageAmount;
		    shootableWeapon.Spread = currentConfig.spread;
		    shootableWeapon.UseRate = currentConfig.useRate;
		    shootableWeapon.RotationRecoil = currentConfig.rotationRecoil;
		    shootableWeapon.RotationCameraRecoil = currentConfig.rotationCameraRecoil;
			
			// A zero or negative value keeps the weapon's own complete-event duration.
			if (currentConfig.useCompleteDuration > 0)
				shootableWeapon.UseCompleteEvent.Duration = currentConfig.useCompleteDuration;

			shootableWeapon.ImpactLayers = currentConfig.impactLayers;
		}

		public override void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps)
		{
			// In classic mode, a shootable weapon whose owner is a monster has its current damage
			// scaled to 60% once, e.g. 50 becomes 30; later updates leave it.
			if (changedProps.IsMonster() && GameModeObjectsManager.IsClassic && weaponType == WeaponType.Shootable)
			{
				// The owner check reads the parent's PhotonView, because the changed properties
				// may belong to any player.
				if (!monsterDamageSet && GetComponentInParent<PhotonView>().Owner?.IsMonster() == true)
				{
					monsterDamageSet = true;
					var weapon = shootableWeapon;
					weapon.DamageAmount *= 0.6f;
				}
			}
		}
    }
}
