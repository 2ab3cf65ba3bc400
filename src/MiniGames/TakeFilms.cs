/*
 * Runs the film-rewinding minigame. A random side is chosen as the target and the tape starts at
 * the opposite end. Each frame, the tape's slide value drives the fill indicators, the reel
 * rotation and the spin sound. Reaching the chosen end stops input and runs the completion
 * sequence, which reports completion, plays the final sounds and popup, and then closes the game.
 */
using System.Collections;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class TakeFilms : BaseMiniGame
    {
        [SerializeField] private TakeFilmsView view;
        [SerializeField] private TakeFilmsSound sound;
        [SerializeField] private Tape tape;
        [SerializeField] private RectTransform leftContainer;
        [SerializeField] private RectTransform rightContainer;
        [SerializeField] private float rotationDelta;
        private IMiniGameModel miniGame;
        private bool update;
        private int targetContainer;

        public override void Reset()
        {
            update = false;
            tape.StopInput();
            StopAllCoroutines();
            view.ToDefault();
            sound.StopSound();
        }

        private void Update()
        {
            if (update)
            {
                UpdateUI(tape.SlideValue);
                RotateTapesContainers(tape.Speed);
                sound.SetSoundBySpeed(Mathf.Abs(tape.Speed));
                
                // Target 0 wins when SlideValue reaches 0 and target 1 when it reaches 1.
                // SuccessGame clears update, so the win fires only once.
                if (targetContainer == 0 && (tape.SlideValue - float.Epsilon) <= 0)
                {
                    SuccessGame();
                }
                else if (targetContainer == 1 && (tape.SlideValue + float.Epsilon) >= 1)
                {
                    SuccessGame();
                }
            }
        }

        public override void StartGame(IMiniGameModel model)
        {
            miniGame = model;
            update = true;
            targetContainer = Random.Range(0, 2);
            // Starting at 1 - target puts the tape at the far end, so target 0 starts at 1.
            // SetSlideToStart then makes the tape drift back toward that end whenever it is not
            // being dragged.
            tape.SetSlideValue(1 - targetContainer);
            tape.SetSlideToStart(1 - targetContainer);
            tape.StartInput();
            view.FlipArrow(targetContainer);
            sound.StartSound();
            UpdateUI(tape.SlideValue);
            RotateTapesContainers(tape.Speed);
        }

        public override void StopGame()
        {
            Reset();
        }

        private void UpdateUI(float slideValue)
        {
            // The left fill is the complement of the slide value: 0.25 gives left 0.75 and right
            // 0.25.
            view.SetTapeIndicators(1 - slideValue, slideValue);
        }

        public void RotateTapesContainers(float speed)
        {
            // Both reels turn around z by the same angle each frame, speed times rotationDelta.
            // With speed 0 they stay still.
            leftContainer.rotation = Quaternion.Euler(leftContainer.rotation.eulerAngles.x,
                leftContainer.rotation.eulerAngles.y, leftContainer.rotation.eulerAngles.z + speed * rotationDelta);
            rightContainer.rotation = Quaternion.Euler(rightContainer.rotation.eulerAngles.x,
                rightContainer.rotation.eulerAngles.y, rightContainer.rotation.eulerAngles.z + speed * rotationDelta);
        }

        private void SuccessGame()
        {
            update = false;
            tape.StopInput();
            StartCoroutine(Complete());
        }
        
        private IEnumerator Complete()
        {
            miniGame.CompleteGame();
            sound.StopSound();
            yield return sound.CompleteSound();
            sound.PlaySuccessSound();
            yield return view.Complete();
            miniGame.CloseGame();
        }
    }
}
