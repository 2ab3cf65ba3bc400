/*
 * Runs a button puzzle in which a fixed number of randomly chosen buttons start yellow and the
 * rest are grayed out. Each click on an enabled button rerolls its color inside ComputerButton
 * before the event arrives here, so this class only checks the result. Each time the clicked
 * button turns green, it counts how many enabled buttons are green at once. When that count
 * reaches availableButtonsCount, all buttons stop taking input, a final sound plays, and the model
 * is completed and then closed after the popup animations.
 */
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Subscriptions = ElteVan.Mimicry.Utility.Events.Subscriptions.Subscriptions;
using static ElteVan.Mimicry.MiniGames.ComputerButton;
using static ElteVan.Mimicry.Utility.Extensions.EnumerableExtension;

namespace ElteVan.Mimicry.MiniGames
{
    public class SetStationToRemoteControl : BaseMiniGame
    {
        [SerializeField] private SetStationToRemoteControlSound sound;
        [SerializeField] private MiniGamePopUp popUp;
        [SerializeField] private ComputerButton[] buttons;
        /// <summary>
        /// Number of buttons left enabled; if it is not smaller than the buttons array, no button
        /// is grayed.
        /// </summary>
        [SerializeField] private int availableButtonsCount;
        [SerializeField] private LocalizedString successLevelString;
        
        private IMiniGameModel miniGame;
        private List<ComputerButton> availableButtons = new List<ComputerButton>();
        private Subscriptions subscriptions = new Subscriptions();
        /// <summary>
        /// Set once the puzzle is won, so later clicks are ignored until Reset or StartGame clears
        /// it.
        /// </summary>
        private bool isSuccess;

        public override void Reset()
        {
            StopAllCoroutines();
            popUp.ClearProgress();
            popUp.Hide();
            isSuccess = false;
        }

        private void OnEnable()
        {
            subscriptions.Add(new ComputerButtonsSubscription(buttons, OnButtonChecked));
        }

        private void OnDisable()
        {
            subscriptions.UnsubscribeAll();
        }

        public override void StartGame(IMiniGameModel model)
        {
            miniGame = model;
            StopAllCoroutines();
            popUp.Hide();
            isSuccess = false;
            ButtonsSetting();
        }

        public override void StopGame()
        {
            Reset();
        }

        /// <summary>
        /// Methods set buttons colors. Disable buttons, which shouldnt been choosed.
        /// </summary>
        private void ButtonsSetting()
        {
            availableButtons = buttons.ToList();
            // Removes random buttons until only availableButtonsCount remain; each removed button
            // becomes Gray and so cannot be clicked. Example: 6 buttons and a count of 4 gray out
            // two.
            while (availableButtons.Count > availableButtonsCount)
            {
                var randomButton = availableButtons.Random();
                availableButtons.Remove(randomButton);
                randomButton.Initialize(ButtonColor.Gray);
            }

            foreach (var button in availableButtons)
            {
                // Every remaining button starts Yellow with input enabled, so no button is green
                // at the start.
                button.Initialize(ButtonColor.Yellow);
            }
        }

        /// <summary>
        /// Method check button color. Since method attached to button event, the clicked button is passed in.
        /// </summary>
        /// <param name="computerButton">Clicked button.</param>
        private void OnButtonChecked(ComputerButton computerButton)
        {
            if (isSuccess == true)
            {
                return;
            }
            
            sound.PlayButtonClicked();
            if (computerButton.CurrentColor == ButtonColor.Green)
            {
                sound.PlaySuccessSegment(); 
                // The count runs only after the clicked button has turned green, and every enabled
                // button must be green at the same moment; clicking a button that is already green
                // rerolls it away from green.
                if (GetSuccessCount() >= availableButtonsCount)
                {
                    foreach (var button in buttons)
                    {
                        // StopInput also makes each button non-interactable, so no further rerolls
                        // happen during the result animation.
                        button.StopInput();
                    }
                    isSuccess = true;
                    StartCoroutine(ShowResult());
                }
            }
        }

        private int GetSuccessCount()
        {
            var value = 0;
            foreach (var button in availableButtons)
            {
                if (button.CurrentColor == ButtonColor.Green)
                {
                    value++;
                }
            }

            return value;
        }

        private IEnumerator ShowResult()
        {
            // Waits for the configured length of the final clip before the success sound and the
            // popup.
            yield return sound.PlayFinal();
            sound.PlaySuccess();
            
            popUp.ClearProgress();
            popUp.SetLocalize(successLevelString);
            miniGame.CompleteGame();
            yield return popUp.FadeIn();
            yield return popUp.StartCompleteAnimation(true);
            
            miniGame.CloseGame();
        }
    }
}
