/*
 * A UI slider showing one attribute of the character the camera follows, normalised between the
 * attribute's minimum and maximum. Awake finds the slider, listens on a preassigned attribute
 * manager and subscribes to CameraSwitched. On a camera switch the old manager's listener is
 * dropped and OnAttachCharacter binds the new character's manager, looks up the attribute, sets
 * the slider and decides visibility. OnUpdateValue keeps the slider in step, and OnDestroy removes
 * the listener and the subscription.
 */
namespace ElteVan.Mimicry.Character
{
    using ElteVan.Mimicry.Character.Events;
    using ElteVan.Mimicry.Game.Spawn;
    using ElteVan.Mimicry.Utility.Events;
    using ElteVan.Mimicry.Utility.Events.Subscriptions;
    using Opsive.Shared.Events;
    using Opsive.Shared.Game;
    using Opsive.UltimateCharacterController.Traits;
    using Opsive.UltimateCharacterController.UI;
    using UnityEngine;
    using UnityEngine.UI;

    public class ObservableAttributeMonitor : CharacterMonitor
    {
        [Tooltip("The name of the attribute that the UI should monitor.")]
        [SerializeField] protected string m_AttributeName = "Health";

        [Tooltip("The AttributeManager that contains the attribute. If null the character's Attribute Manager will be used.")]
        [SerializeField] protected AttributeManager m_AttributeManager;

        [Tooltip("A reference used to the slider used to show the attribute value.")]
        [SerializeField] protected Slider m_Slider;

        private Attribute m_Attribute;
        private ISubscription subscription;

        protected override void Awake()
        {
            // The slider may sit on this same object; without one the base Awake is skipped and
            // the monitor disables itself.
            if (m_Slider == null) {
                m_Slider = GetComponent<Slider>();
            }
            if (m_AttributeManager != null) {
                EventHandler.RegisterEvent<Attribute>(m_AttributeManager.gameObject, "OnAttributeUpdateValue", OnUpdateValue);
            }
            if (m_Slider != null) {
                base.Awake();
            } else {
                //If there is no dependents found then the monitor should quit.
                enabled = false;
            }

            // The subscription is made even when disabled and is kept so OnDestroy can unsubscribe
            // it.
            subscription = EventBus.Subscribe<CameraSwitched>((args) =>
            {
                OnCameraSwitched(args.character);
            });
        }

        private void OnCameraSwitched(SpawnedCharacter character)
        {
            // Unregistering before clearing stops the previous character's updates from moving the
            // slider; clearing makes OnAttachCharacter fetch the new character's manager.
            if (m_AttributeManager != null)
            {
                EventHandler.UnregisterEvent<Attribute>(m_AttributeManager.gameObject, "OnAttributeUpdateValue", OnUpdateValue);
                m_AttributeManager = null;
            }

            OnAttachCharacter(character.GameObject);
        }

        protected override void OnAttachCharacter(GameObject character)
        {
            // When reattaching to the character whose manager is already held, the listener is
            // removed first so the registration below does not add it twice.
            if (m_Character != null && m_AttributeManager != null && m_AttributeManager.gameObject == character)
            {
                EventHandler.UnregisterEvent<Attribute>(m_AttributeManager.gameObject, "OnAttributeUpdateValue", OnUpdateValue);
                m_AttributeManager = null;
            }

            base.OnAttachCharacter(character);

            // The base may leave no character attached, and then there is nothing to bind.
            if (m_Character == null) {
                return;
            }

            if (m_AttributeManager == null) {
                m_AttributeManager = m_Character.GetCachedComponent<AttributeManager>();
                EventHandler.RegisterEvent<Attribute>(m_AttributeManager.gameObject, "OnAttributeUpdateValue", OnUpdateValue);
            }

            // No need for the monitor if the Attribute Manager doesn't exist.
            if (m_AttributeManager == null) {
                enabled = false;
                gameObject.SetActive(false);
                return;
            }

            // No need for the monitor if the attribute doesn't exist.
            m_Attribute = m_AttributeManager.GetAttribute(m_AttributeName);
            if (m_Attribute == null) {
                enabled = false;
                gameObject.SetActive(false);
                return;
            }
            enabled = true;

            // Update the slider to its initial value.
            m_Slider.value = (m_Attribute.Value - m_Attribute.MinValue) / (m_Attribute.MaxValue - m_Attribute.MinValue);

            // Can the monitor be displayed?
            gameObject.SetActive(CanShowUI());
        }

        private void OnUpdateValue(Attribute attribute)
        {
            // The manager reports updates for all its attributes, so only the monitored one is
            // applied.
            if (attribute != m_Attribute) {
                return;
            }

            m_Slider.value = (m_Attribute.Value - m_Attribute.MinValue) / (m_Attribute.MaxValue - m_Attribute.MinValue);
        }

        protected override bool CanShowUI()
        {
            // The monitor stays hidden until an attribute has been found.
            return base.CanShowUI() && m_Attribute != null;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (m_AttributeManager != null) {
                EventHandler.UnregisterEvent<Attribute>(m_AttributeManager.gameObject, "OnAttributeUpdateValue", OnUpdateValue);
            }

            subscription.Unsubscribe();
        }
    }
}
