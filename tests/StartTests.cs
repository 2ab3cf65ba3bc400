/*
 * Startup and navigation scenarios: the first scene loading the UI scene, the no-internet and
 * asset-pack failure paths while loading, the offline preloading menu and its alerts and routes,
 * first-launch bookkeeping, and the Router's push, back, replace and clear rules. Some script a
 * HostProcess and split its output; others reset the shared in-process Host and control scene
 * builders, network reachability and pack events directly, polling with Until or UntilShown.
 */
using System.Linq;
using AddressablesPlayAssetDelivery;
using ElteVan.Mimicry.UI.Menus;
using ElteVan.Mimicry.UI.Menus.Popups;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.User.Settings;
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.SceneManagement;
using Host;
using Xunit;

namespace Tests
{
    public class StartTests : EngineTest
    {
        [Fact]
        public void S1_FirstSceneLoadsTheMenuScene()
        {
            using var host = new HostProcess();

            var output = host.Play("until authMenu/guestButton [button]", "screen");

            Assert.Contains("SceneManagerAsync: OnSceneLoaded UI Single", output);
            Assert.Contains("Canvas/Router/authMenu/mimicryButton [button]", output);
        }

        [Fact]
        public void S1_FailedLoadShowsTheNoInternetAlertAndItsRetryLoadsAgain()
        {
            ResetScenes();
            // Without the UI builder the UI scene cannot load, and with the network marked
            // unreachable startup shows the no-internet alert.
            SceneManager.RemoveBuilder("UI");
            Application.internetReachability = NetworkReachability.NotReachable;
            try
            {
                Host.Start();
                UntilShown("noInternetAlert/retryButton [button]");
                Assert.Contains("noInternetAlert/errorText \"noInternetConnection\"", Host.Screen());

                Host.Execute("click noInternetAlert/retryButton");
                // Retry hides the alert at once; restoring reachability and registering the scenes
                // again lets the retried load reach the auth menu.
                Assert.DoesNotContain("noInternetAlert", Host.Screen());
                Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
                Scenes.Register();
                UntilShown("authMenu/guestButton [button]");
            }
            finally
            {
                // Reachability is shared engine state, so it is restored even when an assertion
                // fails, keeping later tests online.
                Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            }
        }

        [Fact]
        public void S1_PackProgressThenFailureShowsErrorAndRepeat()
        {
            ResetScenes();
            // An empty UI builder leaves the preloading screen up, so the pack events invoked
            // below decide what it shows.
            SceneManager.RegisterBuilder("UI", _ => { });
            Host.Start();
            Host.Frame();

            // 10 << 20 is 10,485,760 bytes and 5 << 20 is 5,242,880, which the screen shows as "5
            // MB / 10 MB".
            PlayAssetDeliveryAssetBundleProvider.ProgressChanged.Invoke(new AndroidAssetPackInfo("maps", AndroidAssetPackStatus.Downloading, 10 << 20, 5 << 20, 0.5f, AndroidAssetPackError.NoError));
            Assert.Contains("\"5 MB / 10 MB\"", Host.Screen());

            // A Failed status with NetworkError shows the error name in brackets and offers a
            // repeat button.
            PlayAssetDeliveryAssetBundleProvider.ProgressChanged.Invoke(new AndroidAssetPackInfo("maps", AndroidAssetPackStatus.Failed, 10 << 20, 5 << 20, 0.5f, AndroidAssetPackError.NetworkError));
            var screen = Host.Screen();
            Assert.Contains("[NetworkError]", screen);
            Assert.Contains("Preloading/repeatButton [button]", screen);
        }

