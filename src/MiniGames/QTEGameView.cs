/*
 * Touch-button view of the quick-time prompt. Showing the speed button moves it to a random spot
 * and fills its image over 0.3 seconds, and only then makes it clickable and shows its circle.
 * Hiding disables it at once.
 */
using Rewired.ComponentControls;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.MiniGames
{
    public class QTEGameView : BaseQTEView
    {
        [SerializeField] private TouchButton speedButton;
        [SerializeField] private Image speedButtonCircle;

        protected override void OnReset()
        {
            speedButton.visible = false;
        }

        public sealed override IEnumerator SetButtonVisible(bool visible)
        {
            speedButton.visible = visible;

            if (visible)
            {
                SetButtonRandomPosition();

                var counter = 0f;
                var duration = 0.3f;

                while (counter < duration)
                {
                    // The fill fraction grows with deltaTime, so its speed does not depend on
                    // frame rate. The assignment after the loop snaps it to exactly 1, since the
                    // loop can stop short.
                    speedButton.image.fillAmount = counter / duration;
                    counter += Time.deltaTime;

                    yield return null;
                }

                speedButton.image.fillAmount = 1;
            }

            speedButton.interactable = visible;
            speedButton.image.raycastTarget = visible;

            speedButtonCircle.enabled = visible;
        }
    }
}
