/*
 * The special kill banner fills in killer, victim and weapon icon and can recolour the two names.
 * The base class handles showing, fading and deactivating. Its SetAlphaChannel fades the base text
 * and background first, then these three elements, each scaled by the alpha it had at Awake.
 */
using ElteVan.Mimicry.Utility.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Game.Messages
{
    public class KillSpecialMessageInfo : SpecialMessageInfo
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
            // The base Awake starts no coroutine, so capturing the alphas after it is early
            // enough.
            base.Awake();
            killerTextAlphaChanel = killerText.color.a;
            victimTextAlphaChanel = victimText.color.a;
            weaponIconAlphaChanel = weaponIcon.color.a;
        }

        public void SetMessage(string killer, string victim, Sprite icon)
        {
            killerText.text = killer;
            victimText.text = victim;
            // A null icon leaves the previous sprite in place.
            if (icon)
            {
                weaponIcon.sprite = icon;
            }
        }

        public void SetKillerColor(Color color)
        {
            // Replaces the alpha too; the next fade step rescales it from the alpha captured in
            // Awake.
            killerText.color = color;
        }

        public void SetVictimColor(Color color)
        {
            victimText.color = color;
        }

        protected override void SetAlphaChannel(float alphaValue)
        {
            base.SetAlphaChannel(alphaValue);
            killerText.color = killerText.color.SetAlphaChannel(alphaValue * killerTextAlphaChanel);
            victimText.color = victimText.color.SetAlphaChannel(alphaValue * victimTextAlphaChanel);
            weaponIcon.color = weaponIcon.color.SetAlphaChannel(alphaValue * weaponIconAlphaChanel);
        }
    }
}
