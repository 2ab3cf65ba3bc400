// Opsive UCC character locomotion stand-in — plain stand-in: holds the abilities, starts/stops them (also by their input and stop type, while gameplay input is on and the character lives), keeps movement values.
using System;
using System.Collections.Generic;
using System.Linq;
using Opsive.Shared.Events;
using Opsive.UltimateCharacterController.Character.Abilities;
using Opsive.UltimateCharacterController.Character.MovementTypes;
using UnityEngine;
using EventHandler = Opsive.Shared.Events.EventHandler;

namespace Opsive.UltimateCharacterController.Character
{
    public interface ILookSource
    {
        GameObject GameObject { get; }
        Transform Transform { get; }
        Vector3 LookPosition();
        Vector3 LookDirection(bool characterLookDirection);
    }

    public class UltimateCharacterLocomotion : MonoBehaviour
    {
        [SerializeReference] protected Ability[] m_Abilities = new Ability[0];
        [SerializeField] protected float m_MotorRotationSpeed = 10f;

        [NonSerialized] private List<MovementType> movementTypes = new List<MovementType>();
        [NonSerialized] private bool initialized;
        [NonSerialized] private bool gameplayInput = true;
        [NonSerialized] private bool dead;

        public Ability[] Abilities
        {
            get
            {
                EnsureInitialized();
                return m_Abilities;
            }
            set
            {
                m_Abilities = value ?? new Ability[0];
                if (initialized)
                {
                    InitializeAbilities();
                }
            }
        }

        public GameObject GameObject => gameObject;
        public ILookSource LookSource { get; set; }
        public MovementType ActiveMovementType { get; private set; }
        public float MotorRotationSpeed { get => m_MotorRotationSpeed; set => m_MotorRotationSpeed = value; }
        public Vector3 Velocity { get; set; }
        public Vector3 Up => transform.up;
        /// <summary>
        /// In this stub Grounded and Velocity are plain settable values that start as true and
        /// zero. Nothing here computes them from collisions or motion, as Opsive's locomotion does.
        /// </summary>
        public bool Grounded { get; set; } = true;

        protected virtual void Awake()
        {
            EnsureInitialized();
        }

        private void EnsureInitialized()
        {
            if (initialized)
            {
                return;
            }
            initialized = true;
            InitializeAbilities();
            EventHandler.RegisterEvent<Vector3, Vector3, GameObject>(gameObject, "OnDeath", OnDeath);
            EventHandler.RegisterEvent<bool>(gameObject, "OnEnableGameplayInput", OnEnableGameplayInput);
            EventHandler.RegisterEvent(gameObject, "OnRespawn", OnRespawn);
        }

        private void InitializeAbilities()
        {
            for (var i = 0; i < m_Abilities.Length; i++)
            {
                // A copied prefab shares its ability objects with the original: each character gets its own.
                if (m_Abilities[i].Locomotion != this)
                {
                    m_Abilities[i] = m_Abilities[i].Copy();
                    Remap(m_Abilities[i]);
                }
                m_Abilities[i].Initialize(this, i);
            }
            foreach (var ability in m_Abilities)
            {
                ability.Awake();
            }
        }

        // The local player's character (not a bot's room object) starts and stops abilities by their input button, as the player input component does,
        // and reads no input while the game has turned its gameplay input off, nor from the character's death to its respawn.
        private bool IsInputButtonDown(string inputName) => IsInputButton(inputName, false);

        private void OnEnableGameplayInput(bool enable) => gameplayInput = enable;

        private void OnRespawn() => dead = false;

        /// <summary>
        /// In this stub the locomotion itself reads buttons straight from Rewired player 0, and
        /// only on a character whose PhotonView is its own and has an owner. In Opsive the
        /// locomotion reads no input: the handler component decides from player input when an
        /// ability starts or stops.
        /// </summary>
        private bool IsInputButton(string inputName, bool up) => gameplayInput && !dead && !string.IsNullOrEmpty(inputName) && Rewired.ReInput.isReady
            && GetComponent<global::Photon.Pun.PhotonView>() is { IsMine: true, Owner: not null }
            && (up ? Rewired.ReInput.players.GetPlayer(0).GetButtonUp(inputName) : Rewired.ReInput.players.GetPlayer(0).GetButtonDown(inputName));

        private bool IsStopInput(Ability ability) => ability.StopType switch
        {
            Ability.AbilityStopType.ButtonDown or Ability.AbilityStopType.ButtonToggle => IsInputButton(ability.InputName, false),
            Ability.AbilityStopType.ButtonUp => IsInputButton(ability.InputName, true),
            _ => false
        };

        /// <summary>
        /// Points an ability's references into another character (the prefab) at the same objects
        /// of this character, as an instantiated prefab's references are.
        /// </summary>
        private void Remap(Ability ability)
        {
            for (var type = ability.GetType(); type != typeof(Ability); type = type.BaseType)
            {
                foreach (var field in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    if (field.GetValue(ability) is Array array && field.FieldType.GetElementType().IsSubclassOf(typeof(UnityEngine.Object)))
                    {
                        var copy = Array.CreateInstance(field.FieldType.GetElementType(), array.Length);
                        for (var i = 0; i < array.Length; i++)
                        {
                            copy.SetValue(Mine(array.GetValue(i), field.FieldType.GetElementType()), i);
                        }
                        field.SetValue(ability, copy);
                    }
                    else
                    {
                        field.SetValue(ability, Mine(field.GetValue(ability), field.FieldType));
                    }
                }
            }
        }

