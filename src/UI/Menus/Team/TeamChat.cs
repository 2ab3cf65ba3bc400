/*
 * Runs the team chat window, which is synced over Photon. A send trims and filters the text, then
 * broadcasts an RPC to every client, the sender included. Each client appends the line to one
 * shared text box and counts it as unread while the window is closed. Opening the window resets
 * the unread count, hides the ad banner and subscribes the send and close handlers. Closing plays
 * the close animation, unsubscribes those handlers and brings the banner back.
 */
using UnityEngine;
using UnityEngine.UI;
using ElteVan.Mimicry.Ads;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.User;
using Photon.Pun;
using Photon.Realtime;
using System.Collections;
using ElteVan.Mimicry.UI.Routing;
using Logger = ElteVan.Mimicry.Utility.Logger;

namespace ElteVan.Mimicry.UI.Menus.Team
{
    public class TeamChat : MonoBehaviourPun
    {
        private readonly Logger logger = Logger.Create<TeamChat>(LogLevel.Trace);

        private readonly Subscriptions subscriptions = new Subscriptions();

        [SerializeField] private GameObject window;
        [SerializeField] private InputField inputField;
        [SerializeField] private Text content;
        [SerializeField] private Button sendButton;
        [SerializeField] private Button closeButton;
        [SerializeField] private Button overlayButton;
        [SerializeField] private float closeAnimationDelay;

        /// <summary>
        /// Counts the lines appended so far, so that the first one is not preceded by a newline.
        /// </summary>
        private int messageCount;
        private int unreadMessageCount;
        private Animator animator;

        private AdsManager AdsManager => GameManager.Instance.AdsManager;

        public int UnreadMessageCount => unreadMessageCount;

        /// <summary>
        /// Opening marks every message as read, then focuses the input so the user can type
        /// straight away.
        /// </summary>
        public void OpenChat()
        {
            unreadMessageCount = 0;

            SetWindowActive(true);
            FocusInputField();
        }

        private void FocusInputField()
        {
            inputField.Select();
            inputField.ActivateInputField();
        }

        private void Awake()
        {
            animator = window.GetComponent<Animator>();
        }

        private void OnSendClick()
        {
            // The text is trimmed and filtered before the empty check, and the field is cleared
            // even when nothing is sent.
            var valueToSend = inputField.text.Trim();
            valueToSend = BadTextManager.ReplaceAll(valueToSend);
            inputField.text = string.Empty;

            if (string.IsNullOrEmpty(valueToSend))
            {
                return;
            }

            // RpcTarget.All includes the sender, so their own message is shown through the same
            // SendMessageRPC path as everyone else's.
            photonView.RPC("SendMessageRPC", RpcTarget.All, PhotonNetwork.LocalPlayer, valueToSend);
        }

        [PunRPC]
        protected void SendMessageRPC(Player player, string message)
        {
            logger.Log("SendMessageRPC", player.NickName, message);

            // Falls back to the user id when the nickname is empty, for example "abc: hi".
            var displayText = (string.IsNullOrEmpty(player.NickName) ? player.UserId : player.NickName) + ": " + message;

            if (messageCount > 0)
            {
                content.text += System.Environment.NewLine + displayText;
            }
            else
            {
                content.text = displayText;
            }

            messageCount++;

            // Unread messages are counted only while the window is closed; OpenChat and OnDisable
            // reset the count.
            if (IsWindowActive())
            {
                return;
            }

            unreadMessageCount++;
        }

        private void OnCloseClick()
        {
            StartCoroutine(CloseWindowDelayed());
        }

        /// <summary>
        /// Waits closeAnimationDelay seconds only when the window has an Animator; without one the
        /// window closes at once.
        /// </summary>
        private IEnumerator CloseWindowDelayed()
        {
            if (animator)
            {
                animator.SetTrigger("Close");
                yield return new WaitForSeconds(closeAnimationDelay);
            }

            SetWindowActive(false);
        }

        private void Update()
        {
            if (!IsWindowActive())
            {
                return;
            }

            // Enter sends only while the window is open, then focuses the input again so the user
            // can keep typing.
            if (UnityEngine.Input.GetKeyUp(KeyCode.Return))
            {
                OnSendClick();
                FocusInputField();
            }
        }

        private bool IsWindowActive()
        {
            return window.activeSelf;
        }

        private void SetWindowActive(bool active)
        {
            // The early return keeps the handlers from being subscribed twice and the banner from
            // being toggled again when the state does not change.
            if (active == window.activeSelf)
            {
                return;
            }

            window.SetActive(active);

            if (active)
            {
                subscriptions
                    .Add(sendButton.onClick.Subscribe(OnSendClick))
                    .Add(closeButton.onClick.Subscribe(OnCloseClick))
                    .Add(overlayButton.onClick.Subscribe(OnCloseClick))
                    .Add(EscHandler.Instance.Subscribe(OnCloseClick));

                AdsManager.HideBanner();
            }
            else
            {
                subscriptions.UnsubscribeAll();

                AdsManager.ShowBanner(BannerPosition.BottomCenter);
            }
        }

        /// <summary>
        /// Clears the log and closes the window, which also shows the banner again if the window
        /// was open.
        /// </summary>
        private void OnDisable()
        {
            subscriptions.UnsubscribeAll();
            content.text = string.Empty;
            SetWindowActive(false);
            unreadMessageCount = 0;
        }
    }
}
