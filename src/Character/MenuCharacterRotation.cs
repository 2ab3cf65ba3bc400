/*
 * Turns the object around its own up axis from Rewired player 0's Horizontal axis while the
 * component is enabled, which lets a menu character be rotated.
 */
using Rewired;
using UnityEngine;

namespace ElteVan.Mimicry.Character
{
    public class MenuCharacterRotation : MonoBehaviour
    {
        [SerializeField] private float rotateSpeed = 1;

        private void OnEnable()
        {
            if (ReInput.isReady)
            {
                var player = ReInput.players.GetPlayer(0);
                if (player == null)
                    return;

                // Both registrations add the same handler. OnDisable removes every delegate for it
                // at once.
                player.AddInputEventDelegate(OnRotationReceivedX, UpdateLoopType.Update, InputActionEventType.AxisActive, "Horizontal");
                player.AddInputEventDelegate(OnRotationReceivedX, UpdateLoopType.Update, InputActionEventType.AxisActiveOrJustInactive, "Horizontal");
            }
        }

        private void OnDisable()
        {
            if (ReInput.isReady)
            {
                ReInput.players.GetPlayer(0)?.RemoveInputEventDelegate(OnRotationReceivedX);
            }
        }

        private void OnRotationReceivedX(InputActionEventData data)
        {
            OnRotationReceived(new Vector2(data.GetAxis(), 0));
        }

        /// <summary>
        /// Works in degrees per call. A positive axis turns the object by a negative angle, so an
        /// axis of 0.5 with speed 2 turns it by -1. Here y is always 0, so the second rotation does
        /// nothing.
        /// </summary>
        private void OnRotationReceived(Vector2 rotate)
        {
            rotate *= rotateSpeed;
            transform.Rotate(Vector3.up, -rotate.x);
            transform.Rotate(Vector3.right, rotate.y);
        }
    }
}
