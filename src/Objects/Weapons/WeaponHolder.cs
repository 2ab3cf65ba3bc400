/*
 * Holds four weapon pickups and keeps at most one of them active. Each Activate method selects
 * one, and DeactivateAll selects none. IsActiveWeapon reports whether any is active.
 */
using Opsive.UltimateCharacterController.AddOns.Multiplayer.PhotonPun.Objects;
using UnityEngine;

namespace ElteVan.Mimicry.Objects.Weapons
{
    public class WeaponHolder : MonoBehaviour
    {
        [SerializeField] private PunItemPickup pistol;
        
        [SerializeField] private PunItemPickup shotgun;
        
        [SerializeField] private PunItemPickup flamethrower;
        
        [SerializeField] private PunItemPickup rifle;

        /// <summary>
        /// Uses activeSelf, so a pickup counts as active even if a parent is inactive.
        /// </summary>
        public bool IsActiveWeapon => pistol.gameObject.activeSelf
                                      || shotgun.gameObject.activeSelf
                                      || flamethrower.gameObject.activeSelf
                                      || rifle.gameObject.activeSelf;
        
        public void ActivatePistol()
        {
            ActivateWeapon(pistol);
        }
        
        public void ActivateShotgun()
        {
            ActivateWeapon(shotgun);
        }
        
        public void ActivateFlamethrower()
        {
            ActivateWeapon(flamethrower);
        }
        
        public void ActivateRifle()
        {
            ActivateWeapon(rifle);
        }
        
        public void DeactivateAll()
        {
            ActivateWeapon(null);
        }

        /// <summary>
        /// Each pickup is active only if it is the argument; null deactivates all four.
        /// </summary>
        private void ActivateWeapon(PunItemPickup weapon)
        {
            pistol.gameObject.SetActive(pistol == weapon);
            shotgun.gameObject.SetActive(shotgun == weapon);
            flamethrower.gameObject.SetActive(flamethrower == weapon);
            rifle.gameObject.SetActive(rifle == weapon);
        }
    }
}
