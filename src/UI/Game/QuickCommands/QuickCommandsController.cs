/*
 * Shows and hides the quick-command list together with a blocker behind it, and forwards a chosen
 * message to the QuickCommandSender. The QuickCommandsList reports a message through its
 * subscription; the message is sent and the panel closes. A blocker click also closes it. Each
 * frame the QuickCommands input toggles visibility, unless the local player is in monster form,
 * which forces the panel shut.
 */
using ElteVan.Mimicry.Audio.Events;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.UI.Input;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;

#nullable enable
namespace ElteVan.Mimicry.UI.Game.QuickCommands
{
    public class QuickCommandsController : MonoBehaviour
    {
        /// <summary>
        /// Static, so other code can check whether the panel is open; the most recent
        /// SetVisibleCommands call on any instance sets it.
        /// </summary>
        public static bool IsVisible { get; private set; }

        [SerializeField] private QuickCommandSender sender = null!;
        [SerializeField] private Button quickCommandsBlocker = null!;
        [SerializeField] private QuickCommandsList quickCommandsList = null!;

        private readonly Subscriptions subscriptions = new Subscriptions();

        private void Awake()
        {
            subscriptions
                .Add(quickCommandsBlocker.onClick.Subscribe(OnBlockerClick))
                .Add(new QuickCommandsListSubscription(quickCommandsList, OnMessageSend));
        }

        private void OnEnable()
        {
            SetVisibleCommands(false);
        }

        private void Update()
        {
            // Hiding every frame and returning early keeps the panel closed and ignores the toggle
            // input for as long as monster form lasts.
            if (PhotonNetwork.LocalPlayer.IsMonsterForm())
            {
                SetVisibleCommands(false);
                return;
            }

            if (RewiredController.GetButtonDown("QuickCommands"))
            {
                SetVisibleCommands(!IsVisible);

                if (GameManager.Instance.Platform == Platform.Standalone)
                {
                    EventBus.Dispatch(new SoundRequested(Audio.Sound.ButtonSmall));
                }
            }
        }

        private void OnMessageSend(string message)
        {
            sender.SendQuickCommand(message);
            SetVisibleCommands(false);
        }

        private void OnBlockerClick()
        {
            SetVisibleCommands(false);
        }

        private void SetVisibleCommands(bool isVisible)
        {
            IsVisible = isVisible;

            quickCommandsBlocker.gameObject.SetActive(isVisible);
            quickCommandsList.gameObject.SetActive(isVisible);
        }

        private void OnDestroy()
        {
            subscriptions.UnsubscribeAll();
        }
    }
}
