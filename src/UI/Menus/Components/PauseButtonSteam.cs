/*
 * Badge for the pause button that checks the side popup queue every frame. When social popups are
 * waiting, it makes a canvas group visible and shows their count. It counts the same popup types
 * as PauseButton and requests a notification sound when the count grows.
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
    public class PauseButtonSteam : MonoBehaviour
    {
        [SerializeField]
        private Text badgeText;
        [SerializeField]
        private CanvasGroup canvasGroup;

        /// <summary>
        /// Starts at -1 so the first frame always writes alpha and text, even when there are zero
        /// popups.
        /// </summary>
        private int lastPopupCount = -1;

        private void Update()
        {
            var popupCount = SidePopupQueue.Count(FilterPopup);
            if (popupCount != lastPopupCount)
            {
                // Alpha 0 hides the group visually without deactivating this object, so Update
                // keeps running.
                canvasGroup.alpha = popupCount > 0 ? 1 : 0;
                badgeText.text = popupCount > 0 ? popupCount.ToString() : string.Empty;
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
                    // An unlisted popup type throws here, from inside Update.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
