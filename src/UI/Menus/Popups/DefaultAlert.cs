/*
 * Shared scene-wide message popup: Show puts the message into the attached Alert and returns a
 * task that completes when it is closed.
 */
using ElteVan.Mimicry.UI;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Extensions;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.Popups
{
    [RequireComponent(typeof(Alert))]
    public class DefaultAlert : SceneSingleton<DefaultAlert>
    {
        private Alert alert;

        public Task Show(string message)
        {
            if (!alert) alert = GetComponent<Alert>();

            return alert.Show(message);
        }
    }
}
