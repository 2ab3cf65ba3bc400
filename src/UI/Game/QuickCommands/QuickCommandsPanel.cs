/*
 * Shows quick command messages as lines of "nickname: text". The lines stay fully visible for
 * showTime after the latest one, then fade over hideDuration and are cleared. Each new message
 * restarts that timing, so messages arriving close together pile up in one block.
 */
using ElteVan.Mimicry.Utility.Extensions;
using Photon.Realtime;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Game.QuickCommands
{
    public class QuickCommandsPanel : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI messagePanel;
        [SerializeField] private Image[] backgroundImages;
        [SerializeField] private float showTime;
        [SerializeField] private float hideDuration;

        /// <summary>
        /// These are per-image alphas from the prefab, so a fade value of 1 restores each image's
        /// designed alpha rather than making it opaque; the text alpha is set directly.
        /// </summary>
        private float[] imagesAlphaChannel;

        private void Awake()
        {
            messagePanel.text = string.Empty;
            imagesAlphaChannel = new float[backgroundImages.Length];

            for (int i = 0; i < backgroundImages.Length; i++)
            {
                imagesAlphaChannel[i] = backgroundImages[i].color.a;
            }

            SetAlphaChannel(0f);
        }

        public void AddMessage(Player player, string message)
        {
            string mes = player.NickName + ": " + message;
            if (string.IsNullOrEmpty(messagePanel.text))
            {
                messagePanel.text = mes;
            }
            else
            {
                messagePanel.text += System.Environment.NewLine + mes;
            }

            StopAllCoroutines();
            StartCoroutine(HideAndClearDelayed());
        }

        private IEnumerator HideAndClearDelayed()
        {
            float counter = 0f;
            SetAlphaChannel(1f);
            yield return new WaitForSeconds(showTime);

            while (counter < hideDuration)
            {
                counter += Time.deltaTime;
                // Example: with hideDuration 2, at 0.5 s into the fade the alpha is 0.75, and an
                // image designed at 0.8 shows 0.6. The text is cleared only after the fade ends,
                // and a message arriving mid-fade keeps the old lines and jumps back to full
                // alpha.
                SetAlphaChannel(1f - counter / hideDuration);
                yield return null;
            }

            messagePanel.text = string.Empty;
        }

        private void SetAlphaChannel(float alphaValue)
        {
            messagePanel.color = messagePanel.color.SetAlphaChannel(alphaValue);
            for (int i = 0; i < backgroundImages.Length; i++)
            {
                backgroundImages[i].color = backgroundImages[i].color.SetAlphaChannel(alphaValue * imagesAlphaChannel[i]);
            }
        }
    }
}
