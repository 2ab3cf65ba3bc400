/*
 * A self-destroying message entry that starts its hide timer in Awake. It waits showTime, raises
 * onHideStarted with the hide duration, fades text and background from their authored alphas to
 * zero over hideDuration, then destroys itself. Panels configure it right after Instantiate
 * through Term, Color and Count. Disabling it also destroys it.
 */
using ElteVan.Mimicry.Utility.Extensions;
using I2.Loc;
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Game.Messages
{
    public class MessageInfo : MonoBehaviour
    {
        [SerializeField]
        protected TextMeshProUGUI textMesh;
        [SerializeField]
        protected float showTime;
        [SerializeField]
        protected float hideDuration;
        [SerializeField]
        protected Image background;

        private Localize localize;
        private float textAlphaChanel;
        private float backgroundAlphaChanel;


        /// <summary>
        /// Starts with an empty handler, so raising it needs no null check when nobody listens.
        /// </summary>
        public event Action<float> onHideStarted = (a) => { };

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

            // The lifetime begins at instantiation; there is no separate show call.
            StartCoroutine(HideDelayed());
        }

        private void OnDisable()
        {
            // Disabling the parent panel therefore removes every message rather than pausing it,
            // and onHideStarted is not raised for those messages.
            Destroy(gameObject);
        }

        public string Term
        {
            set
            {
                if (localize == null)
                {
                    // Looked up once, on first use, from the text object.
                    localize = textMesh.GetComponent<Localize>();
                }
                localize.Term = value;
            }
        }

        public Color Color
        {
            set
            {
                // Awake has already run by the time panels set this, so the fade scales from the
                // prefab's alpha, not from this colour's alpha.
                textMesh.color = value;
            }
        }

        public int Count
        {
            set
            {
                // The current text acts as the format string: "Kills: {0}" with 3 becomes "Kills:
                // 3", which leaves no placeholder for a later call.
                textMesh.text = string.Format(textMesh.text, value);
            }
        }

        private IEnumerator HideDelayed()
        {
            var counter = 0f;

            yield return new WaitForSeconds(showTime);

            onHideStarted(hideDuration);

            while (counter < hideDuration)
            {
                counter += Time.deltaTime;
                // Example: with hideDuration 1 and a 0.25 s frame, the multiplier drops to 0.75.
                SetAlphaChannel(1 - counter / hideDuration);
                yield return null;
            }

            Destroy(gameObject);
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

        private void OnDestroy()
        {
            StopAllCoroutines();
        }
    }
}
