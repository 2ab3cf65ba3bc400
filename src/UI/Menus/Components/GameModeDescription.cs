/*
 * Panel describing one game mode that a caller can await. Show activates it and returns a task
 * that completes with true when the close button hides it again. Button listeners are attached on
 * enable and removed on disable, and the rules button pushes the rules route on the router.
 */
using System.Threading.Tasks;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.Components
{
    public class GameModeDescription : MonoBehaviour
    {
        [SerializeField]
        private GameMode gameMode;
        [SerializeField]
        private Button closeButton;
        [SerializeField]
        private Button rulesButton;
        [SerializeField]
        private Router router;

        private readonly Subscriptions subscriptions = new Subscriptions();
        private TaskCompletionSource<bool> promise = new TaskCompletionSource<bool>();

        public GameMode GameMode => gameMode;

        private void OnEnable()
        {
            subscriptions
                .Add(closeButton.onClick.Subscribe(Close))
                .Add(rulesButton.onClick.Subscribe(OnRulesClick));
        }

        private void OnRulesClick()
        {
            router.Push("/rules");
        }

        public Task<bool> Show()
        {
            // Each Show gets a fresh source, so each caller awaits its own close. A task from an
            // earlier Show that was never closed stays pending.
            promise = new TaskCompletionSource<bool>();
            gameObject.SetActive(true);
            return promise.Task;
        }

        private void Close()
        {
            gameObject.SetActive(false);
            // Deactivating first removes the button listeners through OnDisable before the
            // awaiting caller is released.
            promise.SetResult(true);
        }

        private void OnDisable()
        {
            subscriptions.UnsubscribeAll();
        }
    }
}
