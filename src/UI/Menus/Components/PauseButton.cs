/*
 * Polls the side popup queue about once a second and switches the pause button to a badge sprite
 * showing how many social popups are waiting. Friendship, referrer reward and friend gift popups
 * count; invitations and kicks do not. A notification sound is requested whenever the count rises
 * above its previous value.
 */
using System;
using System.Linq;
using ElteVan.Mimicry.Audio;
using ElteVan.Mimicry.Audio.Events;
using ElteVan.Mimicry.User.Invitations;
using ElteVan.Mimicry.Utility.Events;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.Components
{
    public class PauseButton : MonoBehaviour
    {
        [SerializeField]
        private Image buttonImage;
        [SerializeField]
        private Text badgeText;
        [SerializeField]
        private Sprite normalSprite;
        [SerializeField]
        private Sprite badgeSprite;

        /// <summary>
        /// -1 differs from any real count, so the first check always updates the sprite and text.
        /// </summary>
        private int lastPopupCount = -1;
        private float lastTimeCheck;
        private float periodCheck = 1f;

        private void Update()
        {
            // lastTimeCheck holds the next due time. With periodCheck at 1, a check at 10.2 s
            // skips every frame until 11.2 s.
            if (Time.time < lastTimeCheck) return;
            lastTimeCheck = Time.time + periodCheck;

            var popupCount = SidePopupQueue.Count(FilterPopup);
            if (popupCount != lastPopupCount)
            {
                buttonImage.sprite = popupCount == 0 ? normalSprite : badgeSprite;
                badgeText.text = popupCount == 0 ? string.Empty : popupCount.ToString();
                // The sound plays only on a rise. Going from 2 to 3 plays it, going from 3 to 2
                // does not, and the first check from -1 plays it when any popup is waiting.
                if (popupCount > 0 && popupCount > lastPopupCount)
                    EventBus.Dispatch(new SoundRequested(Sound.Notification));
                lastPopupCount = popupCount;
            }
        }

        private static bool FilterPopup(SidePopup popup)
        {
            switch (popup.type)
            {
                case SidePopupType.FriendshipRequested:
                case SidePopupType.FriendshipAccepted:
                case SidePopupType.FriendshipDeclined:
                case SidePopupType.ReferrerRewardReceived:
                case SidePopupType.FriendGiftReceived:
                    return true;
                case SidePopupType.InvitationReceived:
                case SidePopupType.CharacterKicked:
                    return false;
                default:
                    // Any popup type not listed in these cases throws, so each new type needs a
                    // case here.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
