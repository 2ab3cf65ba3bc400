/*
 * Valve-turning mini-game. Each frame the player's spin speed is smoothed into closing and a
 * wandering random pressure is added to it. Progress rises only while that sum lies strictly
 * between minThreshold and maxThreshold, and otherwise drains faster. At full progress the model
 * is completed, the sounds fade, the view plays its completion and the game closes. StartGame
 * resets state and picks the first pressure target; StopGame and Reset stop coroutines, halt
 * updating and reset the view and sound.
 */
using ElteVan.Mimicry.Utility;
using System.Collections;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class CloseWaterGame : BaseMiniGame
    {
        [SerializeField] private CloseWaterView view;
        [SerializeField] private CloseWaterSound sound;

        [Header("Properties")]
        [SerializeField] private float closingSpeedFactor = 1.0f;
        [SerializeField] private float minThreshold = 1f;
        [SerializeField] private float maxThreshold = 2f;
        [SerializeField] private float closeTime = 8.5f;
        [SerializeField] private float decreaseProgressSpeed = 1.75f;

        [SerializeField] private SpinInput input;
        [SerializeField] private RectTransform rotation;

        [Header("Pressure")]
        [SerializeField] private float minPressure = -1.5f;
        [SerializeField] private float maxPressure = 1.5f;
        [SerializeField] private float minPressureModule = 0.5f;
        [SerializeField] private float pressureSpeed = 1.0f;
        [SerializeField] private float minPressureTime = 0.15f;
        [SerializeField] private float maxPressureTime = 1.0f;

        private IMiniGameModel miniGame;

        /// <summary>
        /// Closing progress, kept between 0 and 1.
        /// </summary>
        private float closingValue;
        private float pressure;
        private float targetPressure;
        private float timeToRecalculatePressure;
        private float pressureTime;

        /// <summary>
        /// Smoothed spin speed; pressure is added to it before the threshold test.
        /// </summary>
        private float closing;

        private bool completed;
        private bool updating;

        public override void Reset()
        {
            StopAllCoroutines();
            updating = false;
            view.ToDefault();
            sound.StopSound();
        }

        private void Update()
        {
            if (updating && !completed)
            {
                // Each frame closing moves a deltaTime * closingSpeedFactor share of the way
                // toward the current input speed.
                closing = Mathf.Lerp(closing, input.Speed, Time.deltaTime * closingSpeedFactor);
                UpdatePressure();

                // The dial turns with the raw input speed, while progress uses the smoothed speed
                // plus pressure.
                UpdateRotation(input.Speed);
                UpdateProgress(closing + pressure);

                sound.SetSoundBySpeed(Mathf.Abs(input.Speed));

                // Both flags are cleared before the coroutine starts, so Complete runs only once.
                if (closingValue >= 1)
                {
                    completed = true;
                    updating = false;
                    StartCoroutine(Complete());
                }
            }
        }

        public override void StopGame()
        {
            Reset();
        }

        public override void StartGame(IMiniGameModel model)
        {
            miniGame = model;
            StopAllCoroutines();
            Clear();
            RecalculatePressureTarget();

            sound.StartSound();
        }

        private void Clear()
        {
            closingValue = 0f;
            pressure = 0f;

            targetPressure = 0f;
            timeToRecalculatePressure = 0f;
            pressureTime = 0f;

            completed = false;
            updating = true;

            input.ToDefault();
            view.ToDefault();
        }

        private void UpdateProgress(float speed)
        {
            bool SpeedValid(float b) => b > minThreshold && b < maxThreshold;

            // With closeTime 8.5, a valid speed fills progress in 8.5 s; an invalid speed drains
            // it 1.75 times faster, about 4.9 s from full to empty.
            var value = Time.deltaTime / closeTime;
            closingValue += SpeedValid(speed) ? value : -value * decreaseProgressSpeed;
            closingValue = Mathf.Clamp(closingValue, 0, 1);

            view.SetProgress(closingValue);
            // The arrow shows the combined speed as a fraction of the input's maximum speed.
            view.SetArrow(speed / input.MaxSpeed);
        }

        private void UpdatePressure()
        {
            pressureTime += Time.deltaTime;
            // When the interval passes, the timer restarts and a new target and interval are
            // drawn.
            if (pressureTime > timeToRecalculatePressure)
            {
                pressureTime = 0;
                RecalculatePressureTarget();
            }

            pressure = Mathf.Lerp(pressure, targetPressure, Time.deltaTime * pressureSpeed);
        }

        private void RecalculatePressureTarget()
        {
            // A coin flip between a low band from minPressure up to minPressureModule and a high
            // band from there up to maxPressure; the defaults give -1.5..0.5 or 0.5..1.5.
            if (Random.Range(0, 2) == 0)
            {
                targetPressure = Random.Range(minPressure, minPressureModule);
            }
            else
            {
                targetPressure = Random.Range(minPressureModule, maxPressure);
            }

            timeToRecalculatePressure = Random.Range(minPressureTime, maxPressureTime);
        }

        private void UpdateRotation(float angle)
        {
            // Adds angle degrees around -Z to the current rotation on every call, so the dial
            // keeps turning.
            rotation.rotation = rotation.rotation * Quaternion.Euler(Vector3.back * angle);
        }

        private IEnumerator Complete()
        {
            // The model is marked complete at once and closed only after the view's completion
            // animation ends.
            miniGame.CompleteGame();

            sound.PlayComplete();
            StartCoroutine(sound.SpinFadeOut());
            StartCoroutine(sound.WaterFadeOut());

            yield return view.Complete();
            miniGame.CloseGame();
        }
    }
}
