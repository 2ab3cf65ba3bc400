/*
 * Progress bar and completion pop-up for the antenna game. ToDefault hides and clears the pop-up
 * and empties the bar. Complete shows the localized text, fades the pop-up in and waits for its
 * complete animation.
 */
using System.Collections;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.MiniGames
{
    public class TurnOnAntennasView : MonoBehaviour
    {
        [SerializeField] private Image progressBar;
        [SerializeField] private MiniGamePopUp popUp;
        [SerializeField] private LocalizedString complete;
        
        public void ToDefault()
        {
            StopAllCoroutines();
            popUp.Hide();
            popUp.ClearProgress();
            progressBar.fillAmount = 0;
        }

        public void SetProgress(float progress)
        {
            progressBar.fillAmount = progress;
        }

        public IEnumerator Complete()
        {
            popUp.SetLocalize(complete);
            yield return popUp.FadeIn();
            yield return popUp.StartCompleteAnimation(true);
        }
    }
}