        [Fact]
        public void S2_OfflineMenuOpensItsAlertsAndRoutes()
        {
            using var host = new HostProcess();

            var output = host.Play(
                "until authMenu/guestButton",
                "load PreloadingUI",
                "until preloadingMenu/playButton [button]",
                "screen",
                "click preloadingMenu/playButton",
                "click preloadingMenu/rateUsButton",
                "screen",
                "click preloadingMenu/rulesButton",
                "until contentPanel/contentText \"Rules/Tasks\"",
                "click rulesMenu/backButton",
                "click preloadingMenu/settingsButton",
                "until settingsMenu/general/soundsSlider [slider 6400]",
                "select settingsMenu/general/qualityDropdown 2",
                "screen",
                "click settingsMenu/general/mapperButton",
                "click mapperHandler/save",
                "until Notification/messageText \"savesChanged\"");

            // Splitting on "> screen" puts earlier output in screens[0], so screens[1] to
            // screens[3] are the three dumps in script order.
            var screens = output.Split("> screen");
            Assert.DoesNotContain("Alert/", screens[1]);
            Assert.Contains("preloadingMenu/playAlert/closeButton [button]", screens[2]);
            Assert.Contains("preloadingMenu/rateUsAlert/closeButton [button]", screens[2]);
            Assert.Contains("Router: /preloading/settings", output);
            // Changing quality asks for no confirmation, index 2 is labelled High, and settings
            // opened from preloading have no account tab.
            Assert.DoesNotContain("Confirmation/", screens[3]);
            Assert.Contains("settingsMenu/general/qualityDropdown [dropdown 2 \"High\"]", screens[3]);
            Assert.DoesNotContain("accountTab", screens[3]);
        }

        [Fact]
        public void S3_FirstLaunchCountsTheLaunchOpensAuthAndItsRoutes()
        {
            using var host = new HostProcess();

            var output = host.Play(
                "until authMenu/guestButton [button]",
                "click authMenu/mimicryButton",
                "until authMimicryMenu/loginButton [button]",
                "press Pause",
                "wait 1",
                "screen");

            // A first launch starts normally and saves a launch count of 1.
            Assert.Contains("Startup: Start normally", output);
            Assert.Contains("\"launchCount\": 1", host.ReadData("settings.json"));
            Assert.Contains("Router: /auth/mimicry", output);
            // Only the last dump counts: after Pause and a one-second wait the mimicry login menu
            // is no longer on screen.
            Assert.DoesNotContain("authMimicryMenu/loginButton", output.Substring(output.LastIndexOf("> screen")));
        }

        [Fact]
        public void RouterPushesReplacesGoesBackClearsAndPassesTabs()
        {
            ResetScenes();
            Host.Start();
            UntilShown("authMenu/guestButton [button]");
            var router = Object.FindObjectOfType<Router>();

            Host.Run(() => router.Push("/mimicry"));
            Until(() => Shown<AuthMimicryMenu>());
            Assert.True(Shown<AuthMenu>(), "push keeps the parent active");

            Host.Run(() => router.Push("/recover"));
            Until(() => Shown<RecoverMimicryMenu>());
            Host.Run(() => router.Back());
            Until(() => !Shown<RecoverMimicryMenu>() && Shown<AuthMimicryMenu>());

            // An unknown route is ignored; waiting half a second gives any change time to happen
            // before the check.
            Host.Run(() => router.Push("/nowhere"));
            Host.Wait(0.5f);
            Assert.True(Shown<AuthMimicryMenu>(), "an unknown route changes nothing");

            // The fragment after # reaches the menu as its tab argument under TabMenu.TabKey.
            Host.Run(() => router.Clear("/rules#deathmatch"));
            Until(() => Shown<RulesMenu>());
            Assert.False(Shown<AuthMenu>() || Shown<AuthMimicryMenu>(), "clear hides the route and its ancestors");
            Assert.Equal("deathmatch", Object.FindObjectOfType<RulesMenu>().Arguments[TabMenu.TabKey]);

            Host.Run(() => router.Replace("/auth"));
            Until(() => Shown<AuthMenu>() && !Shown<RulesMenu>());
        }

        /// <summary>
        /// A menu counts as shown while an active instance exists, since FindObjectOfType skips
        /// inactive objects.
        /// </summary>
        private static bool Shown<T>() where T : Component => Object.FindObjectOfType<T>() != null;
    }
}
