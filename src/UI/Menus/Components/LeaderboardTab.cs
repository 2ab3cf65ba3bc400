/*
 * Toggle-backed leaderboard tab that carries an index and a season title and reports itself when
 * switched on.
 */
using System;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.Components
{
    [RequireComponent(typeof(Toggle))]
    public class LeaderboardTab : MonoBehaviour
    {
        public Toggle toggle;
        public TMP_Text seasonTitleText;

        public int Index { get; set; }

        /// <summary>
        /// Only a change to on calls the handler, with this tab as its argument. The returned
        /// subscription is what detaches the listener.
        /// </summary>
        public ISubscription OnSelected(Action<LeaderboardTab> handler) =>
            toggle.onValueChanged.Subscribe(value =>
            {
                if (value)
                {
                    handler(this);
                }
            });
    }
}
