/*
 * Runs the reactor-stopping minigame, in which a lit lamp cycles through the tanks. Pressing the
 * check button fills the lit tank if it is empty. If it is already filled, the press empties it
 * and takes away a success. The cycle speeds up as successes grow while a countdown runs
 * alongside. Filling every tank before the countdown ends completes and closes the game; otherwise
 * the fail result shows and the game restarts. StartGame must supply the model, because result
 * handling calls back into it.
 */
using System.Collections;
using ElteVan.Mimicry.Utility;
using UnityEngine;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

namespace ElteVan.Mimicry.MiniGames
{
    public class StopFusionReactor : BaseMiniGame
    {
        [SerializeField] private StopFusionReactorView view;
        [SerializeField] private StopFusionReactorSound sound;
        [SerializeField] private FuelTank[] tanks;
        [SerializeField] private Button checkButton;
        [SerializeField] private int timerDuration;
        [SerializeField] private float clockStep = 0.2f;
        [SerializeField] private float timerStep = 1f;
        [SerializeField] private float minSwitchTime;
        [SerializeField] private float maxSwitchTime;
        private IMiniGameModel miniGame;
        /// <summary>
        /// Number of filled tanks. It is compared with tanks.Length to decide a win and also
        /// shortens the lamp interval.
        /// </summary>
        private int successCount;
        private int currentIndex;
        private float speedUpDelta;
        private bool gameSuccess;
        private bool gameFail;
        private FuelTank currentTank;

        private void OnEnable()
        {
            checkButton.onClick.AddListener(CheckTank);
        }

        private void OnDisable()
        {
            // RemoveAllListeners drops every runtime listener on this button, not only CheckTank.
            checkButton.onClick.RemoveAllListeners();
        }
        
        public override void Reset()
        {
            StopAllCoroutines();
            Clear();
            foreach (var tank in tanks)
            {
                tank.Reset();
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
            foreach (var tank in tanks)
            {
                tank.Initialize();
            }

            // The interval shrinks linearly. With maxSwitchTime 2, minSwitchTime 1 and four tanks
            // the step is 0.25, so the waits are 2, 1.75, 1.5 and 1.25 seconds as successes go
            // from 0 to 3.
            speedUpDelta = (maxSwitchTime - minSwitchTime) / tanks.Length;
            StartCoroutine(Timer());
            StartCoroutine(GameProcess());
        }

        private void Clear()
        {
            successCount = 0;
            currentIndex = 0;
            gameSuccess = false;
            gameFail = false;
            view.ToDefault();
            view.UpdateCounter(timerDuration);
        }

        private void Fail()
        {
            successCount--;
            sound.PlayFail();
            // An animated move with false records the tank as not filled, so a later press can
            // fill it again.
            currentTank.MoveFuelTank(false, true);
        }

        private void SuccessSegment()
        {
            successCount++;
            sound.PlaySuccessSegment();
            currentTank.MoveFuelTank(true, true);
            if (successCount >= tanks.Length)
            {
                // Setting this ends the GameProcess loop after its current wait and makes
                // TimerStoped ignore the countdown's end. This class's Timer coroutine keeps
                // running.
                gameSuccess = true;
                view.StopTimer();
                StartCoroutine(ShowResult(true));
            }
        }

        private void CheckTank()
        {
            // Presses are ignored before a lamp is lit and after the result is decided.
            if (currentTank && !gameSuccess && !gameFail)
            {
                if (currentTank.IsSuccess)
                {
                    Fail();
                }
                else
                {
                    SuccessSegment();
                }
            }
        }

        private void TimerStoped()
        {
            // Guards against a countdown that finishes after a win or after a fail has already
            // been handled.
            if (gameSuccess || gameFail)
            {
                return;
            }
            gameFail = true;
            // Stops this component's coroutines, including the lamp cycle and the running Timer
            // itself. Tank animations run on the FuelTank components and are not affected.
            StopAllCoroutines();
            StartCoroutine(ShowResult(false));
        }

        private IEnumerator Timer()
        {
            var counter = 0;
            yield return ProgressAnimation.Progress(delegate(float x)
            {
                // Counts the whole timerStep intervals that have elapsed. With timerDuration 10
                // and timerStep 1, x = 0.35 gives floor(3.5) = 3, and the display drops by at most
                // one per frame as each step is crossed.
                if (Mathf.FloorToInt(x * timerDuration / timerStep) > counter)
                {
                    counter++;
                    view.UpdateCounter(timerDuration - counter);
                }
            }, 0, 1, timerDuration);
            
            TimerStoped();
        }

        private IEnumerator GameProcess()
        {
            currentIndex = 0;
            currentTank = tanks[currentIndex];
            currentTank.SwitchTankLamp(true);

            while (gameSuccess == false)
            {
                // The wait length uses the success count at the moment each wait begins.
                yield return new WaitForSeconds(maxSwitchTime - speedUpDelta * successCount);
                currentIndex++;
                if (currentIndex >= tanks.Length)
                {
                    // Wraps around so the lamp cycles through all tanks in order.
                    currentIndex = 0;
                }
                
                currentTank.SwitchTankLamp(false);
                currentTank = tanks[currentIndex];
                currentTank.SwitchTankLamp(true);
                sound.PlayLampSwitch();
            }
        }

        private IEnumerator ShowResult(bool isSuccess)
        {
            if (isSuccess)
            {
                // Completion is reported before the result animation, and CloseGame runs only
                // after the animation finishes.
                miniGame.CompleteGame();
                sound.PlaySuccess();
            }
            else
            {
                sound.PlayFail();
            }
            
            yield return view.ShowResult(isSuccess);
            if (isSuccess)
            {
                miniGame.CloseGame();
            }
            else
            {
                // A fail restarts the whole game with the same model instead of closing it.
                Reset();
                StartGame(miniGame);
            }
        }
    }
}
