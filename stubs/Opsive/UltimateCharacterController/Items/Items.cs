// Opsive UCC items and item actions stand-in — plain stand-in: items keep their definition and settings and show or hide their
// visible object; weapons keep their values,
// a shootable weapon fires a hitscan shot from its clip, or its projectile when it has one, reloads the clip from the character's
// rounds, and tells the character each change of its clip; a melee weapon hits what stands in its reach ahead.
using System;
using Opsive.Shared.Inventory;
using Opsive.UltimateCharacterController.Utility;
using UnityEngine;

namespace Opsive.UltimateCharacterController.Items
{
    public class Item : MonoBehaviour
    {
        [SerializeField] protected ItemDefinitionBase m_ItemDefinition;
        [SerializeField] protected int m_SlotID;
        [SerializeField] protected Sprite m_Icon;
        [SerializeField] protected GameObject m_DropPrefab;
        [SerializeField] protected bool m_DropConsumableItems = true;
        [SerializeField] protected GameObject m_VisibleObject;

        public ItemDefinitionBase ItemDefinition { get => m_ItemDefinition; set => m_ItemDefinition = value; }
        public IItemIdentifier ItemIdentifier => m_ItemDefinition;
        public int SlotID { get => m_SlotID; set => m_SlotID = value; }
        public Sprite Icon { get => m_Icon; set => m_Icon = value; }
        public GameObject DropPrefab { get => m_DropPrefab; set => m_DropPrefab = value; }
        public bool DropConsumableItems { get => m_DropConsumableItems; set => m_DropConsumableItems = value; }
        public GameObject VisibleObject { get => m_VisibleObject; set => m_VisibleObject = value; }
        public bool VisibleObjectActive { get; private set; }

        public void SetVisibleObjectActive(bool active, bool hasItem)
        {
            VisibleObjectActive = active && hasItem;
            if (m_VisibleObject != null)
            {
                m_VisibleObject.SetActive(VisibleObjectActive);
            }
        }
    }
}

namespace Opsive.UltimateCharacterController.Items.Actions
{
    public class ItemAction : MonoBehaviour
    {
        /// <summary>
        /// The health of what the ray hits first on the layers within the distance takes the amount from the character.
        /// </summary>
        internal void Hit(GameObject character, Vector3 origin, Vector3 direction, float distance, LayerMask layers, float amount)
        {
            if (Physics.Raycast(origin, direction, out var hit, distance, layers, QueryTriggerInteraction.Ignore)
                && hit.collider.GetComponentInParent<Traits.Health>() is { } health)
            {
                health.OnDamage(amount, hit.point, direction, 0, 1, 0, character, this, hit.collider);
            }
        }
    }

    [Serializable]
    public class AnimationEventTrigger
    {
        [SerializeField] protected float m_Duration;

        public float Duration { get => m_Duration; set => m_Duration = value; }
    }

    public class ShootableWeapon : ItemAction
    {
        [SerializeField] protected float m_DamageAmount = 10;
        [SerializeField] protected float m_Spread;
        [SerializeField] protected float m_UseRate = 0.1f;
        [SerializeField] protected MinMaxVector3 m_RotationRecoil;
        [SerializeField] protected MinMaxVector3 m_RotationCameraRecoil;
        [SerializeField] protected AnimationEventTrigger m_UseCompleteEvent = new AnimationEventTrigger();
        [SerializeField] protected LayerMask m_ImpactLayers;
        [SerializeField] protected ItemDefinitionBase m_ConsumableItemDefinition;
        [SerializeField] protected int m_ClipSize = 50;
        [SerializeField] protected int m_ClipRemaining;
        [SerializeField] protected GameObject m_Projectile;
        [SerializeField] protected float m_ProjectileFireVelocityMagnitude = 10;

        public float DamageAmount { get => m_DamageAmount; set => m_DamageAmount = value; }
        public float Spread { get => m_Spread; set => m_Spread = value; }
        public float UseRate { get => m_UseRate; set => m_UseRate = value; }
        public MinMaxVector3 RotationRecoil { get => m_RotationRecoil; set => m_RotationRecoil = value; }
        public MinMaxVector3 RotationCameraRecoil { get => m_RotationCameraRecoil; set => m_RotationCameraRecoil = value; }
        public AnimationEventTrigger UseCompleteEvent { get => m_UseCompleteEvent; set => m_UseCompleteEvent = value; }
        public LayerMask ImpactLayers { get => m_ImpactLayers; set => m_ImpactLayers = value; }
        public ItemDefinitionBase ConsumableItemDefinition { get => m_ConsumableItemDefinition; set => m_ConsumableItemDefinition = value; }
        public GameObject Projectile { get => m_Projectile; set => m_Projectile = value; }

        public int ClipSize { get => m_ClipSize; set => m_ClipSize = value; }

        public int GetConsumableItemIdentifierAmount() => m_ClipRemaining;

        /// <summary>
        /// Moves as many of the character's rounds of the consumable item into the clip as it has room for.
        /// </summary>
        internal void ReloadClip(Inventory.InventoryBase inventory)
        {
            var amount = Math.Min(m_ClipSize - m_ClipRemaining, inventory.GetItemIdentifierAmount(m_ConsumableItemDefinition));
            m_ClipRemaining += amount;
            inventory.AdjustItemIdentifierAmount(m_ConsumableItemDefinition, -amount);
            ClipChanged(inventory.gameObject);
        }

        /// <summary>
        /// The character's listeners hear the item, its consumable item and the clip's new count.
        /// </summary>
        private void ClipChanged(GameObject character)
        {
            Opsive.Shared.Events.EventHandler.ExecuteEvent<Item, IItemIdentifier, int>(character, "OnItemUseConsumableItemIdentifier",
                GetComponent<Item>(), m_ConsumableItemDefinition, m_ClipRemaining);
        }

        /// <summary>
        /// One hitscan shot from the clip: the health of what the ray hits first on the impact layers takes the damage amount;
        /// with a projectile, a copy of it flies off along the direction instead.
        /// </summary>
        internal void Fire(GameObject character, Vector3 origin, Vector3 direction)
        {
            if (m_ClipRemaining <= 0)
            {
                return;
            }
            m_ClipRemaining--;
            ClipChanged(character);
            if (m_Projectile != null)
            {
                UnityEngine.Object.Instantiate(m_Projectile, origin, Quaternion.LookRotation(direction)).GetComponent<Objects.Projectile>()
                    .Initialize(direction * m_ProjectileFireVelocityMagnitude, m_DamageAmount, m_ImpactLayers, character);
                return;
            }
            Hit(character, origin, direction, 1000f, m_ImpactLayers, m_DamageAmount);
        }
    }

    public class MeleeWeapon : ItemAction
    {
        // How far ahead a swing reaches (the stand-in has no hitboxes).
        private const float Reach = 2.5f;

        [SerializeField] protected float m_DamageAmount = 10;
        [SerializeField] protected LayerMask m_ImpactLayers;

        public float DamageAmount { get => m_DamageAmount; set => m_DamageAmount = value; }
        public LayerMask ImpactLayers { get => m_ImpactLayers; set => m_ImpactLayers = value; }

        /// <summary>
        /// One swing: the health of what stands first within reach ahead takes the damage amount.
        /// </summary>
        internal void Swing(GameObject character, Vector3 origin, Vector3 direction) => Hit(character, origin, direction, Reach, m_ImpactLayers, m_DamageAmount);
    }
}
