// Opsive UCC character components stand-in — plain stand-in: foot effects and layer manager keep values only.
using System;
using Opsive.UltimateCharacterController.Networking;
using UnityEngine;

namespace Opsive.UltimateCharacterController.Character
{
    public class CharacterLayerManager : MonoBehaviour
    {
        [SerializeField] protected LayerMask m_SolidObjectLayers;

        public LayerMask SolidObjectLayers { get => m_SolidObjectLayers; set => m_SolidObjectLayers = value; }
    }

    public class CharacterFootEffects : MonoBehaviour
    {
        [NonSerialized] protected UltimateCharacterLocomotion m_CharacterLocomotion;
        [NonSerialized] protected GameObject m_GameObject;
        [NonSerialized] protected Transform m_Transform;
        [NonSerialized] protected CharacterLayerManager m_CharacterLayerManager;
        [NonSerialized] protected INetworkInfo m_NetworkInfo;
        protected bool m_CanPlaceFootstep = true;

        public bool CanPlaceFootstep { get => m_CanPlaceFootstep; set => m_CanPlaceFootstep = value; }

        protected virtual void Awake()
        {
            InitComponents();
        }

        protected virtual void InitComponents()
        {
            m_GameObject = gameObject;
            m_Transform = transform;
            m_CharacterLocomotion = m_GameObject.GetComponentInParent<UltimateCharacterLocomotion>();
            m_CharacterLayerManager = m_GameObject.GetComponentInParent<CharacterLayerManager>();
            m_NetworkInfo = m_GameObject.GetComponentInParent<INetworkInfo>();
        }

        /// <summary>
        /// Empty in this stub, so no footprint is ever placed and CanPlaceFootstep changes nothing.
        /// Opsive's foot effects detect and place footsteps from this loop.
        /// </summary>
        protected virtual void FixedUpdate()
        {
        }
    }

    public class LocalLookSource : MonoBehaviour, ILookSource
    {
        [SerializeField] protected Transform m_Target;

        public GameObject GameObject => gameObject;
        public Transform Transform => transform;
        public Transform Target { get => m_Target; set => m_Target = value; }

        protected virtual void Awake()
        {
            var characterLocomotion = GetComponentInParent<UltimateCharacterLocomotion>();
            if (characterLocomotion != null)
            {
                characterLocomotion.LookSource = this;
            }
        }

        public Vector3 LookPosition() => transform.position;

        public Vector3 LookDirection(bool characterLookDirection)
        {
            return m_Target != null ? (m_Target.position - transform.position).normalized : transform.forward;
        }
    }
}
