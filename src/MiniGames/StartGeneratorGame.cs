/*
 * Runs the generator puzzle: each start picks a random level, shows only that level's object and
 * uses its config's sequence of button indexes. Each click is checked against the next expected
 * index. A match lights the button and advances; a mismatch plays the fail sounds, darkens all
 * buttons and restarts from the first index. After the last index, the game completes through the
 * model, plays the view's completion animation while clicks are ignored, and then closes.
 */
using System.Collections;
using UnityEngine;
using static ElteVan.Mimicry.Utility.Extensions.EnumerableExtension;

namespace ElteVan.Mimicry.MiniGames
{
    public class StartGeneratorGame : BaseMiniGame
    {
        [SerializeField] private StartGeneratorView view;
        [SerializeField] private StartGeneratorGameSound sound;
        [SerializeField] private GeneratorButton[] buttons;
        [SerializeField] private LevelData[] levels;
        
        private bool animationPlaying;
        /// <summary>
        /// Position in the generated sequence of the next button to press.
        /// </summary>
        private int lastToggled;
        private int[] generated;
        private IMiniGameModel miniGame;
        
        private void OnEnable()
        {
            foreach (var button in buttons)
            {
                button.OnClicked += ToggleButton;
            }
        }

        private void OnDisable()
        {
            foreach (var button in buttons)
            {
                button.OnClicked -= ToggleButton;
            }
        }

        public override void Reset()
        {
            StopAllCoroutines();
            ActivateAnimation(false);
            lastToggled = 0;
        }

        public override void StartGame(IMiniGameModel model)
        {
            miniGame = model;
            view.ToDefault();
            RegenerateSequence();
        }

        public override void StopGame()
        {
            Reset();
        }

        private void RegenerateSequence()
        {
            var generator = levels.Random();
            lastToggled = 0;
            generated = generator.Config.Sequence;
            
            foreach (var levelData in levels)
            {
                // Activates each level object only if it is the chosen level's object, so every
                // other level is hidden.
                levelData.LevelObject.SetActive(levelData.LevelObject == generator.LevelObject);
            }
            
            ActivateAnimation(false);
            SetActiveButtons(false);
        }

        private void ToggleButton(GeneratorButton button)
        {
            if (animationPlaying)
            {
                return;
            }

            sound.PlayClick();

            // Example: for the sequence {2, 0, 3}, pressing 2 and then 0 lights both and sets
            // lastToggled to 2; pressing anything but 3 next resets it to 0.
            if (button.Index == generated[lastToggled])
            {
                button.SetActive(true);
                lastToggled++;

                if (lastToggled >= generated.Length)
                {
                    StopAllCoroutines();
                    StartCoroutine(Complete());
                }
            }
            else
            {
                Fail();
            }
        }

        private void SetActiveButtons(bool active)
        {
            foreach (var button in buttons)
            {
                button.SetActive(active);
            }
        }

        private void ActivateAnimation(bool active)
        {
            animationPlaying = active;
        }

        private void Fail()
        {
            sound.PlayFail();
            lastToggled = 0;
            SetActiveButtons(false);
        }

        private IEnumerator Complete()
        {
            sound.PlayComplete();
            miniGame.CompleteGame();
            // Blocks ToggleButton until the game closes; otherwise a click would look up
            // generated[lastToggled] past the end of the sequence.
            ActivateAnimation(true);
            yield return view.CompleteAnimation();
            ActivateAnimation(false);
            miniGame.CloseGame();
        }

        [System.Serializable]
        private struct LevelData
        {
            public GeneratorConfig Config;
            public GameObject LevelObject;
        }
    }
}
