// Opsive UCC built-in abilities stand-in — plain stand-in: the ability types the game derives from or looks up, with the members it calls;
// detection by a forward ray, an interact with the interactable in reach, a use that fires the active weapon and a reload that
// loads its empty clip from the rounds held.
using System.Linq;
using Opsive.Shared.Events;
using Opsive.Shared.Inventory;
using Opsive.UltimateCharacterController.Items;
using Opsive.UltimateCharacterController.Items.Actions;
using Opsive.UltimateCharacterController.Traits;
using UnityEngine;
using UnityEngine.AI;

namespace Opsive.UltimateCharacterController.Character.Abilities
{
    public class HeightChange : Ability
    {
    }

    public class SpeedChange : Ability
    {
        [SerializeField] protected float m_SpeedChangeMultiplier = 2;

        public float SpeedChangeMultiplier { get => m_SpeedChangeMultiplier; set => m_SpeedChangeMultiplier = value; }
    }

    public class AlignToGround : Ability
    {
    }

    /// <summary>
    /// Detects by a ray from the character along its forward direction (the cast modes; no trigger detection).
    /// </summary>
    public abstract class DetectObjectAbilityBase : Ability
    {
        [SerializeField] protected LayerMask m_DetectLayers = ~0;
        [SerializeField] protected float m_CastDistance = 1;
        [SerializeField] protected Vector3 m_CastOffset = new Vector3(0, 1, 0);

        public GameObject DetectedObject { get; protected set; }

        public override bool CanStartAbility()
        {
            DetectedObject = Physics.Raycast(m_Transform.TransformPoint(m_CastOffset), m_Transform.forward, out var hit, m_CastDistance, m_DetectLayers, QueryTriggerInteraction.Ignore)
                && ValidateObject(hit.collider.gameObject, hit) ? hit.collider.gameObject : null;
            return DetectedObject != null && base.CanStartAbility();
        }

        protected virtual bool ValidateObject(GameObject obj, RaycastHit? raycastHit) => obj != null;
    }

    /// <summary>
    /// On the interact input, interacts with the nearest interactable within reach that allows it (reach by
    /// distance from the character, as no trigger reports it) and stops the next frame.
    /// </summary>
    [DefaultStartType(AbilityStartType.ButtonDown)]
    [DefaultInputName("Action")]
    public class Interact : Ability
    {
        private const float Reach = 2;

        [System.NonSerialized] private Interactable interactable;

        public override bool CanStartAbility()
        {
            interactable = UnityEngine.Object.FindObjectsOfType<Interactable>()
                .Where(x => Vector3.Distance(x.transform.position, m_Transform.position) <= Reach)
                .OrderBy(x => Vector3.Distance(x.transform.position, m_Transform.position))
                .FirstOrDefault(x => x.CanInteract(m_GameObject));
            return interactable != null && base.CanStartAbility();
        }

        protected override void AbilityStarted()
        {
            base.AbilityStarted();
            interactable.Interact(m_GameObject);
        }

        public override void Update()
        {
            base.Update();
            StopAbility();
        }
    }
}

namespace Opsive.UltimateCharacterController.Character.Abilities.AI
{
    public class NavMeshAgentMovement : Ability
    {
        public enum RotationOverrideMode { NoOverride, Character, NavMesh }

        [SerializeField] protected RotationOverrideMode m_RotationOverride;

        [System.NonSerialized] protected NavMeshAgent m_NavMeshAgent;

        public RotationOverrideMode RotationOverride { get => m_RotationOverride; set => m_RotationOverride = value; }

        public override void Awake()
        {
            base.Awake();
            m_NavMeshAgent = m_GameObject.GetComponent<NavMeshAgent>();
        }

        public virtual bool SetDestination(Vector3 target)
        {
            if (!IsActive)
            {
                StartAbility();
            }
            return m_NavMeshAgent.SetDestination(target);
        }
    }
}

namespace Opsive.UltimateCharacterController.Character.Abilities.Items
{
    public abstract class ItemAbility : Ability
    {
        public override bool IsConcurrent => true;
    }

