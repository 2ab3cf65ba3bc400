/*
 * Runs a rating popup. Star buttons record a rating and tint every star up to the one clicked. The
 * "never" button switches the prompt off in settings and closes the alert, while the "later"
 * button only closes it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ElteVan.Mimicry.UI.Menus.Popups;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.User.Settings;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus
{
    public class RateUsMenu : BaseMenu
    {
        [SerializeField] private Button[] stars;
        [SerializeField] private Button rateButton;
        [SerializeField] private Button neverButton;
        [SerializeField] private Button laterButton;
        [SerializeField] private Notification notification;

        private Alert alert;

        private int rating;

        protected override void Awake()
        {
            base.Awake();

            alert = GetComponent<Alert>();
        }

        private void OnEnable()
        {
            // Resets all stars to their normal color and sets the rating to 0 every time the menu
            // opens.
            OnStarClick(-1);

            // Select passes each star its array index, so each click handler keeps its own index.
            subscriptions.Add(stars.Select((star, index) => star.onClick.Subscribe(() => OnStarClick(index))))
                .Add(rateButton.onClick.Subscribe(OnRateClick))
                .Add(
                    neverButton.onClick.Subscribe(() =>
                    {
                        SettingsManager.Instance.RateUsActive = false;

                        alert.Hide();
                    })
                )
                .Add(laterButton.onClick.Subscribe(alert.Hide));
        }

        private void OnStarClick(int index)
        {
            for (var i = 0; i < stars.Length; i++)
            {
                var star = stars[i];

                // Stars from 0 up to index get the pressed color and the rest get the normal
                // color; clicking index 2 of five stars colors three of them.
                star.image.color = i <= index ? star.colors.pressedColor : star.colors.normalColor;
            }

            // The rating is 1-based: index 2 gives 3, and the reset value -1 gives 0.
            rating = index + 1;
        }

        private void OnRateClick()
        {
        }

        /// <summary>
        /// Waits half a second, switches the prompt off, awaits a thank-you notification shown with
        /// 2 as its duration argument, then closes the alert.
        /// </summary>
        private async void CompleteRate()
        {
            await Task.Delay(TimeSpan.FromSeconds(0.5));

            SettingsManager.Instance.RateUsActive = false;

            await notification.Show(Strings.thanksForRateUs, 2);

            alert.Hide();
        }
    }
}
