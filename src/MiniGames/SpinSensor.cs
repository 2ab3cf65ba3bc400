/*
 * When the configured target's 2D collider enters this trigger, reports whether the spin at that
 * moment matches the allowed direction. Initialize must be called first to set the target and the
 * direction.
 */
using System;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class SpinSensor : MonoBehaviour
    {
        [SerializeField] private SpinInput input;

        private Transform spinTarget;
        private SpinDirection detectDirection;
        
        public event Action<bool> OnTouched;

        public void Initialize(Transform target, SpinDirection direction)
        {
            spinTarget = target;
            detectDirection = direction;
        }

        private void OnTriggerEnter2D(Collider2D collision)
        {
            bool SpinCorrect()
            {
                // Both accepts any speed, including zero; Clockwise needs a positive Speed and
                // CounterClockwise a negative one, matching the sign SpinInput produces.
                if (detectDirection == SpinDirection.Both ||
                    (detectDirection == SpinDirection.Clockwise && input.Speed > 0) ||
                    detectDirection == SpinDirection.CounterClockwise && input.Speed < 0)
                {
                    return true;
                }

                return false;
            }

            if (collision.transform == spinTarget)
            {
                OnTouched?.Invoke(SpinCorrect());
            }
        }
    }
}
