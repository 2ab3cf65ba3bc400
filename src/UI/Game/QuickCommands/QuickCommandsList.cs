/*
 * Collects the messages a player can send: each child QuickCommand's localization term, or free
 * text from the input field, all passed on through onMessageSended.
 */
using System;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

#nullable enable
namespace ElteVan.Mimicry.UI.Game.QuickCommands
{
    public class QuickCommandsList : MonoBehaviour
    {
        public event Action<string> onMessageSended = a => { };

        [SerializeField] private TMP_InputField inputField = null!;
        [SerializeField] private Button sendButton = null!;

        private readonly Subscriptions subscriptions = new Subscriptions();

        private QuickCommand[] quickCommands = null!;

        private void Awake()
        {
            // Only children present at Awake are subscribed; commands added later never raise
            // onMessageSended.
            quickCommands = GetComponentsInChildren<QuickCommand>();

            foreach (QuickCommand quickCommand in quickCommands)
            {
                subscriptions.Add(new QuickCommandSubscription(quickCommand, OnCommandSend));
            }

            subscriptions.Add(sendButton.onClick.Subscribe(OnSendClick));
        }

        private void OnCommandSend(string term)
        {
            onMessageSended(term);
        }

        private void OnSendClick()
        {
            // Text is trimmed, then passed through BadTextManager.ReplaceAll. The field is cleared
            // even when nothing is sent, and an input of only spaces gives an empty message that
            // is dropped.
            string message = BadTextManager.ReplaceAll(inputField.text.Trim());
            inputField.text = string.Empty;

            if (string.IsNullOrEmpty(message))
            {
                return;
            }

            onMessageSended(message);
        }

        private void OnDestroy()
        {
            subscriptions.UnsubscribeAll();
        }
    }
}
