/*
 * Eases this transform toward another character's look position and look direction each frame.
 * SetCharacter chooses the source and snaps straight to its current view, or clears it when given
 * null. Each axis has a blend factor that drops to 0.5 whenever its target changes. The factor
 * then rises toward 1 while the target holds still, so the camera closes the last of the gap once
 * the source stops moving.
 */
using Opsive.UltimateCharacterController.Character;
using UnityEngine;

namespace ElteVan.Mimicry.Character.Camera
{
    public class CameraRemotePlayer : MonoBehaviour
    {
        /// <summary>
        /// This is both the floor and the reset value of the blend factors. Lerping by 0.5 covers
        /// half the remaining distance each frame.
        /// </summary>
        private float m_MinMovementTime = 0.5f;
        private ILookSource m_LookSource;
        private Transform m_Transform;

        private Vector3 m_TargetLookPosition;
        private Vector3 m_TargetLookDirection;
        private float m_MovementPositionTime;
        private float m_MovementDirectionTime;

        private void Start()
        {
            m_Transform = transform;
            m_TargetLookPosition = m_Transform.position;
            m_TargetLookDirection = m_Transform.forward;
        }

        private void Update()
        {
            if (m_LookSource == null)
            {
                return;
            }

            if (m_TargetLookPosition != m_LookSource.LookPosition())
            {
                m_TargetLookPosition = m_LookSource.LookPosition();
                m_MovementPositionTime = m_MinMovementTime;
            }
            else
            {
                // At 60 fps a still target adds about 0.0167 per frame, so the factor climbs from
                // 0.5 to 1 (an exact match) in roughly 30 frames.
                m_MovementPositionTime = Mathf.Clamp(m_MovementPositionTime + Time.deltaTime, m_MinMovementTime, 1f);
            }

            if (m_TargetLookDirection != m_LookSource.LookDirection(false))
            {
                m_TargetLookDirection = m_LookSource.LookDirection(false);
                m_MovementDirectionTime = m_MinMovementTime;
            }
            else
            {
                m_MovementDirectionTime = Mathf.Clamp(m_MovementDirectionTime + Time.deltaTime, m_MinMovementTime, 1f);
            }

            m_Transform.position = Vector3.Lerp(m_Transform.position, m_TargetLookPosition, m_MovementPositionTime);
            m_Transform.rotation = Quaternion.Lerp(m_Transform.rotation, Quaternion.LookRotation(m_TargetLookDirection), m_MovementDirectionTime);
        }

        /// <summary>
        /// Passing null stops Update at its first check and leaves the transform where it was.
        /// </summary>
        public void SetCharacter(GameObject character)
        {
            if (character == null)
            {
                m_LookSource = null;
                return;
            }
            
            // The look source comes from the character's UltimateCharacterLocomotion. Setting
            // position and rotation directly avoids a visible sweep from the previous target.
            var locomotion = character.GetComponent<UltimateCharacterLocomotion>();
            m_LookSource = locomotion.LookSource;
            
            m_Transform.position = m_LookSource.LookPosition();
            m_Transform.rotation = Quaternion.LookRotation(m_LookSource.LookDirection(false));
        }
    }
}