    [DefaultInputName("Fire2")]
    public class Aim : ItemAbility
    {
    }

    /// <summary>
    /// A use fires the active item's shootable weapon once, or swings its melee weapon once, along the character's
    /// look direction and completes after the shootable weapon's use rate.
    /// </summary>
    public class Use : ItemAbility
    {
        private float useCompleteTime;

        protected override void AbilityStarted()
        {
            base.AbilityStarted();
            var item = m_Inventory?.GetActiveItem(0);
            var weapon = item?.GetComponent<ShootableWeapon>();
            useCompleteTime = Time.time + (weapon != null ? weapon.UseRate : 0);
            var look = m_CharacterLocomotion.LookSource;
            var origin = look?.LookPosition() ?? m_Transform.position;
            var direction = look?.LookDirection(true) ?? m_Transform.forward;
            weapon?.Fire(m_GameObject, origin, direction);
            item?.GetComponent<MeleeWeapon>()?.Swing(m_GameObject, origin, direction);
        }

        public override void Update()
        {
            base.Update();
            if (Time.time >= useCompleteTime)
            {
                StopAbility();
            }
        }

        protected override void AbilityStopped(bool force)
        {
            base.AbilityStopped(force);
            m_CharacterLocomotion.GetAbility<Reload>()?.StartAbility();
        }
    }

    /// <summary>
    /// The library's automatic reload: when the active shootable weapon's clip is empty, after a use or when rounds
    /// come into the inventory, the clip loads from the rounds of its consumable item held; the reload ends the next frame.
    /// </summary>
    public class Reload : ItemAbility
    {
        private ShootableWeapon Weapon => m_Inventory?.GetActiveItem(0)?.GetComponent<ShootableWeapon>();

        public override void Awake()
        {
            base.Awake();
            EventHandler.RegisterEvent<IItemIdentifier, int>(m_GameObject, "OnInventoryAdjustItemIdentifierAmount", OnAdjustAmount);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            EventHandler.UnregisterEvent<IItemIdentifier, int>(m_GameObject, "OnInventoryAdjustItemIdentifierAmount", OnAdjustAmount);
        }

        private void OnAdjustAmount(IItemIdentifier itemIdentifier, int amount) => StartAbility();

        public override bool CanStartAbility() => Weapon is { } weapon && weapon.GetConsumableItemIdentifierAmount() == 0
            && m_Inventory.GetItemIdentifierAmount(weapon.ConsumableItemDefinition) > 0 && base.CanStartAbility();

        protected override void AbilityStarted()
        {
            base.AbilityStarted();
            Weapon.ReloadClip(m_Inventory);
        }

        public override void Update()
        {
            base.Update();
            StopAbility();
        }
    }

    public class Drop : ItemAbility
    {
    }

    public class EquipUnequip : ItemAbility
    {
        public override void Awake()
        {
            base.Awake();
            EventHandler.RegisterEvent<Item, int, bool, bool>(m_GameObject, "OnInventoryPickupItem", OnPickupItem);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            EventHandler.UnregisterEvent<Item, int, bool, bool>(m_GameObject, "OnInventoryPickupItem", OnPickupItem);
        }

        private void OnPickupItem(Item item, int amount, bool immediatePickup, bool forceEquip)
        {
            if (forceEquip && ShouldEquip(item.ItemIdentifier, item.SlotID, amount))
            {
                m_Inventory.EquipItem(item);
            }
        }

        public virtual bool ShouldEquip(IItemIdentifier itemIdentifier, int slotID, int amount) => true;

        public void StartEquipUnequip(int itemSetIndex, bool forceEquipUnequip, bool immediateEquipUnequip)
        {
            var items = m_Inventory.GetAllItems();
            if (itemSetIndex >= 0 && itemSetIndex < items.Count)
            {
                m_Inventory.EquipItem(items[itemSetIndex]);
            }
            else
            {
                foreach (var slot in items.Select(i => i.SlotID).Distinct().ToArray())
                {
                    m_Inventory.UnequipItem(slot);
                }
            }
        }
    }
}
