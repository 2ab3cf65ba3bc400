/*
 * Shows the current Photon room's map and game mode names and, on click, opens an alert with the
 * map description. On enable it reads map and mode from the room. It resolves their localization
 * terms through the level manager and the scene's game mode manager, caches the map info for the
 * click handler and subscribes the button. The subscription is dropped on disable.
 */
using System.Linq;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Game.Levels;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.UI.Menus.Popups;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Subscriptions = ElteVan.Mimicry.Utility.Events.Subscriptions.Subscriptions;
using PhotonNetwork = global::Photon.Pun.PhotonNetwork;

namespace ElteVan.Mimicry.UI.Menus.Components
{
    public class MapInfoButton : MonoBehaviour
    {
        [SerializeField]
        private Localize mapNameText;
        [SerializeField]
        private Button button;
        [SerializeField]
        private Alert mapInfoAlert;
        [SerializeField]
        private Localize modeNameText;

        private readonly Subscriptions subscriptions = new Subscriptions();
        private MapInfo mapInfo;

        private static LevelManager LevelManager =>
            Singleton<GameManager>.Instance.LevelManager;

        private static GameModeManager GameModeManager =>
            SceneSingleton<GameModeManager>.Instance;

        private void OnEnable()
        {
            // Precondition: the client is in a Photon room when this is enabled, because
            // CurrentRoom is read without a check.
            var map = PhotonNetwork.CurrentRoom.GetMap();
            mapInfo = LevelManager.GetMapInfo(map);
            mapNameText.Term = mapInfo.title.mTerm;

            var mode = PhotonNetwork.CurrentRoom.GetMode();
            // First throws if no game mode info lists the room's mode.
            var gameModeInfo = GameModeManager.Infos
                .First(info => info.mode == mode);
            modeNameText.Term = gameModeInfo.title.mTerm;

            subscriptions.Add(button.onClick.Subscribe(OnClicked));
        }

        private async void OnClicked()
        {
            // Uses the mapInfo cached at enable time, so the description is that of the room's map
            // when the component was last enabled.
            await mapInfoAlert.Show(mapInfo.description);
        }

        private void OnDisable()
        {
            subscriptions.UnsubscribeAll();
        }
    }
}
