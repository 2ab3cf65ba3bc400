/*
 * First menu shown when the scene loads; Start picks one of three paths from the Photon connection
 * state. Inside a room it reopens the room and goes to /team. When only connected it goes to
 * /character, and otherwise it runs first-launch setup of settings, services and display before
 * pushing /auth. It also listens for local-player disconnects and sends the player back to /auth
 * for most causes.
 */
using System;
using System.Linq;
using ElteVan.Mimicry.Analytics;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.UI.Events;
using ElteVan.Mimicry.UI.Input;
using ElteVan.Mimicry.UI.Menus;
using ElteVan.Mimicry.User.Integrity;
using ElteVan.Mimicry.User.Invitations;
using ElteVan.Mimicry.User.Settings;
using ElteVan.Mimicry.Utility.Events;
using UnityEngine;
using Logger = ElteVan.Mimicry.Utility.Logger;
using Object = UnityEngine.Object;

namespace ElteVan.Mimicry.UI.Routing
{
    public class Startup : BaseMenu
    {
        [SerializeField] private Loading loading;
        private static SettingsManager SettingsManager => SettingsManager.Instance;
        private static GameManager GameManager => Utility.Singleton<GameManager>.Instance;

        private void OnEnable()
        {
            subscriptions.Add(EventBus.Subscribe<LocalPlayerDisconnected>(OnPlayerDisconnected));
        }

        private async void Start()
        {
            CursorController.EnableCursor();

            // returning from a finished match while still in the room
            if (global::Photon.Pun.PhotonNetwork.InRoom)
            {
                logger.Log("Start after match finish (in room)");
                global::Photon.Pun.PhotonNetwork.CurrentRoom.IsOpen = true; // открываем комнату
                loading.Show(); // старт лоадера
                // The NoFade option rides in the arguments, and Router removes it before /team
                // receives them.
                router.Push("/team", Router.GetOptionsArguments(NavigationOptions.NoFade));
            }
            // returning after leaving a match while still connected
            else if (global::Photon.Pun.PhotonNetwork.IsConnected)
            {
                logger.Log("Start after leave match");
                router.Push("/character");
                GameManager.AdsManager.HideBanner();
            }
            // самый первый пуск
            else
            {
                logger.Log("Start normally");
                SettingsManager.Load();
                // Settings are loaded first, so the launch count and version are written over the
                // stored values rather than defaults.
                SettingsManager.LaunchCount++;
                SettingsManager.Version = Application.version;
                SidePopupQueue.Initialize();
                IntegrityChecker.Start();
                // Only the notification setup is awaited; the services below start after it
                // completes.
                await GameManager.NotificationManager.Initialize();
                AnalyticsManager.Instance.Initialize(true, true);
                GameManager.VolumeManager.Init();
                GameManager.QualityManager.Init();
                GameManager.AdsManager.Init();
                User.RuStore.RuStoreReviewManagerAsync.Init();
                // Frame rate comes from the just-loaded settings; the screen is kept awake, and
                // the stored resolution and full-screen mode are applied on desktop builds only.
                Application.targetFrameRate = SettingsManager.Fps;
                Screen.sleepTimeout = SleepTimeout.NeverSleep;
                if (Utility.Singleton<GameManager>.Instance.Platform == Utility.Platform.Standalone)
                {
                    Screen.SetResolution(SettingsManager.ScreenWidth, SettingsManager.ScreenHeight, SettingsManager.FullScreen);
                }
                router.Push("/auth", Router.GetOptionsArguments(NavigationOptions.NoFade));
            }
        }

        private void OnPlayerDisconnected(LocalPlayerDisconnected e)
        {
            // A disconnect with the DisconnectByDisconnectMessage cause is ignored; any other
            // cause clears the route stack and returns to /auth.
            if (e.reason != global::Photon.Realtime.DisconnectCause.DisconnectByDisconnectMessage)
            {
                logger.Log("Redirect after disconnect");
                // A destroyed Unity object tests false here, so the redirect is skipped once the
                // router is gone.
                if (router) // отключился когда выходил уже
                {
                    router.Clear("/auth");
                }
            }
        }
    }
}
