/*
 * A clickable preset message: a button click, or on standalone its bound key, raises
 * onCommandSended with the term of the child Localize rather than its translated text, so each
 * receiver can translate it into its own language.
 */
using System;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.UI.Input;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

#nullable enable
namespace ElteVan.Mimicry.UI.Game.QuickCommands
{
    [RequireComponent(typeof(Button))]
    public class QuickCommand : MonoBehaviour
    {
        /// <summary>
        /// Starts with an empty handler, so it can be invoked with no listener attached.
        /// </summary>
        public event Action<string> onCommandSended = (_) => { };

        [SerializeField] private KeyCode keyCodeSend = KeyCode.None;

        private Button command = null!;
        private Localize localize = null!;

        private ISubscription subscription = null!;

        private void Awake()
        {
            command = GetComponent<Button>();
            localize = GetComponentInChildren<Localize>();
            subscription = command.onClick.Subscribe(OnCommandClick);
        }

        private void Update()
        {
            // The key shortcut is read only on standalone; other platforms rely on the button
            // click.
            if (GameManager.Instance.Platform == Platform.Standalone)
            {
                if (RewiredController.GetKeyDown(keyCodeSend))
                {
                    OnCommandClick();
                }
            }
        }

        private void OnCommandClick()
        {
            onCommandSended(localize.Term);
        }

        private void OnDestroy()
        {
            subscription.Unsubscribe();
        }
    }
}
