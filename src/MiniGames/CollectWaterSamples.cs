/*
 * Runs a two-handle spinning puzzle in which each handle gets a random target angle, starts turned
 * away from it, and must be spun back to within a tolerance. StartGame picks the targets and
 * starting rotations, then enables Update. Each frame, Update turns the handles by the spin input
 * speeds, passes those speeds to the sound, and tests both angles. With one handle on target the
 * drip effect runs; with both on target updating stops and Complete reports to the model, waits
 * for the view animation and closes the game. StopGame does only what Reset does.
 */
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class CollectWaterSamples : BaseMiniGame
    {
        [SerializeField]
        private CollectWaterSamplesView view;

        [SerializeField]
        private CollectWaterSamplesSound sound;

        [SerializeField]
        private RectTransform handleLeft;
        [SerializeField]
        private RectTransform handleRight;

        [SerializeField]
        private SpinInput inputLeft;
        [SerializeField]
        private SpinInput inputRight;

        /// <summary>
        /// Tolerance in degrees: a handle counts as on target when its angular distance to its
        /// target is below this value, and targets are kept at least this far from 0 and 360.
        /// </summary>
        [SerializeField]
        private int infelicityAngle;

        private IMiniGameModel miniGame;

        private bool updating;

        private int finalRotationLeft;
        private int finalRotationRight;

        private float currentRotLeft;
        private float currentRotRight;

        public override void Reset()
        {
            StopAllCoroutines();
            view.ToDefault();
            inputLeft.ToDefault();
            inputRight.ToDefault();
            sound.StopSound();
            updating = false;
        }

        private void Update()
        {
            if (updating)
            {
                UpdateUI(inputLeft.Speed, inputRight.Speed);

                sound.SetSoundBySpeed(
                    Mathf.Abs(inputLeft.Speed),
                    Mathf.Abs(inputRight.Speed)
                );

                currentRotLeft = ClampAngle(handleLeft.eulerAngles.z);
                currentRotRight = ClampAngle(handleRight.eulerAngles.z);

                CheckRotation();
            }
        }

        public override void StartGame(IMiniGameModel model)
        {
            miniGame = model;
            Reset();
            updating = true;

            // The int overload of Random.Range excludes the upper bound, so with infelicityAngle
            // 10 each target is a whole degree from 10 to 349.
            finalRotationLeft = Random.Range(infelicityAngle, 360 - infelicityAngle);
            finalRotationRight = Random.Range(infelicityAngle, 360 - infelicityAngle);

            // The shift is added on the left and subtracted on the right, so the handles start 90
            // to 180 degrees off on opposite sides. With target 100 and shift 120, left starts at
            // 220 and right at ClampAngle(-20) = 340.
            var angleShift = Random.Range(90f, 180f);
            var rotLeft = ClampAngle(finalRotationLeft + angleShift);
            var rotRight = ClampAngle(finalRotationRight - angleShift);

            handleLeft.rotation = Quaternion.Euler(Vector3.forward * rotLeft);
            handleRight.rotation = Quaternion.Euler(Vector3.forward * rotRight);

            sound.StartSound();
            view.SwitchParticles(true);
        }

        public override void StopGame()
        {
            Reset();
        }

        private void UpdateUI(float angleLeft, float angleRight)
        {           
            // Each call multiplies the current rotation by the speed in degrees around the
            // negative z axis, so turning accumulates frame by frame at whatever rate SpinInput
            // reports.
            handleLeft.rotation *= Quaternion.Euler(Vector3.back * angleLeft);
            handleRight.rotation *= Quaternion.Euler(Vector3.back * angleRight);
        }

        private void CheckRotation()
        {
            // Quaternion.Angle measures the shortest way round, so a handle at 355 with target 5
            // is 10 degrees off, not 350.
            var deltaLeft = Quaternion.Angle(
                Quaternion.Euler(Vector3.forward * currentRotLeft), 
                Quaternion.Euler(Vector3.forward * finalRotationLeft)
            );
            var deltaRight = Quaternion.Angle(
                Quaternion.Euler(Vector3.forward * currentRotRight), 
                Quaternion.Euler(Vector3.forward * finalRotationRight)
            );

            int completedObjects = 0;

            if (deltaLeft < infelicityAngle) completedObjects++;
            if (deltaRight < infelicityAngle) completedObjects++;

            // Clearing updating first keeps Update from calling this again, so Complete starts
            // only once. A single aligned handle starts dripping, and the view ignores repeated
            // start or stop calls.
            if (completedObjects == 2)
            {
                updating = false;
                view.StopWaterDripping();
                sound.StopSound();
                StartCoroutine(Complete());
            }
            else if(completedObjects == 1) view.StartWaterDripping();
            else view.StopWaterDripping();
        }

        /// <summary>
        /// Maps any angle into [0, 360) by removing whole turns: -20 becomes 340, 725 becomes 5,
        /// and both 360 and 720 become 0.
        /// </summary>
        public float ClampAngle(float angle)
        {
            var output = angle;

            if (angle < 0)
            {
                output = angle - (360 * Mathf.Floor(angle / 360));
            } 
            else if(angle > 360)
            {
                output = angle - (360 * Mathf.Floor(angle / 360));
            } 
            else if(output == 360)
            {
                output = 0;
            }

            return output;
        }

        /// <summary>
        /// Completion is reported before the view animation, and CloseGame runs only after that
        /// animation has finished.
        /// </summary>
        private System.Collections.IEnumerator Complete()
        {
            miniGame.CompleteGame();
            yield return view.Complete();
            miniGame.CloseGame();
        }
    }
} 
