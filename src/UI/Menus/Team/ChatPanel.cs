/*
 * Shows the team chat button with an unread-message badge and a microphone indicator, and toggles
 * all voice audio on and off. Button handlers are subscribed while the component is enabled and
 * dropped on disable. Update polls the chat and the voice recorder every frame instead of reacting
 * to events.
 */
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.UI.Input.Buttons;
using ElteVan.Mimicry.User.Settings;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using Photon.Voice.PUN;
using Photon.Voice.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.Team
{
    public class ChatPanel : MonoBehaviour
    {
        [SerializeField] private Button chatButton;
        [SerializeField] private TMPro.TMP_Text unreadMessageCountText;
        [SerializeField] private SoundButton soundButton;
        [SerializeField] private TeamChat teamChat;
        [SerializeField] private Sprite normalChatSprite;
        [SerializeField] private Sprite badgedChatSprite;
        [SerializeField] private Image micImage;
        [SerializeField] private Sprite micDefaultSprite;
        [SerializeField] private Sprite micSpeechSprite;
        
        private readonly Subscriptions subscriptions = new Subscriptions();

        /// <summary>
        /// Local mute state, starting unmuted. The button image and the voice manager follow this
        /// flag; it is never read back from them.
        /// </summary>
        private bool soundEnabled = true;

        private VoiceManager VoiceManager => Singleton<GameManager>.Instance.VoiceManager;
        
        private void OnEnable()
        {
            subscriptions
                .Add(chatButton.onClick.Subscribe(OnChatClick))
                .Add(soundButton.Button.onClick.Subscribe(OnSoundClick));
        }

        /// <summary>
        /// Badge text, badge visibility and the chat sprite all come from the same unread count, so
        /// a count of zero hides the number and shows the plain sprite.
        /// </summary>
        private void Update()
        {
            unreadMessageCountText.text = teamChat.UnreadMessageCount.ToString();
            unreadMessageCountText.gameObject.SetActive(teamChat.UnreadMessageCount > 0);

            chatButton.image.sprite = teamChat.UnreadMessageCount > 0 ? badgedChatSprite : normalChatSprite;

            // While transmission is off, the microphone image keeps whatever sprite it last had.
            if (PunVoiceClient.Instance.PrimaryRecorder.TransmitEnabled)
            {
                micImage.sprite = PunVoiceClient.Instance.PrimaryRecorder.IsCurrentlyTransmitting 
                    ? micSpeechSprite 
                    : micDefaultSprite;
            }
        }

        private void OnDisable()
        {
            subscriptions.UnsubscribeAll();
        }

        private void OnChatClick()
        {
            teamChat.OpenChat();
        }

        private void OnSoundClick()
        {
            soundEnabled = !soundEnabled;
            VoiceManager.SetAllMuted(!soundEnabled);
            soundButton.UpdateImage(soundEnabled);
        }
    }
}
