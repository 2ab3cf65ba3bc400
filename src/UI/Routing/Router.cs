/*
 * Drives menu navigation over a flat list of routes whose paths form a slash-separated hierarchy,
 * such as /character/shop under /character. Push appends a segment to the current path, Replace
 * swaps its last segment, and Clear treats the segment as a full path after unwinding the stack.
 * All three feed Navigate, which splits off a #tab suffix, looks up the route and switches it in,
 * normally inside a fade. Back moves to the parent path, and the argument-less Clear methods
 * deactivate every route up the chain and raise onCleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.UI.FadeScreen;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Async;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;
using UnityEngine.Events;
using Logger = ElteVan.Mimicry.Utility.Logger;

namespace ElteVan.Mimicry.UI.Routing
{
    public class Router : MonoBehaviour
    {
        public RouterConfig config;

        public float fadeDuration;
        
        private const string OptionsKey = "options";
        private static readonly Logger Logger = Logger.Create<Router>(LogLevel.Trace);

        private FadeManager FadeManager => Singleton<GameManager>.Instance.FadeManager;

        /// <summary>
        /// The deepest active route and the only navigation state; its ancestors may still be
        /// active, since Push never deactivates the previous route.
        /// </summary>
        private Route currentRoute;
        /// <summary>
        /// Set in OnDestroy so RunWithFade can skip the work when the router is gone by the time a
        /// fade-in finishes.
        /// </summary>
        private bool isDestroyed;

        public void Awake()
        {
            // currentRoute is still null at this point, so this deactivates every configured route
            // until navigation activates one.
            foreach (var route in config.Routes)
            {
                route.SetActive(Equals(route, currentRoute)).DontWait();
            }
        }

        #region Navigation/Replacement pipeline
        
        public void Push(string segment) => Push(segment, new Dictionary<string, object>());

        public void Push(string segment, Dictionary<string, object> arguments)
        {
            if (currentRoute != null)
            {
                // The segment is appended to the current path, so Push("/team") from /character
                // targets /character/team.
                var url = currentRoute.path + segment;
                Navigate(url, arguments, NavigationMode.Push);
            }
            else
            {
                Navigate(segment, arguments, NavigationMode.Push);
            }
        }

        public void Replace(string segment) => Replace(segment, new Dictionary<string, object>());
        
        public void Replace(string segment, Dictionary<string, object> arguments)
        {
            if (currentRoute != null)
            {
                // Keeps the parent and swaps the last segment: from /character/shop,
                // Replace("/skins") targets /character/skins.
                var parentUrl = GetParentUrl(currentRoute.path);
                var url = parentUrl + segment;
                Navigate(url, arguments, NavigationMode.Replace);
            }
            else
            {
                Navigate(segment, arguments, NavigationMode.Replace);
            }
        }

        public void Clear(string segment) => Clear(segment, new Dictionary<string, object>());

        public void Clear(string segment, Dictionary<string, object> arguments)
        {
            // Unlike Push and Replace, the segment is used as a full path whatever the current
            // route is.
            Navigate(segment, arguments, NavigationMode.Clear);
        }

        public void Navigate(string url, NavigationMode mode) => Navigate(url, new Dictionary<string, object>(), mode);

        public async void Navigate(string url, Dictionary<string, object> arguments, NavigationMode mode)
        {
            // trying to find tab
            var urlSegments = url.Split('#');
            // Text before the first '#' is the route path and the text after it, if non-empty, a
            // tab name: "/shop#skins" looks up /shop and stores "skins" under TabMenu.TabKey,
            // which TabMenu reads when enabled. The caller's dictionary is changed in place.
            var matteredUrl = urlSegments[0];
            var tabName = urlSegments.Length > 1 ? urlSegments[1] : null;
            if (!string.IsNullOrEmpty(tabName))
            {
                arguments[TabMenu.TabKey] = tabName;
            }
            
            NavigationOptions options;
            // Options travel inside the arguments dictionary under OptionsKey, in the form built
            // by GetOptionsArguments.
            arguments.TryCastValue(OptionsKey, out options);

            if (TryFindRoute(matteredUrl, out var route))
            {
                Logger.Log(url);

                if (options.HasFlag(NavigationOptions.NoFade))
                {
                    // On this path the options entry is removed before the arguments reach the
                    // route.
                    arguments.Remove(OptionsKey);
                    await Navigate(route, arguments, mode);                        
                }
                else
                {
                    await RunWithFade(() => Navigate(route, arguments, mode));
                }
            }
            else
            {
                // An unknown path only logs a warning and leaves the current route as it was.
                Logger.Warn("Route for", url, "was not found");
            }
        }

        private async Task Navigate(Route route, Dictionary<string, object> arguments, NavigationMode mode)
        {
            // Push leaves the previous route active beneath the new one, Replace deactivates only
            // the current route, and Clear walks up through parent paths, deactivating each route,
            // until no parent route is found.
            switch (mode)
            {
                case NavigationMode.Push:
                    break;
                case NavigationMode.Replace:
                    if (currentRoute != null) await currentRoute.SetActive(false);
                    break;
                case NavigationMode.Clear:
                    while (currentRoute != null)
                    {
                        await currentRoute.SetActive(false);
                        var url = GetParentUrl(currentRoute.path);
                        TryFindRoute(url, out currentRoute);
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(mode), mode, null);
            }

            // Arguments are set before SetActive(true), so they are in place by the time the route
            // is activated.
            currentRoute = route;
            currentRoute.SetArguments(arguments);
            await currentRoute.SetActive(true);
        }
        #endregion
        
        #region Backing 
        public bool IsEmpty => currentRoute == null;

        /// <summary>
        /// True when the path has a '/' after its first character, e.g. /character/shop but not
        /// /character; a null route compares as false.
        /// </summary>
        public bool CanBack => currentRoute?.path.LastIndexOf('/') > 0;

        public async void Back()
        {
            if (currentRoute != null)
            {
                var parentUrl = GetParentUrl(currentRoute.path);
                if (TryFindRoute(parentUrl, out var parentRoute))
                {
                    Logger.Log(parentUrl);
                    await RunWithFade(async () =>
                    {
                        // Only the current route is deactivated, and no new arguments are passed
                        // to the parent.
                        await currentRoute.SetActive(false);
                        currentRoute = parentRoute;
                        await currentRoute.SetActive(true);
                    });
                }
                else
                {
                    // With no parent route found, falls back to clearing everything, which also
                    // raises onCleared.
                    Clear();
                }
            }
        }

        public async void BackNoFade()
        {
            if (currentRoute != null)
            {
                var parentUrl = GetParentUrl(currentRoute.path);
                if (TryFindRoute(parentUrl, out var parentRoute))
                {
                    Logger.Log(parentUrl);
                    await currentRoute.SetActive(false);
                    currentRoute = parentRoute;
                    await currentRoute.SetActive(true);
                }
                else
                {
                    ClearNoFade();
                }
            }
        }

        /// <summary>
        /// Raised after a full clear, once no route remains active.
        /// </summary>
        public readonly UnityEvent onCleared = new UnityEvent();

        public async void Clear()
        {
            Logger.Log("Clear");
            await RunWithFade(async () =>
            {
                while (currentRoute != null)
                {
                    await currentRoute.SetActive(false);
                    var url = GetParentUrl(currentRoute.path);
                    TryFindRoute(url, out currentRoute);
                }
                onCleared.Invoke();
            });
        }

        public async void ClearNoFade()
        {
            Logger.Log("ClearNoFade");
            while (currentRoute != null)
            {
                await currentRoute.SetActive(false);
                var url = GetParentUrl(currentRoute.path);
                TryFindRoute(url, out currentRoute);
            }
            onCleared.Invoke();
        }

        #endregion
        
        /// <summary>
        /// Splits fadeDuration evenly, e.g. 0.6 gives a 0.3 fade-in and a 0.3 fade-out; the
        /// fade-out sits in finally so the screen is uncovered even when func throws. A zero or
        /// negative duration runs func with no fade.
        /// </summary>
        private async Task RunWithFade(Func<Task> func)
        {
            if (fadeDuration > 0)
            {
                try
                {
                    await FadeManager.FadeIn(fadeDuration / 2);
                    // The router may be destroyed while the fade-in runs, and then the work is
                    // skipped.
                    if (!isDestroyed) await func();
                }
                finally
                {
                    await FadeManager.FadeOut(fadeDuration / 2);
                }
            }
            else
            {
                await func();
            }
        }
        
        private bool TryFindRoute(string url, out Route result)
        {
            // Paths must match exactly; the first matching route wins, and the result is null when
            // none matches.
            result = config.Routes.FirstOrDefault(route => route.path == url);
            return result != null;
        }

        private string GetParentUrl(string url)
        {
            // Drops the last segment, so /character/shop gives /character; a path without '/' is
            // returned unchanged and counts as its own parent.
            var i = url.LastIndexOf('/');
            return i > -1 ? url.Substring(0, i) : url;
        }

        public static Dictionary<string, object> GetOptionsArguments(NavigationOptions options)
        {
            return new Dictionary<string, object>() { { OptionsKey, options } };
        }

        private void OnDestroy()
        {
            isDestroyed = true;
        }
    }
}
