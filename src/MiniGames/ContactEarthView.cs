/*
 * Shows the runner game's result pop-up. Complete and Fail set the localized text, fade the pop-up
 * in and run its animation with true for success or false for failure, and FadeOut hides it again.
 */
using System.Collections;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class ContactEarthView : MonoBehaviour
    {
        [SerializeField]
        private MiniGamePopUp popUp;

        [SerializeField]
        private I2.Loc.LocalizedString complete;

        [SerializeField]
        private I2.Loc.LocalizedString fail;

        /// <summary>
        /// Hides the pop-up and clears its progress before a new run.
        /// </summary>
        public void ToDefault()
        {
            popUp.Hide();
            popUp.ClearProgress();
        }

        public IEnumerator Complete()
        {
            popUp.SetLocalize(complete);
            yield return popUp.FadeIn();
            yield return popUp.StartCompleteAnimation(true);
        }

        public IEnumerator Fail()
        {
            popUp.SetLocalize(fail);
            yield return popUp.FadeIn();
            yield return popUp.StartCompleteAnimation(false);
        }

        public IEnumerator FadeOut() 
        {
            yield return popUp.FadeOut();
        }
    }
}