        private object Mine(object value, Type type)
        {
            var target = value switch { GameObject o when o != null => o.transform, Component c when c != null => c.transform, _ => null };
            var source = target == null ? null : target.GetComponentInParent<UltimateCharacterLocomotion>(true);
            if (source == null || source == this)
            {
                return value;
            }
            var path = "";
            for (var t = target; t != source.transform; t = t.parent)
            {
                path = path.Length == 0 ? t.name : t.name + "/" + path;
            }
            var mine = path.Length == 0 ? transform : transform.Find(path);
            return mine == null ? value : type == typeof(GameObject) ? mine.gameObject : mine.GetComponent(type);
        }

        public virtual void Start()
        {
            foreach (var ability in m_Abilities)
            {
                ability.Start();
            }
        }

        protected virtual void Update()
        {
            // A copy that another client owns starts nothing by itself: its owner's starts come over the network.
            var view = GetComponent<Photon.Pun.PhotonView>();
            var owned = view == null || view.IsMine;
            foreach (var ability in m_Abilities)
            {
                if (ability.IsActive && owned && IsStopInput(ability))
                {
                    TryStopAbility(ability);
                }
                else if (ability.IsActive)
                {
                    ability.Update();
                }
                else if (owned && ability.StartType == Ability.AbilityStartType.Automatic && ability.Enabled)
                {
                    TryStartAbility(ability);
                }
                else if (owned && ability.StartType is Ability.AbilityStartType.ButtonDown or Ability.AbilityStartType.ButtonDownContinuous && IsInputButtonDown(ability.InputName))
                {
                    TryStartAbility(ability);
                }
            }
        }

        protected virtual void OnDestroy()
        {
            EventHandler.UnregisterEvent<Vector3, Vector3, GameObject>(gameObject, "OnDeath", OnDeath);
            EventHandler.UnregisterEvent<bool>(gameObject, "OnEnableGameplayInput", OnEnableGameplayInput);
            EventHandler.UnregisterEvent(gameObject, "OnRespawn", OnRespawn);
            foreach (var ability in m_Abilities)
            {
                ability.OnDestroy();
            }
        }

        private void OnDeath(Vector3 position, Vector3 force, GameObject attacker)
        {
            dead = true;
            foreach (var ability in m_Abilities)
            {
                if (ability.IsActive && !ability.CanStayActivatedOnDeath)
                {
                    TryStopAbility(ability, true);
                }
            }
        }

        public T GetAbility<T>() where T : Ability => Abilities.OfType<T>().FirstOrDefault();

        public T[] GetAbilities<T>() where T : Ability => Abilities.OfType<T>().ToArray();

        public bool IsAbilityTypeActive<T>() where T : Ability => Abilities.OfType<T>().Any(a => a.IsActive);

        public bool TryStartAbility(Ability ability) => TryStartAbility(ability, false);

        public bool TryStartAbility(Ability ability, bool ignorePriority)
        {
            if (ability == null || ability.IsActive || !ability.Enabled || !ability.CanStartAbility())
            {
                return false;
            }
            foreach (var active in m_Abilities)
            {
                if (active.IsActive && active.ShouldBlockAbilityStart(ability))
                {
                    return false;
                }
            }
            foreach (var active in m_Abilities)
            {
                if (active.IsActive && ability.ShouldStopActiveAbility(active))
                {
                    TryStopAbility(active, true);
                }
            }
            ability.SetActive(true);
            ability.Started();
            EventHandler.ExecuteEvent(gameObject, "OnCharacterAbilityActive", ability, true);
            return true;
        }

        public bool TryStopAbility(Ability ability) => TryStopAbility(ability, false);

        public bool TryStopAbility(Ability ability, bool force)
        {
            if (ability == null || !ability.IsActive || (!force && !ability.CanStopAbility()))
            {
                return false;
            }
            ability.SetActive(false);
            ability.Stopped(force);
            EventHandler.ExecuteEvent(gameObject, "OnCharacterAbilityActive", ability, false);
            return true;
        }

        public void SetMovementType(Type type)
        {
            if (type == null || ActiveMovementType?.GetType() == type)
            {
                return;
            }
            var movementType = movementTypes.FirstOrDefault(m => m.GetType() == type);
            if (movementType == null)
            {
                movementType = (MovementType)Activator.CreateInstance(type);
                movementType.Initialize(this);
                movementTypes.Add(movementType);
            }
            ActiveMovementType = movementType;
        }

        public void SetPosition(Vector3 position) => SetPosition(position, true);

        public void SetPosition(Vector3 position, bool force)
        {
            transform.position = position;
        }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            transform.position = position;
            transform.rotation = rotation;
        }

        /// <summary>
        /// In this stub frames, scaleByMass and scaleByTime are ignored: the whole force is added
        /// to Velocity at once, and nothing in this stub moves the character by Velocity. Opsive
        /// spreads the force over the given frames and applies it to the motion.
        /// </summary>
        public void AddForce(Vector3 force, int frames, bool scaleByMass, bool scaleByTime)
        {
            Velocity += force;
        }
    }

    /// <summary>
    /// In this stub the handler only holds two movement values and reads no input. Opsive's handler
    /// feeds player input to the locomotion and its abilities.
    /// </summary>
    public class UltimateCharacterLocomotionHandler : MonoBehaviour
    {
        public float HorizontalMovement { get; set; }
        public float ForwardMovement { get; set; }
    }
}
