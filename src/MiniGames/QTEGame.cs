/*
 * Timed mini game whose progress fills over a configured duration and ends by completing and
 * closing the game. Pressing the SpeedUpMiniGame input adds bonus time to a second counter shown
 * on the boost slider. After each show-and-hide cycle of the speed button, the main counter is
 * eased up to that second counter. Update, StartProgress and the button routine share the two
 * counters, and they run only between StartGame and Reset.
 */
using System;
using System.Collections;
using ElteVan.Mimicry.UI.Input;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class QTEGame : BaseMiniGame
    {
        [SerializeField] private BaseQTEView view;
        [SerializeField] private float bonusTime;
        [SerializeField] private float buttonDelayMin;
        [SerializeField] private float buttonDelayMax;
        [SerializeField] private float buttonShowTime;
        private IMiniGameModel miniGame;
        /// <summary>
        /// Drives the general slider; it rises with frame time and, after each button cycle, is
        /// pulled up to miniGameCounter.
        /// </summary>
        private float counter;
        /// <summary>
        /// Runs ahead of counter by all the bonus time added so far.
        /// </summary>
        private float miniGameCounter;
        private float endTime;
        private bool updating;

        private void Update()
        {
            if (updating)
            {
                view.Tick();
                // Bonus is accepted on any frame while updating, whether or not the button is
                // shown.
                if (RewiredController.GetButtonDown("SpeedUpMiniGame"))
                {
                    AddBonusTime();
                }
            }
        }

        public override void Reset()
        {
            updating = false;
            ResetTimer();
            StopAllCoroutines();
            // Coroutines cannot start on an inactive object, so hiding the button is skipped in
            // that case.
            if (isActiveAndEnabled)
            {
                StartCoroutine(view.SetButtonVisible(false));
            }
        }

        public override void StopGame()
        {
            Reset();
        }

        public override void StartGame(IMiniGameModel model)
        {
            miniGame = model;
            updating = true;
            StopAllCoroutines();
            ResetTimer();
            view.ToDefault();
            StartCoroutine(StartProgress());
            StartCoroutine(ShowButtonRoutine());
        }

        private void AddBonusTime()
        {
            miniGameCounter += bonusTime;
            endTime -= bonusTime;
        }

        private void ResetTimer()
        {
            miniGameCounter = 0f;
            // The configured duration is cast to int, so 7.8 seconds becomes 7.
            endTime = Time.time + (int)Configuration.miniGameDuration;
        }
        
        private IEnumerator StartProgress()
        {
            // Duration is read once here, so later changes to endTime from AddBonusTime do not
            // shorten this loop; only the counter catch-up does.
            float duration = endTime - Time.time;
            counter = 0f;
            while (counter < duration)
            {
                counter += Time.deltaTime;
                miniGameCounter += Time.deltaTime;
                view.SetGeneralSlider(counter / duration);
                view.SetBoosrSlider(miniGameCounter / duration);
                yield return null;
            }
            view.SetGeneralSlider(1f);
            
            miniGame.CompleteGame();
            miniGame.CloseGame();
        }

        private IEnumerator ShowButtonRoutine()
        {
            yield return view.SetButtonVisible(false);

            // Loops until StopAllCoroutines in Reset or StartGame ends it.
            while (true)
            {
                // Random.Range on floats can return either bound.
                float randomSeconds = UnityEngine.Random.Range(buttonDelayMin, buttonDelayMax);
                yield return new WaitForSeconds(randomSeconds);
                yield return view.SetButtonVisible(true);
                yield return new WaitForSeconds(buttonShowTime);
                yield return view.SetButtonVisible(false);
                yield return UpdateCounter();
            }
        }

        private IEnumerator UpdateCounter()
        {
            // If counter is 4 and miniGameCounter is about 6 after a bonus of 2, counter is eased
            // from 4 to about 6 over 0.2 seconds; with a duration of 10, this moves the general
            // slider forward by about a fifth.
            if (Math.Abs(counter - miniGameCounter) > 0.1f)
            {
                float duration = 0.2f;
                float timer = 0f;
                float startCounter = counter;
                while (timer < duration)
                {
                    timer += Time.deltaTime;
                    counter = Mathf.Lerp(startCounter, miniGameCounter, timer / duration);
                    yield return null;
                }
                counter = miniGameCounter;
            }
        }
    }
}
