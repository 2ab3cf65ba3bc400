/*
 * Turns the spin joystick's position into a rotation speed on every frame. The joystick's angle is
 * compared with the previous frame's angle to get a clamped per-frame angular delta, which is
 * smoothed and scaled into Speed; speeds below a threshold become zero. Releasing the joystick
 * sets the delta to zero, so the speed eases down instead of stopping at once.
 */
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class SpinInput : MonoBehaviour
    {
        [SerializeField] private SpinJoystick joystick;
        [SerializeField] private SpinDirection direction;
        [SerializeField] private float maxAnglePerFrame = 3;
        [SerializeField] private float fromAngleSpeed = 1;
        [SerializeField, Min(0.01f)] private float smoothInput = 1;
        [SerializeField] private float minSpeedThreshold = 0.1f;
        
        private float lastAngle;
        private float angle;
        private float inputLerp;
        private float delta;

        public float Speed {get; private set; }
        public float MaxSpeed => maxAnglePerFrame;
        public float Delta => delta;
        
        private void Update()
        {
            CalculateSpinMovement();
        }

        public void ToDefault()
        {
            lastAngle = 0;
            angle = 0;
            inputLerp = 0;
            delta = 0;
            Speed = 0;
        }

        public void Initialize(float startAngle)
        {
            // Seeds both the current and the previous angle, so the first measured delta is
            // relative to startAngle rather than zero.
            angle = lastAngle = startAngle;
        }
        
        private void CalculateSpinMovement()
        {
            var vertical = joystick.NormalizedPoint.y;
            var horizontal = joystick.NormalizedPoint.x;
            if (vertical == 0 && horizontal == 0)
            {
                delta = 0;
                CalculateSpeed();
                return;
            }
            CalculateAngle(vertical, horizontal);
            CalculateSpeed();
        }

        private void CalculateAngle(float forward, float side)
        {
            bool СanClockwise() 
                => direction == SpinDirection.Clockwise || direction == SpinDirection.Both;
            bool СanCounterClockwise() 
                => direction == SpinDirection.CounterClockwise || direction == SpinDirection.Both;
            
            // A direction that is not allowed gets a zero bound; for Clockwise, only deltas from 0
            // to maxAnglePerFrame pass, and counter-clockwise motion reads as zero.
            var min = СanCounterClockwise() ? -maxAnglePerFrame : 0;
            var max = СanClockwise() ? maxAnglePerFrame : 0;

            angle = Mathf.Atan2(forward, side) * Mathf.Rad2Deg;
            // DeltaAngle(angle, lastAngle) is the shortest signed step from the new angle back to
            // the old one, within -180 to 180, so crossing 180 does not jump. Atan2 angles grow
            // counter-clockwise, so turning clockwise from 10 to 5 gives +5.
            delta = Mathf.Clamp(Mathf.DeltaAngle(angle, lastAngle), min, max);
            lastAngle = angle;
        }

        private void CalculateSpeed()
        {
            // Moves inputLerp toward delta by the fraction deltaTime / smoothInput each frame;
            // with smoothInput 1 at 60 fps, about 1.7% of the gap closes per frame.
            inputLerp = Mathf.Lerp(inputLerp, delta, Time.deltaTime / smoothInput);
            Speed = inputLerp * fromAngleSpeed;
            if (Mathf.Abs(Speed) < minSpeedThreshold)
            {
                Speed = 0;
            }
        }
    }
}
