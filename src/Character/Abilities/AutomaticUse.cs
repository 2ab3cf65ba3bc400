/*
 * Fires the equipped item automatically on non-standalone platforms instead of on a use button.
 * The ability starts itself whenever CanAutomaticUse holds, and Update stops it as soon as the
 * condition no longer holds. Firing therefore follows the state of the aim, reload, stun, monster
 * form and look-at abilities. The deathmatch auto-fire flag is recomputed when the setting changes
 * and selects which aiming condition applies.
 */
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.User.Settings;
using ElteVan.Mimicry.User.Settings.Events;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using Opsive.UltimateCharacterController.Character.Abilities;
using Opsive.UltimateCharacterController.Character.Abilities.Items;

namespace ElteVan.Mimicry.Character.Abilities
{
    [DefaultState("Use")]
    [DefaultItemStateIndex(2)]
    [DefaultStartType(AbilityStartType.Automatic)]
    [DefaultStopType(AbilityStopType.Manual)]
    public class AutomaticUse : Use
    {
        private Aim aim;
        private Reload reload;
        private MonsterForm monsterForm;
        private Stunning stunning;
        private LookAtRemoteCharacter lookAtRemoteCharacter;
        private bool autoFireDeathmatch;  
        private readonly Subscriptions subscriptions = new();        
        
        public override void Awake()
        {
            base.Awake();
            // Aim, reload and look-at are used below without null checks, so the character must
            // have them; stunning and monster form are checked with null-conditional access in
            // some places.
            aim = m_CharacterLocomotion.GetAbility<Aim>();
            reload = m_CharacterLocomotion.GetAbility<Reload>();
            monsterForm = m_CharacterLocomotion.GetAbility<MonsterForm>();
            stunning = m_CharacterLocomotion.GetAbility<Stunning>();
            lookAtRemoteCharacter = m_CharacterLocomotion.GetAbility<LookAtRemoteCharacter>();
            
            subscriptions.Add(EventBus.Subscribe<AutoFireDeathmatchChanged>(UpdateAutoFire));
            UpdateAutoFire();
        }
        
        private void UpdateAutoFire()
        {
            autoFireDeathmatch = GameModeObjectsManager.IsDeathmatch && GameManager.Instance.Platform != Platform.Standalone && SettingsManager.Instance.AutoFireDeathmatch;
        }

        public override bool CanStartAbility()
        {
            return CanAutomaticUse() && base.CanStartAbility();
        }
        
        public override void Update()
        {
            base.Update();
            
            if (CanAutomaticUse() == false)
            {
                // The stop is forced while monster form is active.
                StopAbility(monsterForm?.IsActive == true);
            }
        }

        private bool CanAutomaticUse()
        {
            // Firing requires no reload and no stun, plus one of three cases: aiming with
            // auto-fire off; auto-fire on, aiming, and a remote character being looked at; or
            // auto-fire on with monster form able to attack.
            return GameManager.Instance.Platform != Platform.Standalone &&
                   reload.IsActive == false && 
                   stunning?.IsActive != true && 
                   (aim.IsActive && autoFireDeathmatch == false || autoFireDeathmatch && aim.IsActive && lookAtRemoteCharacter.RemoteCharacter || 
                   autoFireDeathmatch && monsterForm.CanAttack);
        }
        
        public override void OnDestroy()
        {
            base.OnDestroy();
            subscriptions.UnsubscribeAll();
        }
    }
}
