/*
 * Antenna-tuning game: while running, each frame turns the antenna by the spin input's speed and
 * sets the spin sound from it. A hidden target angle is drawn at start. Pressing the test button
 * scores how close the antenna is, shows the score on the progress bar and plays a pitched beep.
 * Once the score reaches minSuccessSignalValue, the game completes, plays its pop-up and closes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.MiniGames
{
    public class TurnOnAntennas : BaseMiniGame
    {
        [SerializeField]private TurnOnAntennasView view;
        [SerializeField]private TurnOnAntennasSound sound;
        
        [SerializeField]private RectTransform antenna;
        [SerializeField]private SpinInput input;
        [SerializeField]private Button testButton;
        [SerializeField]private int infelicity;
        [SerializeField, Range(0,1)] private float minSuccessSignalValue;

        private IMiniGameModel miniGame;

        private bool updating;
        private int finalRotation;
        private float currentRot;

        public override void Reset()
        {
            // Also stops a running Complete coroutine, together with the view animation it is
            // waiting on.
            StopAllCoroutines();

            view.ToDefault();

            input.ToDefault();
            sound.StopSound();
            updating = false;
        }
        
        private void OnEnable()
        {
            testButton.onClick.AddListener(() => CheckSignal());
        }
        private void OnDisable()
        {
            testButton.onClick.RemoveAllListeners();
        }
        
        private void Update()
        {
            if (updating)
            {
                UpdateUI(input.Speed);
                sound.SetSoundBySpeed(Mathf.Abs(input.Speed));
            }
        }
        
        public override void StartGame(IMiniGameModel model)
        {
            miniGame = model;
            
            updating = true;
            // The integer Range excludes its upper value, so the target lies from infelicity to
            // 359 - infelicity.
            finalRotation = Random.Range(infelicity, 360 - infelicity);
            
            sound.StartSound();
        }
        public override void StopGame()
        {
            Reset();
        }
        
        private void UpdateUI(float angle)
        {
            // Turns by the speed value in degrees each frame, around the back axis.
            antenna.rotation *= Quaternion.Euler(Vector3.back * angle);
            currentRot = ClampAngle(antenna.eulerAngles.z);
        }

        private void CheckSignal()
        {
            // Quaternion.Angle gives the shortest difference, from 0 to 180 degrees.
            var diffAbs = Quaternion.Angle(Quaternion.Euler(Vector3.forward * currentRot), Quaternion.Euler(Vector3.forward * finalRotation));

            var multiplier = 1 / 180f;
            
            var valCorrMax =  1 - multiplier * (diffAbs + infelicity);
            var valCorrMin = 1 - multiplier * (diffAbs - infelicity);
            var val = 1 - multiplier * diffAbs;

            // With a positive infelicity the largest term is 1 - (diff - infelicity) / 180, so a
            // miss within infelicity costs nothing. For infelicity 10 and a 30-degree miss the
            // score is 1 - 20/180 ≈ 0.89, and a miss under 10 degrees scores above 1.
            var progress = Mathf.Max(valCorrMax, valCorrMin, val);
            
            view.SetProgress(progress);
            sound.PlayButton(progress);

            // updating blocks a second completion from repeated presses.
            if (updating && progress >= minSuccessSignalValue)
                StartCoroutine(Complete());
        }
        
        public float ClampAngle(float angle)
        {
            float clampedAngle = angle;
            // eulerAngles.z is already in 0 to 360, so inputs from UpdateUI usually match no
            // branch or the last one.
            if (angle < 0f)
            {
                clampedAngle = angle + (360f * (angle / 360f + 1));
            }
            else if (angle > 360)
            {
                clampedAngle = angle - (360f * (angle / 360f));
            }
            else if (clampedAngle == 360f)
            {
                clampedAngle = 0f;
            }
            return clampedAngle;
        }
        
        private IEnumerator Complete()
        {
            updating = false;
            
            miniGame.CompleteGame();
            
            sound.PlayComplete();

            yield return view.Complete();
            
            miniGame.CloseGame();
        }
    }
}
