/*
 * Code-lock mini game. StartGame makes a random code of distinct digits from 1 to 9, and each
 * keypad press is checked against the next digit of the code. A wrong digit sends the player back
 * to the start of the code. Entering the whole code marks the game complete, lights the success
 * lamp and runs the popup before the game closes. Keypad presses reach CheckCombination through a
 * subscription that OnEnable creates and OnDisable removes.
 */
using System.Collections;
using System.Linq;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.MiniGames
{
    public class MineBuilding : BaseMiniGame
    {
        /// <summary>
        /// Capped at 9 because the digits are drawn without repeats from the nine values 1 to 9.
        /// </summary>
        [SerializeField, Range(1, 9)] private int codeLength = 4;
        [SerializeField] private CombinationButton[] buttons;
        [SerializeField] private float finalAnimationDuration;
        [SerializeField] private Image defaultLamp;
        [SerializeField] private Image successLamp;
        [SerializeField] private MineBuildingSound sound;
        [SerializeField] private MiniGamePopUp popUp;
        [SerializeField] private LocalizedString completeText;
        private IMiniGameModel miniGame;
        private int[] finalCombination;
        private int currentCombinationIndex;
        /// <summary>
        /// Set once the full code is entered; it blocks further presses until Clear.
        /// </summary>
        private bool isSuccess;
        private Subscriptions subscriptions = new Subscriptions();

        private void OnEnable()
        {
            subscriptions.Add(new CombinationButtonsSubscription(buttons, CheckCombination));
        }

        private void OnDisable()
        {
            subscriptions.UnsubscribeAll();
        }

        public override void Reset()
        {
            // Stops a running ShowResult so that it cannot complete or close the game after a
            // reset.
            StopAllCoroutines();
            Clear();
        }

        public override void StartGame(IMiniGameModel model)
        {
            miniGame = model;
            Clear();
            CreateCode();
        }

        private void CreateCode()
        {
            finalCombination = new int[codeLength];
            // Each chosen digit is removed from source, so no digit repeats; with codeLength 4 the
            // source shrinks from 9 values to 5.
            var source = Enumerable.Range(1,9).ToList();
            for ( int i = 0; i < codeLength; i++ )
            {
                finalCombination[i] = source.Random();
                source.Remove(finalCombination[i]);
            }
        }

        private void CheckCombination(int buttonValue, CombinationButton combinationButton)
        {
            if (isSuccess)
            {
                return;
            }
            
            sound.PlayButtonSound();
            // With code 3 7 1 5 and index 1, pressing 7 accepts it and moves to index 2; any other
            // key resets the index to 0 and restores every button.
            if (finalCombination[currentCombinationIndex] == buttonValue)
            {
                currentCombinationIndex++;
                combinationButton.SetAccepted();
                if (currentCombinationIndex >= codeLength)
                {
                    isSuccess = true;
                    StartCoroutine(ShowResult());
                }
            }
            else
            {
                currentCombinationIndex = 0;
                foreach ( var button in buttons )
                {
                    button.SetDefault();
                }
                sound.PlayFailSound();
            }
        }

        private void SetLamp(bool isSuccess)
        {
            defaultLamp.gameObject.SetActive(!isSuccess);
            successLamp.gameObject.SetActive(isSuccess);
        }

        private void Clear()
        {
            popUp.Hide();
            popUp.ClearProgress();
            currentCombinationIndex = 0;
            isSuccess = false;
            foreach ( var button in buttons )
            {
                button.SetDefault();
            }
            SetLamp(false);
        }

        private IEnumerator ShowResult()
        {
            // The game is reported complete before the lamp and popup sequence, and is closed only
            // after the popup animation finishes.
            miniGame.CompleteGame();
            sound.PlayActivationSound();
            SetLamp(true);
            yield return new WaitForSeconds(finalAnimationDuration);
            
            sound.PlaySuccessSound();
            popUp.ClearProgress();
            popUp.SetLocalize(completeText);
            yield return popUp.FadeIn();
            yield return popUp.StartCompleteAnimation(true);
            miniGame.CloseGame();
        }
    }
}
