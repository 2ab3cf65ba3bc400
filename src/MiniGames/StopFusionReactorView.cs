/*
 * Shows the reactor minigame's countdown number and its result popup. ToDefault hides and clears
 * the popup. ShowResult sets a localized success or fail message, fades the popup in and plays its
 * completion animation.
 */
using System.Collections;
using I2.Loc;
using TMPro;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class StopFusionReactorView : MonoBehaviour
    {
        [SerializeField] private MiniGamePopUp popUp;
        [SerializeField] private TextMeshProUGUI counter;
        [SerializeField] private LocalizedString successString;
        [SerializeField] private LocalizedString failString;
        private Coroutine timer;

        public void ToDefault()
        {
            StopTimer();
            popUp.Hide();
            popUp.ClearProgress();
        }
        
        /// <summary>
        /// Shows the value as plain integer text, for example 7 becomes "7".
        /// </summary>
        public void UpdateCounter(int counterValue)
        {
            counter.text = counterValue.ToString();
        }

        public void StopTimer()
        {
            if (timer != null)
            {
                StopCoroutine(timer);
                timer = null;
            }
        }
        
        public IEnumerator ShowResult(bool isSuccess)
        {
            popUp.ClearProgress();
            popUp.SetLocalize(isSuccess ? successString : failString);
            yield return popUp.FadeIn();
            yield return popUp.StartCompleteAnimation(isSuccess);
            // Only a fail fades the popup out again; after a success the popup stays visible while
            // the game closes.
            if (isSuccess == false)
            {
                yield return popUp.FadeOut();
            }
        }
    }
}
