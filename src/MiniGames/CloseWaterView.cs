/*
 * View for the valve game: fills a progress bar, eases a needle toward an angle mapped from
 * normalised speed, and shows the completion popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace ElteVan.Mimicry.MiniGames
{
    public class CloseWaterView : MonoBehaviour
    {
        [SerializeField] private MiniGamePopUp popUp;
        [SerializeField] private Image progressBar;

        [SerializeField] private float minArrowAngle = 45f;
        [SerializeField] private float maxArrowAngle = -45f;
        [SerializeField] private float arrowSpeed = 5f;
        [SerializeField] private Transform arrow;

        [SerializeField] private I2.Loc.LocalizedString complete;

        [SerializeField] private Vector2 enableRotationZone;
        private float currentAngle;

        public void ToDefault() 
        {
            popUp.Hide();
            popUp.ClearProgress();
            currentAngle = 0f;
            arrow.rotation = Quaternion.Euler(0, 0, minArrowAngle);
        }

        public void SetProgress(float progress) => progressBar.fillAmount = progress;

        public void SetArrow(float speed)
        {
            // Mathf.Lerp clamps its factor to 0..1, so with the defaults 0 maps to 45°, 0.5 to 0°
            // and 1 or more to -45°.
            var angle = Mathf.Lerp(minArrowAngle, maxArrowAngle, speed);
            // Eases the shown angle toward the target each frame instead of snapping to it.
            currentAngle = Mathf.Lerp(currentAngle, angle, Time.deltaTime * arrowSpeed);
            arrow.rotation = Quaternion.Euler(0, 0, currentAngle);
        }

        /// <summary>
        /// Sets the localized text, then waits for the fade-in and then for the completion
        /// animation.
        /// </summary>
        public IEnumerator Complete()
        {
            popUp.SetLocalize(complete);
            yield return popUp.FadeIn();

            yield return popUp.StartCompleteAnimation(true);
        }
    }
}
