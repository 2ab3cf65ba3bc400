/*
 * Presents the film minigame: two fill indicators showing how much tape is on each side, an arrow
 * pointing at the target reel, and a localized completion popup that Complete fades in and
 * animates.
 */
using System.Collections;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.MiniGames
{
    public class TakeFilmsView : MonoBehaviour
    {
        [SerializeField] private MiniGamePopUp popUp;
        [SerializeField] private LocalizedString complete;
        [SerializeField] private Image leftTapeIndicator;
        [SerializeField] private Image rightTapeIndicator;
        [SerializeField] private Image arrow;

        public void ToDefault()
        {
            StopAllCoroutines();
            popUp.Hide();
            popUp.ClearProgress();
            // Empties both fills; StartGame sets real values afterwards.
            SetTapeIndicators(0, 0);
        }
        
        public void SetTapeIndicators(float leftValue, float rightValue)
        {
            leftTapeIndicator.fillAmount = leftValue;
            rightTapeIndicator.fillAmount = rightValue;
        }
        
        public void FlipArrow(int value01)
        {
            // Target 0 mirrors the arrow horizontally with an x scale of -1, and target 1 keeps it
            // at 1.
            arrow.transform.localScale = new Vector2(value01 == 0 ? -1 : 1, 1);
        }
        
        public IEnumerator Complete()
        {
            popUp.SetLocalize(complete);
            yield return popUp.FadeIn();
            yield return popUp.StartCompleteAnimation(true);
        }
    }
}
