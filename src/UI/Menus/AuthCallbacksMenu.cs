/*
 * Completes the sign-in flow for menus that derive from this class. Login runs a caller-supplied
 * sign-in delegate behind the loading indicator, then OnLoginSucceed initialises the user,
 * purchasing, ads, remote config, voice and skin services in a fixed order and routes to the
 * character, referral or creation screen. Failures are sorted by exception type into version, ban,
 * refusal or generic handlers, and each handler logs the error and shows an alert. Subclasses can
 * override OnLoginRefused and OnLoginEnded.
 */
using System;
using System.Threading.Tasks;
using ElteVan.Mimicry.Character.Skins;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.UI.Menus.Popups;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.User.Integrity;
using ElteVan.Mimicry.User.PlayFab;
using ElteVan.Mimicry.User.RemoteConfig;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Localization;

namespace ElteVan.Mimicry.UI.Menus
{
    public class AuthCallbacksMenu : BaseMenu
    {
        private static SkinManager SkinManager => SceneSingleton<SkinManager>.Instance;
        
        /// <summary>
        /// Every awaited step here runs inside Login's try block, so an exception from any of them,
        /// such as a failed version check, reaches Login's catch handlers and skips the routing
        /// below.
        /// </summary>
        protected async Task OnLoginSucceed()
        {
            logger.Trace("OnLoginSucceed");
            await UserService.AssertGlobalEnabled();
            await UserService.AssertVersion();
            await UserService.TryPreloadCacheData();
            await PlayFabGameEventHandler.Init();
            await UserService.InitPurchasing();
            await Singleton<GameManager>.Instance.AdsManager.OnPlayerLoggedIn();
            SceneSingleton<RemoteConfigManager>.Instance.Init();
            Singleton<GameManager>.Instance.VoiceManager.Init();
            await PlayFabClientAPIAsync.ReportDeviceInfo(await IntegrityChecker.Result);
            // isCreated stays true only when the display name is non-empty and a human skin
            // exists; for example, an account with a skin but an empty name still routes away from
            // /character.
            var isCreated = true;
            var displayName = await UserService.ColoredDisplayName.GetValue();
            global::Photon.Pun.PhotonNetwork.LocalPlayer.NickName = displayName; // set before room connection for other players
            isCreated &= !string.IsNullOrEmpty(displayName);
            var humanSkin = await UserService.GetCurrentSkin();
            var monsterSkin = await UserService.CurrentMonsterSkin.GetValue();
            // SkinManager.Init receives the skins before the null check, so it also runs for an
            // account without a human skin.
            SkinManager.Init(humanSkin, monsterSkin);
            isCreated &= humanSkin != null;
            if (isCreated)
            {
                // Clear unwinds every active route before showing the target, so the auth screens
                // are not left active underneath.
                router.Clear("/character");
            }
            else if (await UserService.HasReferrer())
            {
                router.Clear("/referral");
            }
            else
            {
                router.Clear("/create");
            }
        }

        /// <summary>
        /// Runs a sign-in call behind the loading indicator and routes its outcome to the callbacks.
        /// </summary>
        protected async Task Login(Func<Task> login)
        {
            LoadingIndicator.Show();
            try
            {
                await login();
                await OnLoginSucceed();
            }
            catch (VersionOutdatedException e)
            {
                OnVersionOutdated(e);
            }
            catch (AccountBannedException e)
            {
                OnLoginBanned(e);
            }
            catch (LocalizedException e)
            {
                OnLoginRefused(e);
            }
            catch (Exception e)
            {
                OnUnknownError(e);
            }
            finally
            {
                // Runs after success and failure alike; the error handlers are async void and
                // return at their first await, so the indicator hides and OnLoginEnded fires while
                // their alert may still be on screen.
                LoadingIndicator.Hide();
                OnLoginEnded();
            }
        }

        /// <summary>
        /// By default a refusal just shows the localized message; a subclass can override this to
        /// handle refusals differently from other failures.
        /// </summary>
        protected virtual void OnLoginRefused(LocalizedException e) => OnLoginFailed(e);

        protected virtual void OnLoginEnded()
        {
        }

        protected async void OnVersionOutdated(VersionOutdatedException e)
        {
            logger.Error(e);
            // Mobile players are sent to the store page after the alert, and desktop builds quit;
            // any other platform value throws.
            switch (Singleton<GameManager>.Instance.Platform)
            {
                case Platform.Android:
                case Platform.IOS:
                    await Alert.Show(e.LocalizedMessage);
                    OpenGamePage("mimicry");
                    break;
                case Platform.Standalone:
                    await Alert.Show(e.LocalizedMessage);
                    UnityEngine.Application.Quit();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        protected async void OnLoginBanned(AccountBannedException e)
        {
            logger.Error(e);
            await SceneSingleton<BanAlert>.Instance.Show(e);
        }
        
        protected async void OnLoginFailed(LocalizedException e)
        {
            logger.Error(e);
            await Alert.Show(e.LocalizedMessage);
        }

        protected async void OnUnknownError(Exception e)
        {
            logger.Error(e);
            await Alert.Show(Strings.unknownError);
        }
    }
}
