/*
 * Keyboard and controller variant of the quick-time prompt. Showing the button picks a random key
 * from keyCodes, displays its name and plays the same 0.3-second fill as the touch view. Only
 * after the fill does it bind that key to the "SpeedUpMiniGame" action. Tick counts any other
 * button pressed while a key is expected as an error: it shows the error image and unbinds the
 * action.
 */
using ElteVan.Mimicry.UI.Input;
using ElteVan.Mimicry.Utility.Extensions;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.MiniGames
{
    public class QTEGameViewSteam : BaseQTEView
    {
        [SerializeField] private Image speedButtonImage;
        [SerializeField] private Text speedButtonText;
        [SerializeField] private Image speedButtonCircle;
        [SerializeField] private Image speedButtonError;
        [SerializeField] private KeyCode[] keyCodes;

        /// <summary>
        /// KeyCode.None while the button is hidden, which makes Tick ignore presses.
        /// </summary>
        private KeyCode currentKey;

        public override void Tick()
        {
            // Pressing the expected key is not an error. Any other button counts, even during the
            // fill animation.
            if (currentKey != KeyCode.None && RewiredController.GetAnyButtonDown() && !RewiredController.GetKeyDown(currentKey))
            {
                speedButtonError.enabled = true;

                // Only the action binding is cleared and currentKey stays, so later wrong presses
                // show the error again until SetButtonVisible runs.
                SetSpeedButtonKeyCode(KeyCode.None);
            }
        }

        protected override void OnReset()
        {
            speedButtonImage.enabled = false;
            speedButtonText.enabled = false;
            speedButtonError.enabled = false;
        }

        public sealed override IEnumerator SetButtonVisible(bool visible)
        {
            // When hiding, None becomes the key, and that is what gets bound at the end.
            currentKey = visible ? keyCodes.Random() : KeyCode.None;
            speedButtonText.text = currentKey.ToString();

            speedButtonImage.enabled = visible;
            speedButtonText.enabled = visible;
            speedButtonError.enabled = false;
            
            if (visible)
            {
                SetButtonRandomPosition();

                var counter = 0f;
                var duration = 0.3f;

                while (counter < duration)
                {
                    speedButtonImage.fillAmount = counter / duration;
                    counter += Time.deltaTime;

                    yield return null;
                }

                speedButtonImage.fillAmount = 1;
            }

            speedButtonCircle.enabled = visible;

            // Binding after the fill keeps the action from firing before the prompt is fully
            // drawn.
            SetSpeedButtonKeyCode(currentKey);
        }

        private void SetSpeedButtonKeyCode(KeyCode keyCode)
        {
            RewiredController.SetButtonKeyCode("SpeedUpMiniGame", keyCode);
        }
    }
}
