// Opsive UCC movement types stand-in — plain stand-in: the active type is kept by the locomotion, no motion is computed.
using Opsive.UltimateCharacterController.Character;
using UnityEngine;

namespace Opsive.UltimateCharacterController.Character.MovementTypes
{
    public abstract class MovementType
    {
        [System.NonSerialized] protected UltimateCharacterLocomotion m_CharacterLocomotion;
        [System.NonSerialized] protected GameObject m_GameObject;
        [System.NonSerialized] protected Transform m_Transform;

        protected ILookSource m_LookSource => m_CharacterLocomotion.LookSource;

        internal void Initialize(UltimateCharacterLocomotion characterLocomotion)
        {
            m_CharacterLocomotion = characterLocomotion;
            m_GameObject = characterLocomotion.gameObject;
            m_Transform = characterLocomotion.transform;
        }

        public abstract bool FirstPersonPerspective { get; }

        public abstract float GetDeltaYawRotation(float characterHorizontalMovement, float characterForwardMovement, float cameraHorizontalMovement, float cameraVerticalMovement);

        public abstract Vector2 GetInputVector(Vector2 inputVector);
    }
}

namespace Opsive.UltimateCharacterController.ThirdPersonController.Character.MovementTypes
{
    using Opsive.UltimateCharacterController.Character.MovementTypes;

    public class Adventure : MovementType
    {
        public override bool FirstPersonPerspective => false;

        /// <summary>
        /// Always 0 in this stub, so this movement type never turns the character. Opsive's
        /// Adventure type turns the character toward its movement direction.
        /// </summary>
        public override float GetDeltaYawRotation(float characterHorizontalMovement, float characterForwardMovement, float cameraHorizontalMovement, float cameraVerticalMovement) => 0;

        public override Vector2 GetInputVector(Vector2 inputVector) => inputVector;
    }

    public class Combat : MovementType
    {
        public override bool FirstPersonPerspective => false;

        public override float GetDeltaYawRotation(float characterHorizontalMovement, float characterForwardMovement, float cameraHorizontalMovement, float cameraVerticalMovement) => cameraHorizontalMovement;

        public override Vector2 GetInputVector(Vector2 inputVector) => inputVector;
    }
}
