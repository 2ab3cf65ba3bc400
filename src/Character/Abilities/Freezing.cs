/*
 * Builds up and drains a freezing meter for a character while the ability is active. Freeze starts
 * the ability and makes the meter rise over freezingTime toward its maximum of 99; once full, it
 * damages health every frequencyDamage seconds. Unfreeze makes the meter fall, and the ability
 * stops itself when the meter reaches zero, resetting all its state. Both calls dispatch a
 * FreezingChanged event.
 */
using ElteVan.Mimicry.Character.Events;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using Opsive.UltimateCharacterController.Character.Abilities;
using UnityEngine;

namespace ElteVan.Mimicry.Character.Abilities
{
    [DefaultState("Freezing")]
    [DefaultStartType(AbilityStartType.Manual)]
    [DefaultStopType(AbilityStopType.Manual)]
    public class Freezing : Ability
    {
        [SerializeField] private float freezingTime;
        [SerializeField] private float unfreezingTime;
        [SerializeField] private float freezingDamage;
        [SerializeField] private float frequencyDamage;
        
        private float freezingMaxValue = 99;
        
        private bool isFreezing;
        private float timeCoeff;
        
        private float lastFreezingDamage;
        private float freezingCounter;
        private float freezingCurrentValue;
        
        private SpawnedCharacter character;
        private SpawnedCharacter Character => character ??= SceneSingleton<SpawnManager>.Instance.GetCharacter(m_GameObject);

        public override bool IsConcurrent => true;
        public float FreezingCurrentValue => freezingCurrentValue;
        public float FreezingMaxValue => freezingMaxValue;

        public override void Awake()
        {
            base.Awake();

            // Scales the drain so that emptying the meter takes unfreezingTime: with freezingTime
            // 4 and unfreezingTime 8, the counter drops 0.5 per second and takes 8 s to go from 4
            // to 0.
            timeCoeff = freezingTime / unfreezingTime;
        }

        public void Freeze()
        {
            if (IsActive == false)
            {
                StartAbility();
            }
            
            isFreezing = true;
            
            // The counter may have gone below zero while draining; clamping it makes the rise
            // restart from an empty meter.
            if (freezingCounter < 0)
            {
                freezingCounter = 0;
            }
            
            EventBus.Dispatch(new FreezingChanged(Character.GameObject, true));
        }

        public void Unfreeze()
        {
            isFreezing = false;
                
            EventBus.Dispatch(new FreezingChanged(Character.GameObject, false));
        }

        public override void Update()
        {
            // Bots that are not the local player return here, so their meter never changes in this
            // class.
            if (Character.IsLocalPlayer == false && Character.Info.Type == SpawnType.Bot)
            {
                return;
            }
            
            if (isFreezing)
            {
                if (freezingCurrentValue < freezingMaxValue)
                {
                    // Lerp clamps its fraction, so the meter reaches the maximum when the counter
                    // reaches freezingTime. The value is taken before the counter moves, so it
                    // lags by one frame.
                    freezingCurrentValue = Mathf.Lerp(0, freezingMaxValue, freezingCounter / freezingTime);
                    freezingCounter += Time.deltaTime;
                }
                else
                {
                    // While the meter is full, damage is applied at most once per frequencyDamage
                    // seconds.
                    if (Time.time > lastFreezingDamage + frequencyDamage)
                    {
                        Character.Health.Damage(freezingDamage);
                        lastFreezingDamage = Time.time;
                    }
                }
            }
            else
            {
                if (freezingCurrentValue > 0)
                {
                    freezingCurrentValue = Mathf.Lerp(0, freezingMaxValue, freezingCounter / freezingTime);
                    freezingCounter -= timeCoeff * Time.deltaTime;
                }
                else
                {
                    // Stopping resets the counter, meter, damage timer and freezing flag through
                    // AbilityStopped.
                    StopAbility();
                }
            }
        }
        
        protected override void AbilityStopped(bool force)
        {
            base.AbilityStopped(force);
            
            freezingCounter = 0;
            freezingCurrentValue = 0;
            lastFreezingDamage = 0;
            isFreezing = false;
        }
    }
}
