/*
 * Completion popup for the click-order game: ToDefault hides and clears it, and Complete shows the
 * localized text, then yields until both the fade-in and the complete animation have finished.
 */
using System.Collections;
using I2.Loc;
using UnityEngine;

namespace ElteVan.Mimicry.MiniGames
{
    public class PowerOffRoverView : MonoBehaviour
    {
        [SerializeField] private MiniGamePopUp popUp;
        [SerializeField] private LocalizedString complete;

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
    }
}
