/*
 * Runs a keypad password game. Each level shows a random hint from the data asset, digit buttons
 * append to the typed input, the delete button drops the last digit, and confirm checks the input.
 * Listeners are attached in OnEnable and removed in OnDisable. StartGame must run first so the
 * model exists before confirm can report completion. A correct answer completes and closes the
 * game after the success pop-up, while a wrong one clears the input and fades the pop-up back out.
 */
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using I2.Loc;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.MiniGames
{
    public class DisableSecuritySystem : BaseMiniGame
    {
        [SerializeField]
        private DisableSecuritySystemView view;
        [SerializeField]
        private Button confirmButton;
        [SerializeField]
        private Button deleteButton;
        [SerializeField]
        private SecurityButton[] securityButtons;
        [SerializeField]
        private DisableSecuritySystemData passwordHintsData;
        [SerializeField]
        private MiniGamePopUp popUp;
        [SerializeField]
        private LocalizedString successLevelString;
        [SerializeField]
        private LocalizedString failedLevelString;
        [Header("Sound")]
        [SerializeField]
        private AudioSource audioSource;
        [SerializeField]
        private AudioClip successClip;
        [SerializeField]
        private AudioClip failClip;
        [SerializeField]
        private AudioClip clickButton;

        private string currentInput;
        private DisableSecuritySystemData.HintPassword currentPassWordHint;
        /// <summary>
        /// Holds the digit-button subscriptions so OnDisable can drop them all at once.
        /// </summary>
        private Subscriptions subscriptions = new Subscriptions();
        private IMiniGameModel miniGame;
        /// <summary>
        /// This is left empty, so StopGame keeps the current hint and input as they are.
        /// </summary>
        public override void Reset()
        {
        }

        private void OnEnable()
        {
            subscriptions.Add(new SecurityButtonsSubscription(securityButtons, OnButtonPressed));
            confirmButton.onClick.AddListener(OnConfirmButtonPressed);
            deleteButton.onClick.AddListener(DeleteLastSymbol);
        }

        private void OnDisable()
        {
            subscriptions.UnsubscribeAll();
            confirmButton.onClick.RemoveAllListeners();
            deleteButton.onClick.RemoveAllListeners();
        }

        public override void StartGame(IMiniGameModel model)
        {
            miniGame = model;
            // Hides any pop-up left over from an earlier attempt before the new hint is shown.
            popUp.Hide();
            CreateLevel();
        }

        public override void StopGame()
        {
            Reset();
        }

        public void CreateLevel()
        {
            currentPassWordHint = passwordHintsData.GetRandomHintPassword();
            view.SetHintText(currentPassWordHint.HintText);
            // This also sets currentInput, which stays null until the first call, and
            // DeleteLastSymbol reads its Length.
            SetInputText(string.Empty);
        }

        private void OnButtonPressed(int number)
        {
            audioSource.PlayOneShot(clickButton);
            // Digits are joined as text, so pressing 1 and then 0 gives "10".
            currentInput += number.ToString();
            SetInputText(currentInput);
        }

        private void SetInputText(string text)
        {
            currentInput = text;
            view.SetInputText(text);
        }

        private void DeleteLastSymbol()
        {
            audioSource.PlayOneShot(clickButton);
            // Empty input has nothing to delete, but the click sound has already played.
            if (currentInput.Length <= 0) return;
            SetInputText(currentInput.Remove(currentInput.Length - 1));
        }

        private void OnConfirmButtonPressed()
        {
            audioSource.PlayOneShot(clickButton);
            // Stops any running result sequence so repeated confirms don't stack pop-up
            // animations.
            StopAllCoroutines();
            StartCoroutine(ShowResult());
        }

        private IEnumerator ShowResult()
        {
            popUp.ClearProgress();
            // Spaces are removed from the stored password only, so a stored "12 34" matches typed
            // "1234".
            bool IsPasswordCorrect() { return currentInput == currentPassWordHint.PasswordValue.Replace(" ", ""); }

            if (IsPasswordCorrect())
            {
                popUp.SetLocalize(successLevelString);
                audioSource.PlayOneShot(successClip);
                // Completion is reported before the pop-up plays, and closing waits until the
                // animation ends.
                miniGame.CompleteGame();
                yield return popUp.FadeIn();
                yield return popUp.StartCompleteAnimation(true);
                miniGame.CloseGame();
            }
            else
            {
                popUp.SetLocalize(failedLevelString);
                audioSource.PlayOneShot(failClip);
                yield return popUp.FadeIn();
                // The input is cleared while the failure pop-up is visible, before its animation
                // and fade-out.
                SetInputText(string.Empty);
                yield return popUp.StartCompleteAnimation(false);
                yield return popUp.FadeOut();
            }
        }
    }
}
