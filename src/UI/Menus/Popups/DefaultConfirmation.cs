/*
 * Routes yes/no questions to the Confirmation component on the same object and returns its answer
 * as a task. One overload takes caller-chosen button labels, and the other fills in the localized
 * yes and no strings.
 */
using System.Threading.Tasks;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Localization;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Menus.Popups
{
    [RequireComponent(typeof(Confirmation))]
    public class DefaultConfirmation : SceneSingleton<DefaultConfirmation>
    {
        private Confirmation confirmation;

        private LocalizedStrings Strings => Singleton<GameManager>.Instance.LocalizedStrings;

        public Task<bool> Confirm(string title, string description)
        {
            // The component is looked up on first use and cached. RequireComponent keeps it on the
            // object.
            if (!this.confirmation)
                this.confirmation = this.GetComponent<Confirmation>();

            return this.confirmation.Confirm(title, description, this.Strings.yes, this.Strings.no);
        }

        public Task<bool> Confirm(string title, string description, string positive, string negative)
        {
            if (!this.confirmation)
                this.confirmation = this.GetComponent<Confirmation>();

            return this.confirmation.Confirm(title, description, positive, negative);
        }
    }
}
