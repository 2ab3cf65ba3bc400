/*
 * Asks the player to activate a monster coupon and returns a task with the outcome. Confirm stores
 * a purchase callback and the coupon, makes a fresh task and shows the popup. Activating runs the
 * callback and closes with true only if the callback returns true. The close button, the overlay
 * and Escape all close with false. Every close plays the Close animation, waits
 * closeAnimationDelay, then resolves the task and deactivates the popup.
 */
using System.Collections;
using System.Threading.Tasks;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.Popups
{
    public class MonsterCouponConfirmation : SceneSingleton<MonsterCouponConfirmation>
    {
        [SerializeField]
        private Button activateButton;

        [SerializeField]
        private Button closeButton;

        [SerializeField]
        private Button overlayButton;

        /// <summary>
        /// Has no default, so the close wait is zero unless it is set on the component.
        /// </summary>
        [SerializeField]
        private float closeAnimationDelay;
        
        private Animator animator;
        private System.Func<GameItem, Task<bool>> purchaseConfirmation;
        private GameItem coupon;
        
        private readonly Subscriptions subscriptions = new Subscriptions();
        private TaskCompletionSource<bool> promise = new TaskCompletionSource<bool>();

        public override void OnEnable()
        {
            base.OnEnable();
            // All four listeners, including Escape, are active only while the popup is enabled.
            this.subscriptions.Add(this.activateButton.onClick.Subscribe(this.OnActivateClick))
                .Add(this.closeButton.onClick.Subscribe(() => this.Hide(false)))
                .Add(this.overlayButton.onClick.Subscribe(() => this.Hide(false)))
                .Add(SceneSingleton<EscHandler>.Instance.Subscribe(() => this.Hide(false)));
        }

        public override void OnDisable()
        {
            base.OnDisable();
            this.subscriptions.UnsubscribeAll();
        }

        public async Task<bool> Confirm(System.Func<GameItem, Task<bool>> purchaseConfirm, GameItem item)
        {
            // Cached here, so HideDelayed can use it only after Confirm has run at least once.
            if (!this.animator)
                this.animator = this.GetComponent<Animator>();
            
            this.purchaseConfirmation = purchaseConfirm;
            this.coupon = item;
            
            this.promise = new TaskCompletionSource<bool>();
            this.gameObject.SetActive(true);
            
            return await this.promise.Task;
        }

        private async Task OnActivateClick()
        {
            // When the callback returns false, the popup stays open, and the player can try again
            // or close it.
            if (await purchaseConfirmation(this.coupon))
                this.Hide(true);
        }
        
        private void Hide(bool result)
        {
            this.StartCoroutine(this.HideDelayed(result));
        }

        private IEnumerator HideDelayed(bool result)
        {
            if (this.animator)
            {
                this.animator.SetTrigger("Close");
                yield return new WaitForSeconds(this.closeAnimationDelay);
            }

            // TrySetResult keeps only the first answer, so a repeated close does not throw.
            this.promise.TrySetResult(result);
            this.gameObject.SetActive(false);
        }
    }
}
