/*
 * Lets the player send a friend a gift of gold and silver chosen on two sliders. Show fills in the
 * friend's name and id, caps each slider at the given maximum and awaits the shared Alert. While
 * the popup is enabled, the premium state decides whether the send button or the premium offer is
 * shown. Sending reads the id back from its text field, calls UserService, confirms with a
 * notification and closes the popup. Any failure is logged and shown in the default alert, and the
 * loading indicator is hidden on every path.
 */
using System;
using System.Threading.Tasks;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.UI.Menus.Components;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.Popups
{
    [RequireComponent(typeof(Alert))]
    public class FriendGiftAlert : SceneSingleton<FriendGiftAlert>
    {
        [SerializeField]
        private Router router;

        [SerializeField]
        private TMP_Text friendDisplayNameText;

        [SerializeField]
        private TMP_Text friendIdText;

        [SerializeField]
        private ExtendedSlider goldSlider;

        [SerializeField]
        private ExtendedSlider silverSlider;

        [SerializeField]
        private Button sendButton;

        [SerializeField]
        private Button premiumButton;

        [SerializeField]
        private GameObject premiumPanel;

        private LoadingIndicator LoadingIndicator => SceneSingleton<LoadingIndicator>.Instance;
        private DefaultAlert Alert => SceneSingleton<DefaultAlert>.Instance;
        private Notification Notification => SceneSingleton<Notification>.Instance;
        private static LocalizedStrings Strings => Singleton<GameManager>.Instance.LocalizedStrings;
        private Alert alert;

        private readonly Subscriptions subscriptions = new Subscriptions();

        public async Task Show(string friendId, string friendDisplayName, int maxGold, int maxSilver)
        {
            this.friendIdText.text = friendId;
            this.friendDisplayNameText.text = friendDisplayName;
            // OnEnable derives the starting slider values from these maxima, so they must be set
            // before the object is enabled.
            this.goldSlider.maxValue = maxGold;
            this.silverSlider.maxValue = maxSilver;

            // Cached on first use; RequireComponent keeps the Alert on this object.
            if (!this.alert)
                this.alert = this.GetComponent<Alert>();

            await this.alert.Show();
        }

        public override void OnEnable()
        {
            base.OnEnable();

            // All three subscriptions are removed in OnDisable, so the buttons and the premium
            // listener act only while the popup is enabled.
            this.subscriptions
                .Add(UserService.HasPremium.Subscribe(this.UpdatePremium, true))
                .Add(this.sendButton.onClick.Subscribe(this.OnSendButtonClicked))
                .Add(
                    this.premiumButton.onClick.Subscribe(
                        () => this.router.Push(
                            "/premium",
                            Router.GetOptionsArguments(NavigationOptions.NoFade)
                        )
                    )
                );

            // Each slider starts at TruncatePow10 of its maximum instead of zero or the full
            // amount.
            this.goldSlider.value = this.goldSlider.maxValue.TruncatePow10();
            this.silverSlider.value = this.silverSlider.maxValue.TruncatePow10();
        }

        /// <summary>
        /// Without premium, the send button is hidden, and the premium button and its panel are
        /// shown in its place.
        /// </summary>
        private void UpdatePremium(bool hasPremium)
        {
            this.sendButton.gameObject.SetActive(hasPremium);
            this.premiumButton.gameObject.SetActive(!hasPremium);
            this.premiumPanel.SetActive(!hasPremium);
        }

        /// <summary>
        /// async void because it runs as a click handler; the catch blocks keep exceptions from
        /// escaping it.
        /// </summary>
        private async void OnSendButtonClicked()
        {
            try
            {
                this.LoadingIndicator.Show();
                // The id comes from the displayed text, so the label also holds the target of the
                // gift.
                string friendId = this.friendIdText.text;
                // Slider values are floats; they are rounded to whole amounts before sending.
                int gold = this.goldSlider.value.Round();
                int silver = this.silverSlider.value.Round();
                
                await UserService.SendGiftToFriend(friendId, gold, silver);
                
                // The popup closes only after the two-second "gift sent" notification finishes.
                // After an error it stays open.
                await this.Notification.Show(Strings.friendGiftSent, 2f);
                this.alert.Hide();
            }
            catch (LocalizedException e)
            {
                logger.Error(e);
                await this.Alert.Show(e.LocalizedMessage);
            }
            catch (Exception e)
            {
                logger.Error(e);
                await this.Alert.Show(Strings.unknownError);
            }
            finally
            {
                // Runs after success and after either error, so the indicator never stays on.
                this.LoadingIndicator.Hide();
            }
        }

        public override void OnDisable()
        {
            base.OnDisable();
            this.subscriptions.UnsubscribeAll();
        }
    }
}
