/*
 * Routes a question to the Confirmation component on the same object, using only a title and a
 * description, and returns its answer. The component is found and cached on first use.
 */
using System.Threading.Tasks;
using ElteVan.Mimicry.Utility;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Menus.Popups
{
    [RequireComponent(typeof(Confirmation))]
    public class InsufficientFundsConfirmation : SceneSingleton<InsufficientFundsConfirmation>
    {
        private Confirmation confirmation;

        public Task<bool> Confirm(string title, string description)
        {
            if (!this.confirmation)
                this.confirmation = this.GetComponent<Confirmation>();

            return this.confirmation.Confirm(title, description);
        }
    }
}
