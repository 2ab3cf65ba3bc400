/*
 * Yes/no dialog whose Confirm calls open it and return a task. The task is true for the positive
 * button, and false for the negative button, the close button, the overlay or Esc. A Close
 * animation, when an Animator is present, plays before the result is set; Cancel skips it and
 * cancels the task. The Confirm overloads set progressively more texts, and any text not passed
 * keeps what the previous call left.
 */
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using System.Collections;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

namespace ElteVan.Mimicry.UI.Menus.Popups
{
    public class Confirmation : MonoBehaviour
    {
        [SerializeField] private TMP_Text titleText;
        [SerializeField] private TMP_Text descriptionText;

        [SerializeField] private Button positiveButton;
        [SerializeField] private Button negativeButton;

        [SerializeField] private Button closeButton;
        [SerializeField] private Button overlayButton;

        [SerializeField] private float closeAnimationDelay;

        private TaskCompletionSource<bool> promise = new TaskCompletionSource<bool>();

        /// <summary>
        /// Guards Init so the animator and label lookups run only once per component.
        /// </summary>
        private bool initialized;

        private Animator animator;

        private TMP_Text positiveButtonText;
        private TMP_Text negativeButtonText;

        private readonly Subscriptions subscriptions = new Subscriptions();

        /// <summary>
        /// Handlers are bound to whatever buttons the fields hold at activation, and all are
        /// removed in OnDisable.
        /// </summary>
        private void OnEnable()
        {
            subscriptions.Add(positiveButton.onClick.Subscribe(() => Hide(true)))
                .Add(negativeButton.onClick.Subscribe(() => Hide(false)))
                .Add(closeButton.onClick.Subscribe(() => Hide(false)))
                .Add(overlayButton.onClick.Subscribe(() => Hide(false)))
                .Add(SceneSingleton<Routing.EscHandler>.Instance.Subscribe(() => Hide(false)));
        }

        /// <summary>
        /// Labels for the four-string Confirm are read from these buttons only on the first
        /// Confirm. Click handlers follow whichever buttons are set before each activation.
        /// </summary>
        public Button PositiveButton { get => positiveButton; set => positiveButton = value; }
        public Button NegativeButton { get => negativeButton; set => negativeButton = value; }
        public Button CloseButton { get => closeButton; set => closeButton = value; }

        public Task<bool> Confirm()
        {
            Init();

            // Replaced before activation, so this caller's task is the one Hide resolves.
            promise = new TaskCompletionSource<bool>();

            gameObject.SetActive(true);

            return promise.Task;
        }

        public Task<bool> Confirm(string message)
        {
            Init();

            promise = new TaskCompletionSource<bool>();

            descriptionText.text = message;

            gameObject.SetActive(true);

            return promise.Task;
        }

        public Task<bool> Confirm(string title, string description)
        {
            Init();

            promise = new TaskCompletionSource<bool>();

            titleText.text = title;
            descriptionText.text = description;

            gameObject.SetActive(true);

            return promise.Task;
        }

        public Task<bool> Confirm(string title, string description, string positive, string negative)
        {
            Init();

            promise = new TaskCompletionSource<bool>();

            titleText.text = title;
            descriptionText.text = description;

            // These are the first TMP_Text components Init found under each button.
            positiveButtonText.text = positive;
            negativeButtonText.text = negative;

            gameObject.SetActive(true);

            return promise.Task;
        }

        public void Cancel()
        {
            // Awaiting callers receive a TaskCanceledException.
            promise.TrySetCanceled();

            gameObject.SetActive(false);
        }

        /// <summary>
        /// Called by every Confirm before activation, because the label texts used by the
        /// four-string overload are only looked up here.
        /// </summary>
        private void Init()
        {
            if (initialized) return;

            animator = GetComponent<Animator>();

            positiveButtonText = positiveButton.GetComponentInChildren<TMP_Text>();
            negativeButtonText = negativeButton.GetComponentInChildren<TMP_Text>();

            initialized = true;
        }

        public void Hide(bool result) => StartCoroutine(HideDelayed(result));

        private IEnumerator HideDelayed(bool result)
        {
            if (animator)
            {
                animator.SetTrigger("Close");

                yield return new WaitForSeconds(closeAnimationDelay);
            }

            promise.SetResult(result);

            gameObject.SetActive(false);
        }

        private void OnDisable()
        {
            subscriptions.UnsubscribeAll();
        }
    }
}
