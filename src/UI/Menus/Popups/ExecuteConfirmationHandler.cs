/*
 * Shows one of two ExecuteConfirmation panels, chosen by platform: confirmationSteam on Standalone
 * and the other panel everywhere else. The handler shows the mouse cursor before asking and hides
 * it again when dismissing.
 */
using System.Threading.Tasks;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.UI.Input;
using ElteVan.Mimicry.Utility;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Menus.Popups
{
    public class ExecuteConfirmationHandler : SceneSingleton<ExecuteConfirmationHandler>
    {
        [SerializeField]
        private ExecuteConfirmation confirmation;

        [SerializeField]
        private ExecuteConfirmation confirmationSteam;

        /// <summary>
        /// Evaluated on every access, so Confirm, IsActive and Hide all reach the same panel only
        /// while the platform stays the same.
        /// </summary>
        private ExecuteConfirmation Confirmation => Singleton<GameManager>.Instance.Platform == Platform.Standalone
            ? this.confirmationSteam
            : this.confirmation;

        public bool IsActive => this.Confirmation.IsActive;

        public Task<bool> Confirm()
        {
            CursorController.EnableCursor();
            return this.Confirmation.Confirm();
        }

        public void Hide()
        {
            CursorController.DisableCursor();
            // Dismissing from here always counts as a "no" answer.
            this.Confirmation.Hide(false);
        }
    }
}
