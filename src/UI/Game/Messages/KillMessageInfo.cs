/*
 * A fading feed entry that shows killer, victim and weapon icon, extending the base fade to these
 * three elements. Each element keeps its own starting alpha, so the fade scales down from that
 * alpha rather than from fully opaque.
 */
using ElteVan.Mimicry.Utility.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Game.Messages
{
    public class KillMessageInfo : MessageInfo
    {
        [SerializeField]
        private TextMeshProUGUI killerText;
        [SerializeField]
        private TextMeshProUGUI victimText;
        [SerializeField]
        private Image weaponIcon;

        private float killerTextAlphaChanel;
        private float victimTextAlphaChanel;
        private float weaponIconAlphaChanel;

        protected override void Awake()
        {
            // Captured before base.Awake, which starts the hide coroutine that later calls
            // SetAlphaChannel with these values.
            killerTextAlphaChanel = killerText.color.a;
            victimTextAlphaChanel = victimText.color.a;
            weaponIconAlphaChanel = weaponIcon.color.a;

            base.Awake();
        }

        public void SetMessage(string killer, string victim, Sprite icon)
        {
            killerText.text = killer;
            victimText.text = victim;
            weaponIcon.sprite = icon;

        }

        protected override void SetAlphaChannel(float alphaValue)
        {
            // Example: a victim text authored at alpha 0.8 reaches 0.4 when alphaValue is 0.5. The
            // base is not called, so the base text and background are not faded here.
            killerText.color = killerText.color.SetAlphaChannel(alphaValue * killerTextAlphaChanel);
            victimText.color = victimText.color.SetAlphaChannel(alphaValue * victimTextAlphaChanel);
            weaponIcon.color = weaponIcon.color.SetAlphaChannel(alphaValue * weaponIconAlphaChanel);
        }
    }
}
