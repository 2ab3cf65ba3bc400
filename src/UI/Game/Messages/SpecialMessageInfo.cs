/*
 * A reusable banner that restarts every time it is activated. Enabling sets text and background to
 * their authored alphas, waits showTime and fades both to zero over hideDuration. It then
 * deactivates itself instead of being destroyed. SpecialMessageController activates and fills it,
 * keying banners by Type. Subclasses extend SetAlphaChannel to fade extra elements.
 */
using ElteVan.Mimicry.Utility.Extensions;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Game.Messages
{
    public class SpecialMessageInfo : MonoBehaviour
    {
        [SerializeField]
        protected SpecialMessageType type;
        [SerializeField]
        protected Image background;
        [SerializeField]
        protected TextMeshProUGUI textMesh;
        [SerializeField]
        protected float showTime;
        [SerializeField]
        protected float hideDuration;

        private float textAlphaChanel;
        private float backgroundAlphaChanel;

        public SpecialMessageType Type
        {
            get
            {
                return type;
            }
        }

        /// <summary>
        /// Runs before the first OnEnable, so the alphas are captured before any SetAlphaChannel
        /// call.
        /// </summary>
        protected virtual void Awake()
        {
            if (textMesh != null)
            {
                textAlphaChanel = textMesh.color.a;
            }

            if (background != null)
            {
                backgroundAlphaChanel = background.color.a;
            }
        }

        protected void OnEnable()
        {
            // Resets to full visibility in case the previous run was cut off mid-fade.
            SetAlphaChannel(1);
            StartCoroutine(HideDelayed());
        }

        private IEnumerator HideDelayed()
        {
            var counter = 0f;

            yield return new WaitForSeconds(showTime);

            while (counter < hideDuration)
            {
                counter += Time.deltaTime;
                // Example: with hideDuration 2 and a 0.5 s frame, the multiplier becomes 0.75.
                SetAlphaChannel(1 - counter / hideDuration);
                yield return null;
            }

            // Deactivating ends this coroutine and leaves the object ready to be enabled again.
            gameObject.SetActive(false);
        }

        protected virtual void SetAlphaChannel(float alphaValue)
        {
            if (textMesh != null)
            {
                textMesh.color = textMesh.color.SetAlphaChannel(alphaValue * textAlphaChanel);
            }

            if (background != null)
            {
                background.color = background.color.SetAlphaChannel(alphaValue * backgroundAlphaChanel);
            }
        }

        public void SetMessage(string message)
        {
            if (textMesh != null)
            {
                textMesh.text = message;
            }
        }

        protected void OnDestroy()
        {
            StopAllCoroutines();
        }
    }
}
