// Opsive UCC ability stand-in — plain stand-in: abilities started and stopped through the locomotion.
using System;
using Opsive.UltimateCharacterController.Inventory;
using UnityEngine;

namespace Opsive.UltimateCharacterController.Character.Abilities
{
    [AttributeUsage(AttributeTargets.Class)]
    public class DefaultStartType : Attribute
    {
        public DefaultStartType(Ability.AbilityStartType startType) { Value = startType; }
        public Ability.AbilityStartType Value { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DefaultStopType : Attribute
    {
        public DefaultStopType(Ability.AbilityStopType stopType) { Value = stopType; }
        public Ability.AbilityStopType Value { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DefaultState : Attribute
    {
        public DefaultState(string state) { Value = state; }
        public string Value { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DefaultInputName : Attribute
    {
        public DefaultInputName(string inputName) { Value = inputName; }
        /// <summary>
        /// In this stub the index argument is dropped and only the name is kept. Opsive's attribute
        /// places the input name at that index of the ability's input names.
        /// </summary>
        public DefaultInputName(string inputName, int index) { Value = inputName; }
        public string Value { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DefaultAllowPositionalInput : Attribute
    {
        /// <summary>
        /// In this stub this attribute and the value-taking Default attributes below it store
        /// nothing, so the Ability constructor never reads them. In Opsive they set the ability's
        /// defaults.
        /// </summary>
        public DefaultAllowPositionalInput(bool allow) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DefaultAllowRotationalInput : Attribute
    {
        public DefaultAllowRotationalInput(bool allow) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class AllowDuplicateTypes : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DefaultAbilityIntData : Attribute
    {
        public DefaultAbilityIntData(int value) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DefaultAbilityIndex : Attribute
    {
        public DefaultAbilityIndex(int value) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DefaultItemStateIndex : Attribute
    {
        public DefaultItemStateIndex(int value) { }
    }

    [Serializable]
    public abstract class Ability
    {
        public enum AbilityStartType { Automatic, Manual, ButtonDown, DoublePress, LongPress, Tap, Axis, ButtonDownContinuous }

        public enum AbilityStopType { Automatic, Manual, ButtonUp, ButtonDown, ButtonToggle, LongPress, Axis }

        [SerializeField] protected bool m_Enabled = true;
        [SerializeField] protected string m_State;
        [SerializeField] protected string m_InputName;

        [NonSerialized] protected UltimateCharacterLocomotion m_CharacterLocomotion;
        [NonSerialized] protected GameObject m_GameObject;
        [NonSerialized] protected Transform m_Transform;
        [NonSerialized] protected InventoryBase m_Inventory;

        protected Ability()
        {
            var type = GetType();
            StartType = (Attribute.GetCustomAttribute(type, typeof(DefaultStartType)) as DefaultStartType)?.Value ?? AbilityStartType.Automatic;
            StopType = (Attribute.GetCustomAttribute(type, typeof(DefaultStopType)) as DefaultStopType)?.Value ?? AbilityStopType.Manual;
            m_State = (Attribute.GetCustomAttribute(type, typeof(DefaultState)) as DefaultState)?.Value;
            m_InputName = (Attribute.GetCustomAttribute(type, typeof(DefaultInputName)) as DefaultInputName)?.Value;
        }

        public bool Enabled
        {
            get => m_Enabled;
            set
            {
                m_Enabled = value;
                if (!value && IsActive)
                {
                    StopAbility(true);
                }
            }
        }

        public AbilityStartType StartType { get; set; }
        public AbilityStopType StopType { get; set; }
        public string State { get => m_State; set => m_State = value; }
        public string InputName { get => m_InputName; set => m_InputName = value; }
        public bool IsActive { get; private set; }
        public int Index { get; private set; } = -1;
        public float AbilityFloatDataParameter { get; private set; }

        public virtual bool IsConcurrent => false;
        public virtual bool CanStayActivatedOnDeath => false;
        public virtual float AbilityFloatData => -1;

        internal void Initialize(UltimateCharacterLocomotion characterLocomotion, int index)
        {
            m_CharacterLocomotion = characterLocomotion;
            m_GameObject = characterLocomotion.gameObject;
            m_Transform = characterLocomotion.transform;
            m_Inventory = m_GameObject.GetComponent<InventoryBase>();
            Index = index;
        }

        internal UltimateCharacterLocomotion Locomotion => m_CharacterLocomotion;

        /// <summary>
        /// A new ability as the engine gives each instance of a prefab: the serialized fields copied, the others as constructed.
        /// </summary>
        internal Ability Copy()
        {
            var copy = (Ability)Activator.CreateInstance(GetType(), true);
            SerializedFields.Copy(this, copy, new System.Collections.Generic.Dictionary<UnityEngine.Object, UnityEngine.Object>());
            copy.IsActive = false;
            return copy;
        }

        internal void SetActive(bool active)
        {
            IsActive = active;
        }

        public virtual void Awake()
        {
        }

        public virtual void Start()
        {
        }

        public virtual void Update()
        {
        }

        public virtual void OnDestroy()
        {
        }

        public virtual bool CanStartAbility() => true;

        public virtual bool CanStopAbility() => true;

        public virtual bool ShouldBlockAbilityStart(Ability startingAbility) => false;

        public virtual bool ShouldStopActiveAbility(Ability activeAbility) => false;

        public bool StartAbility() => m_CharacterLocomotion != null && m_CharacterLocomotion.TryStartAbility(this);

        public void StopAbility() => StopAbility(false);

        public void StopAbility(bool force)
        {
            m_CharacterLocomotion?.TryStopAbility(this, force);
        }

        protected virtual void AbilityStarted()
        {
        }

        protected virtual void AbilityStopped(bool force)
        {
        }

        internal void Started() => AbilityStarted();

        internal void Stopped(bool force) => AbilityStopped(force);

        /// <summary>
        /// In this stub dampingTime is ignored and the parameter takes the new value at once.
        /// Opsive damps the animator parameter toward the value over that time.
        /// </summary>
        protected void SetAbilityFloatDataParameter(float value, float dampingTime)
        {
            AbilityFloatDataParameter = value;
        }

        protected void SetAbilityFloatDataParameter(float value)
        {
            AbilityFloatDataParameter = value;
        }
    }
}
