/*
 * Drives one tank of the reactor minigame: a lamp that shows red or green, and a tank rect that
 * sits at a start point or a move point. A value from 0 to 1 tracks where the tank is between
 * those points. MoveFuelTank either jumps to an end or starts a coroutine that slides the tank,
 * taking animationDuration for a full travel. currentEnable holds the last animated target and is
 * what IsSuccess reports. Every new move stops the running one first.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.MiniGames
{
    public class FuelTank : MonoBehaviour
    {
        [SerializeField] private FuelTankLamp fuelTankLamp;
        [SerializeField] private RectTransform fuelTank;
        [SerializeField] private RectTransform fuelTankMovePoint;
        [SerializeField] private RectTransform fuelTankStartPoint;
        [SerializeField] private float animationDuration = 0.5f;

        private Coroutine currentMovement;
        private float currentValue;
        private bool currentEnable;

        public bool IsSuccess => currentEnable;

        public void Reset()
        {
            // Unity also calls a method named Reset in the editor when a component is reset;
            // outside play mode this does nothing.
            if (Application.isPlaying)
            {
                StopAllCoroutines();
                fuelTankLamp.SetLamp(false);
                MoveFuelTank(0);
                currentEnable = false;
            }
        }

        public void Initialize()
        {
            fuelTankLamp.SetLamp(false);
            fuelTank.position = fuelTankStartPoint.position;
            MoveFuelTank(0);
        }

        public void SwitchTankLamp(bool isEnable)
        {
            fuelTankLamp.SetLamp(isEnable);
        }

        public void MoveFuelTank(bool isEnable, bool isAnimated = false)
        {
            StopMovement();
            // Instant moves leave currentEnable unchanged, so IsSuccess still reports the last
            // animated target.
            if (isAnimated == false)
            {
                MoveFuelTank(isEnable ? 1 : 0);
                return;
            }
            
            currentEnable = isEnable;
            currentMovement = StartCoroutine(TankMovement(isEnable));
        }

        public void MoveFuelTank(float value01)
        {
            StopMovement();
            currentValue = Mathf.Clamp01(value01);
            // Only exactly zero uses the start point; any other value snaps to the move point, so
            // 0.3 places the tank at the end.
            fuelTank.position = currentValue == 0 ? fuelTankStartPoint.position : fuelTankMovePoint.position;
        }

        public void StopMovement()
        {
            if (currentMovement == null)
            {
                return;
            }
            
            StopCoroutine(currentMovement);
            currentMovement = null;
        }

        private IEnumerator TankMovement(bool isEnable)
        {
            var targetValue = isEnable ? 1 : 0;
            var valueDifference = targetValue - currentValue;
            // Duration scales with the distance left: going from 0.4 to 1 with animationDuration
            // 0.5 takes 0.3 seconds. If the tank is already at the target, the loop never runs, so
            // nothing divides by the zero duration.
            var currentAnimationDuration = Mathf.Abs(valueDifference * animationDuration);
            var finalVector = fuelTankMovePoint.position - fuelTankStartPoint.position;
            while (Mathf.Abs(targetValue - currentValue) > Mathf.Epsilon)
            {
                // Each frame's step is the difference divided by the duration, times deltaTime.
                // Clamping stops any overshoot at exactly 0 or 1, which lets the loop end.
                SetCurrentValue(currentValue + valueDifference / currentAnimationDuration * Time.deltaTime);
                fuelTank.position = fuelTankStartPoint.position + finalVector * currentValue;
                yield return new WaitForEndOfFrame();
            }
            // Snaps both the value and the position exactly onto the end point.
            SetCurrentValue(isEnable ? 1 : 0);
            fuelTank.position = isEnable ? fuelTankMovePoint.position : fuelTankStartPoint.position;
        }

        private void SetCurrentValue(float value)
        {
            currentValue = Mathf.Clamp01(value);
        }

        /// <summary>
        /// Serializable so that the sprites and image can be set in the inspector as part of
        /// FuelTank.
        /// </summary>
        [System.Serializable]
        private struct FuelTankLamp
        {
            [SerializeField] private Sprite redSprite;
            [SerializeField] private Sprite greenSprite;
            [SerializeField] private Image image;

            public void SetLamp(bool isEnable)
            {
                image.sprite = isEnable ? greenSprite : redSprite;
            }
        }
    }
}
