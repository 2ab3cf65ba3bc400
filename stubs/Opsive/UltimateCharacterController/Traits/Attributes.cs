// Opsive UCC attributes stand-in — plain stand-in: named values clamped to min/max, with the value event and auto increase/decrease.
using System;
using Opsive.Shared.Events;
using UnityEngine;
using EventHandler = Opsive.Shared.Events.EventHandler;

namespace Opsive.UltimateCharacterController.Traits
{
    [Serializable]
    public class Attribute
    {
        public enum AutoUpdateValue { None, Decrease, Increase }

        [SerializeField] protected string m_Name = "Health";
        [SerializeField] protected float m_MinValue;
        [SerializeField] protected float m_MaxValue = 100;
        [SerializeField] protected float m_Value = 100;
        [SerializeField] protected AutoUpdateValue m_AutoUpdateValueType;
        [SerializeField] protected float m_AutoUpdateStartDelay = 1;
        [SerializeField] protected float m_AutoUpdateInterval = 0.1f;
        [SerializeField] protected float m_AutoUpdateAmount = 0.2f;

        [NonSerialized] private GameObject owner;
        [NonSerialized] private float startValue = float.NaN;
        [NonSerialized] internal float NextAutoUpdate;

        public Attribute()
        {
        }

        public Attribute(string name, float value)
        {
            m_Name = name;
            m_Value = m_MaxValue = value;
        }

        public string Name { get => m_Name; set => m_Name = value; }

        public float MinValue
        {
            get => m_MinValue;
            set
            {
                m_MinValue = value;
                Value = m_Value;
            }
        }

        public float MaxValue
        {
            get => m_MaxValue;
            set
            {
                m_MaxValue = value;
                Value = m_Value;
            }
        }

        public float Value
        {
            get => m_Value;
            set
            {
                var clamped = Mathf.Clamp(value, m_MinValue, m_MaxValue);
                if (clamped < m_Value)
                {
                    NextAutoUpdate = Time.time + m_AutoUpdateStartDelay;
                }
                var changed = clamped != m_Value;
                m_Value = clamped;
                if (changed && owner != null)
                {
                    EventHandler.ExecuteEvent(owner, "OnAttributeUpdateValue", this);
                }
            }
        }

        public AutoUpdateValue AutoUpdateValueType { get => m_AutoUpdateValueType; set => m_AutoUpdateValueType = value; }
        public float AutoUpdateStartDelay { get => m_AutoUpdateStartDelay; set => m_AutoUpdateStartDelay = value; }
        public float AutoUpdateInterval { get => m_AutoUpdateInterval; set => m_AutoUpdateInterval = value; }
        public float AutoUpdateAmount { get => m_AutoUpdateAmount; set => m_AutoUpdateAmount = value; }

        internal void Initialize(GameObject gameObject)
        {
            owner = gameObject;
            startValue = m_Value;
        }

        public bool IsValid(float amount)
        {
            var value = m_Value + amount;
            return value >= m_MinValue && value <= m_MaxValue;
        }

        public void ResetValue()
        {
            Value = float.IsNaN(startValue) ? m_MaxValue : startValue;
        }

        internal void AutoUpdate()
        {
            if (m_AutoUpdateValueType == AutoUpdateValue.None || Time.time < NextAutoUpdate)
            {
                return;
            }
            NextAutoUpdate = Time.time + m_AutoUpdateInterval;
            if (m_AutoUpdateValueType == AutoUpdateValue.Increase && m_Value < m_MaxValue)
            {
                Value = m_Value + m_AutoUpdateAmount;
                NextAutoUpdate = Time.time + m_AutoUpdateInterval;
            }
            else if (m_AutoUpdateValueType == AutoUpdateValue.Decrease && m_Value > m_MinValue)
            {
                Value = m_Value - m_AutoUpdateAmount;
                NextAutoUpdate = Time.time + m_AutoUpdateInterval;
            }
        }
    }

    public class AttributeManager : MonoBehaviour
    {
        [SerializeField] protected Attribute[] m_Attributes = { new Attribute("Health", 100) };

        public Attribute[] Attributes
        {
            get => m_Attributes;
            set
            {
                m_Attributes = value ?? new Attribute[0];
                Initialize();
            }
        }

        protected virtual void Awake()
        {
            Initialize();
        }

        private void Initialize()
        {
            foreach (var attribute in m_Attributes)
            {
                attribute.Initialize(gameObject);
            }
        }

        protected virtual void Update()
        {
            foreach (var attribute in m_Attributes)
            {
                attribute.AutoUpdate();
            }
        }

        public Attribute GetAttribute(string name) => Array.Find(m_Attributes, a => a.Name == name);
    }
}
