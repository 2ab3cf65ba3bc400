/*
 * A movement type that keeps the character in place while still letting it turn toward the
 * movement input direction, taken relative to the look source.
 */
namespace ElteVan.Mimicry.Character
{
    using Opsive.UltimateCharacterController.Character.MovementTypes;
    using Opsive.UltimateCharacterController.Utility;
    using UnityEngine;

    public class NotMoving : MovementType
    {
        private MovementType movementTypeImplementation;
       
        public override bool FirstPersonPerspective => true;

        public override float GetDeltaYawRotation(float characterHorizontalMovement, float characterForwardMovement, float cameraHorizontalMovement, float cameraVerticalMovement)
        {
            // With no movement input the character does not turn.
            if (characterHorizontalMovement != 0 || characterForwardMovement != 0)
            {
                // Rotating the input by the look source gives a world direction; input (1,0) means
                // toward the look source's right. The yaw returned is that direction's angle
                // relative to the character, clamped by ClampInnerAngle.
                var lookRotation = Quaternion.LookRotation(m_LookSource.Transform.rotation *
                                                           new Vector3(characterHorizontalMovement, 0,
                                                               characterForwardMovement).normalized,
                    m_CharacterLocomotion.Up);

                return MathUtility.ClampInnerAngle((MathUtility.InverseTransformQuaternion(m_Transform.rotation,
                    lookRotation)).eulerAngles.y);
            }

            return 0;
        }

        public override Vector2 GetInputVector(Vector2 inputVector)
        {
            // All movement input is discarded, so input never moves the character.
            return Vector2.zero;
        }
    }
}
