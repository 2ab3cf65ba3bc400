/*
 * A crouch height change that can run alongside other abilities and also varies the animator's
 * AbilityFloatData while crouched. On start it picks a random variant, then keeps re-picking it at
 * random intervals between the minimum and maximum durations until the ability stops. After each
 * pick, Update sends the value to the animator over a short damping window that shrinks each
 * frame. A local player also gets a light vibration on start.
 */
using Opsive.Shared.Game;
using Opsive.UltimateCharacterController.Character.Abilities;
using Opsive.UltimateCharacterController.Utility;
using UnityEngine;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Utility;

namespace ElteVan.Mimicry.Character.Abilities
{
    [AllowDuplicateTypes]
    [DefaultAbilityIntData(1)]
    [DefaultAbilityIndex(3)]
    [DefaultStartType(AbilityStartType.ButtonDown)] // Start/Stop on the same input.
    [DefaultStopType(AbilityStopType.ButtonToggle)]
    [DefaultInputName("Crouch")]
    [DefaultState("Crouch")]
    public class Crouch : HeightChange
    {
        [Tooltip("The minimum amount of time that the current AbilityFloatData value should be set.")]
        [SerializeField] protected float m_MinDuration = 5;
        [Tooltip("The maximum amount of time that the current AbilityFloatData value should be set.")]
        [SerializeField] protected float m_MaxDuration = 10;
        [Tooltip("The maximum AbilityFloatData animator parameter.")]
        [SerializeField] protected float m_MaxAbilityFloatDataValue;
        
        public override bool IsConcurrent => true;
        public override float AbilityFloatData => m_AbilityFloatDataValue;
        
        private bool initialized;
        private float m_AbilityFloatDataValue;
        private ScheduledEventBase m_FloatChangeEvent;
        private float m_DampingTime = 0.5f;
        private float m_TimeValue;
        private SpawnedCharacter character;
        
        /// <summary>
        /// Resolved from the spawn manager on first use and cached.
        /// </summary>
        private SpawnedCharacter Character => character ??= SceneSingleton<SpawnManager>.Instance.GetCharacter(m_GameObject);

        public override void Start()
        {
            base.Start();
            initialized = true;
        }

        protected override void AbilityStarted()
        {
            // Runs Start first if the ability starts before it has been initialized.
            if (initialized == false)
            {
                Start();
            }
            base.AbilityStarted();
            DetermineAbilityFloatDataValue();
            PlayVibration();
        }
        
        private void PlayVibration()
        {
            if (Character.IsLocalPlayer)
            {
                GameManager.Instance.VibrationManager.PlayLightVibration();
            }
        }

        private void DetermineAbilityFloatDataValue()
        {
            // Integer Random.Range excludes its upper bound, so adding one makes the maximum
            // reachable: with a maximum of 3 the value is 1, 2 or 3.
            m_AbilityFloatDataValue = Random.Range(1, (int)(m_MaxAbilityFloatDataValue + 1));
            m_TimeValue = m_DampingTime;
            // Each call schedules the next one, forming a chain that only AbilityStopped cancels.
            m_FloatChangeEvent = SchedulerBase.ScheduleFixed(Random.Range(m_MinDuration, m_MaxDuration), DetermineAbilityFloatDataValue);
        }
        
        public override void Update()
        {
            // Once the 0.5 s window has run out, the parameter is no longer written until the next
            // pick resets the window.
            if (m_TimeValue < 0)
            {
                return;
            }
            
            SetAbilityFloatDataParameter(m_AbilityFloatDataValue, m_TimeValue);
            m_TimeValue -= Time.deltaTime;
        }
        
        protected override void AbilityStopped(bool force)
        {
            base.AbilityStopped(force);
            SchedulerBase.Cancel(m_FloatChangeEvent);
            m_FloatChangeEvent = null;
        }
    }
}
