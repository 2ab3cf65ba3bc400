/*
 * Fills an Alert with the details of an account ban, its expiry and the player's PlayFab id. Show
 * returns the Alert's task, which completes when the player closes it. An info button opens a
 * separate message alert on top without closing this one.
 */
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.User.PlayFab;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using System;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.Popups
{
    [RequireComponent(typeof(Alert))]
    public class BanAlert : SceneSingleton<BanAlert>
    {
        [SerializeField] private TMP_Text expiresText;
        [SerializeField] private GameObject[] expiresObjects;
        [SerializeField] private TMP_Text userIdText;
        [SerializeField] private Button infoButton;

        private readonly Subscriptions subscriptions = new Subscriptions();

        private Alert alert;

        private Utility.Localization.LocalizedStrings Strings => ElteVan.Mimicry.Game.GameManager.Instance.LocalizedStrings;

        public Task Show(AccountBannedException e)
        {
            DateTime expires = e.Expires;

            expiresText.text = expires.ToString();
            // DateTime.MinValue means the exception carries no expiry, so the expiry objects are
            // hidden.
            expiresObjects.SetActive(expires != DateTime.MinValue);

            var id = UserService.PlayFabId;

            userIdText.text = "UID: " + id;
            // The id line is hidden when no PlayFab id is known.
            userIdText.gameObject.SetActive(!string.IsNullOrEmpty(id));

            if (!alert) alert = GetComponent<Alert>();

            return alert.Show();
        }

        public override void OnEnable()
        {
            base.OnEnable();

            subscriptions.Add(infoButton.onClick.Subscribe(ShowInfo));
        }

        private void ShowInfo()
        {
            // Not awaited, so the ban alert stays open underneath.
            SceneSingleton<DefaultAlert>.Instance.Show(Strings.banInfo);
        }

        public override void OnDisable()
        {
            base.OnDisable();

            subscriptions.UnsubscribeAll();
        }
    }
}
