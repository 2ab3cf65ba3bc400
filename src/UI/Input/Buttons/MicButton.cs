/*
 * Toggles the local player's mute flag on click and keeps the button sprite in step with that
 * flag. A click only writes the flag through the Photon player. The sprite changes later, when
 * Photon reports the local player's property update, so the image follows the networked value.
 * Subclasses change how the press is wired by overriding SubscribeOnButtonClick.
 */
using System;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.Utility.Extensions;
using Photon.Pun;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Input.Buttons
{
    [RequireComponent(typeof(Image))]
    public class MicButton : MonoBehaviourPunCallbacks
    {
        [SerializeField] protected Sprite enabledMicImage;
        [SerializeField] protected Sprite disabledMicImage;

        private Image image;
        protected ISubscription subscription;

        protected void Awake()
        {
            image = GetComponent<Image>();
            
            SubscribeOnButtonClick();

            // Must run after image is assigned above; sets the initial sprite from the current
            // flag.
            UpdateImage(PhotonNetwork.LocalPlayer.IsMuted());
        }

        protected virtual void SubscribeOnButtonClick()
        {
            var button = GetComponent<Button>();
            subscription = button.onClick.Subscribe(OnButtonClicked);
        }

        protected void OnButtonClicked()
        {
            var isMuted = PhotonNetwork.LocalPlayer.IsMuted();
            PhotonNetwork.LocalPlayer.SetMuted(!isMuted);
        }

        public override void OnPlayerPropertiesUpdate(Player player, Hashtable props)
        {
            if (player.IsLocal && props.TryGetMuted(out var isMuted))
            {
                UpdateImage(isMuted);
            }
        }

        private void UpdateImage(bool isMuted)
        {
            image.sprite = isMuted ? disabledMicImage : enabledMicImage;
        }

        protected void OnDestroy()
        {
            subscription?.Unsubscribe();
        }
    }
}
