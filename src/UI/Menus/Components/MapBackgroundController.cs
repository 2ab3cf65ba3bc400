/*
 * Keeps a background image in step with the current map. On enable it draws once, then redraws on
 * each SelectedMapChanged event from the event bus until disabled. The map comes from the Photon
 * room while the client is in one, otherwise from the user's selected map setting. It is then
 * looked up in a serialized map-to-sprite table.
 */
using System;
using System.Linq;
using ElteVan.Mimicry.Game.Levels;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.User.Settings;
using ElteVan.Mimicry.User.Settings.Events;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using UnityEngine;
using UnityEngine.UI;
using Subscriptions = ElteVan.Mimicry.Utility.Events.Subscriptions.Subscriptions;
using PhotonNetwork = global::Photon.Pun.PhotonNetwork;

namespace ElteVan.Mimicry.UI.Menus.Components
{
    public class MapBackgroundController : MonoBehaviour
    {
        [SerializeField]
        private MapBackgroundImage[] images;
        [SerializeField]
        private Image backgroundImage;

        private readonly Subscriptions subscriptions = new Subscriptions();

        private void OnEnable()
        {
            subscriptions.Add(EventBus.Subscribe<SelectedMapChanged>(UpdateBackgroundImage));
            UpdateBackgroundImage();
        }

        private void UpdateBackgroundImage()
        {
            // Inside a room, the room's map takes precedence over the local selection.
            var map = PhotonNetwork.InRoom
                ? PhotonNetwork.CurrentRoom.GetMap()
                : SettingsManager.Instance.SelectedMap;
            // Single throws unless exactly one entry matches, so every map that can be current
            // needs exactly one entry in images.
            var mapSprite = images
                .Single(x => x.map == map);
            this.backgroundImage.sprite = mapSprite.image;
        }

        private void OnDisable()
        {
            subscriptions.UnsubscribeAll();
        }
    }

    [Serializable]
    public class MapBackgroundImage
    {
        public SceneType map;
        public Sprite image;
    }
}
