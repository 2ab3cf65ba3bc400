using System;
using System.Linq;
using ElteVan.Mimicry.Character.Skins;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Seasons.Rewards;
using ElteVan.Mimicry.Shop;
using ElteVan.Mimicry.UI;
using ElteVan.Mimicry.UI.Menus;
using ElteVan.Mimicry.UI.Menus.Components;
using ElteVan.Mimicry.UI.Menus.Popups;
using ElteVan.Mimicry.UI.Menus.SpecialOffers;
using ElteVan.Mimicry.UI.Menus.Team;
using ElteVan.Mimicry.User.Friends;
using ElteVan.Mimicry.User.Invitations;
using ElteVan.Mimicry.User.RemoteConfig;
using ElteVan.Mimicry.Game.Levels;
using ElteVan.Mimicry.Preloading;
using ElteVan.Mimicry.UI.Routing;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>
    /// The scenes the code loads, built from the game's real classes. Fields a scene would wire are
    /// left to the engine stand-in's placeholders; a builder sets only what a job needs beyond that.
    /// </summary>
    public static partial class Scenes
    {
        public const string First = "Bootstrap";

        /// <summary>
        /// The shop's data, made once with the first scene's wardrobe.
        /// </summary>
        private static Data.ShopData shop;

        public static void Register()
        {
            SceneManager.RegisterBuilder(First, _ => BuildFirst());
            SceneManager.RegisterBuilder("PreloadingUI", _ => BuildPreloadingUI());
            SceneManager.RegisterBuilder(SceneType.Menu.GetPrimarySceneName(), _ => BuildMenu());
            RegisterMatch();
        }

        /// <summary>
        /// Creates an inactive object with the component, lets the caller set it up, then activates
        /// it, as a scene's objects wake with their data in place.
        /// </summary>
        public static T Create<T>(string name, Transform parent = null, Action<T> setup = null) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            go.transform.SetParent(parent, false);
            var component = go.AddComponent<T>();
            setup?.Invoke(component);
            go.SetActive(true);
            return component;
        }

        public static void Set(object target, string field, object value) => Replace(target, Field(target, field), value);

        /// <summary>
        /// Sets the field; the blank placeholder it held (a child named after the field) goes, so it wakes
        /// as nothing of its own.
        /// </summary>
        private static void Replace(object target, System.Reflection.FieldInfo field, object value)
        {
            if (field.GetValue(target) is Component old && target is Component owner && old.name == field.Name && old.transform.parent == owner.transform
                && value is Component fresh && !fresh.transform.IsChildOf(old.transform))
            {
                UnityEngine.Object.DestroyImmediate(old.gameObject);
            }
            field.SetValue(target, value);
        }

        public static T Get<T>(object target, string field) => (T)Field(target, field).GetValue(target);

        /// <summary>
        /// An instance field of the target's type or its bases, private ones too.
        /// </summary>
        private static System.Reflection.FieldInfo Field(object target, string field)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                if (info != null)
                {
                    return info;
                }
            }
            throw new ArgumentException($"{target.GetType().Name} has no field {field}");
        }

        private static void BuildFirst()
        {
            var loader = new GameObject("GameManagerLoader");
            loader.SetActive(false);
            var gameManager = new GameObject("GameManager");
            gameManager.SetActive(false);
            gameManager.AddComponent<Photon.Pun.PhotonView>();
            var manager = gameManager.AddComponent<GameManager>();
            // ReportManager sends RPCs to its own methods, so it stands on a view of its own.
            manager.ReportManager.gameObject.AddComponent<Photon.Pun.PhotonView>();
            Set(manager.LevelManager, "maps", Data.Maps());
            Set(manager.LoadingHintManager, "hints", Data.Texts("hint"));
            Set(manager.LoadingHintManager, "hintsDeathmatch", Data.Texts("hintDeathmatch"));
            Set(manager.LoadingHintManager, "hintsMobile", Data.Texts("hintMobile"));
            AddServices(manager);
            // The managers that the sign-in initializes stand on the kept GameManager, with their data, for every later scene.
            Child(gameManager, nameof(RemoteConfigManager)).AddComponent<RemoteConfigManager>();
            var skins = Child(gameManager, nameof(SkinManager)).AddComponent<SkinManager>();
            Data.Skins(skins);
            shop = Data.Shop(skins);
            Data.Wardrobe(skins, shop);
            Data.BotSkins(skins);
            var holder = loader.AddComponent<GameManagerLoader>();
            Set(holder, "gameManager", manager);

            Create<SceneManagerAsync>("SceneManagerAsync");
            Create<DefaultNamespace.TargetFPS>("TargetFPS");
            loader.SetActive(true);
            Create<Preloading>("Preloading", null, preloading =>
            {
                preloading.GetComponentInChildren<NoInternetAlert>(true).gameObject.SetActive(false);
                AuthBackground(preloading.gameObject, false);
                Set(preloading, "downloadMessages", new[] { new I2.Loc.LocalizedString { mTerm = "Loading" } });
                Set(preloading, "changeMessagePeriod", 3f);
                Set(preloading, "errorMessage", new I2.Loc.LocalizedString { mTerm = "noInternetConnection" });
            });
        }

        private static void BuildPreloadingUI()
        {
            Create<EscHandler>("EscHandler");
            var canvas = Root("Canvas");
            Popups(canvas);
            Create<Router>("Router", canvas.transform, r =>
            {
                r.config = r.gameObject.AddComponent<PreloadingMenuConfig>();
                Rows(r.gameObject);
                RouterMenus(r.transform);
                RateUs(Get<Alert>(r.GetComponentInChildren<PreloadingMenu>(true), "rateUsAlert"));
            });
            Create<PreloadingStartup>("PreloadingStartup", canvas.transform);
            Tabs(canvas);
            canvas.SetActive(true);
        }

        /// <summary>
        /// Scene "UI": the main menu with its router, the screens' scene singletons and Startup.
        /// </summary>
        private static void BuildMenu()
        {
            var managers = Root("Managers");
            foreach (var type in new[]
            {
                typeof(ShopManager), typeof(OfferManager),
                typeof(SpecialOfferManager), typeof(RewardsManager), typeof(ExpandedRewardHandler), typeof(FriendsManager),
                typeof(InvitationManager), typeof(MatchmakingController), typeof(RegionController), typeof(EscHandler)
            })
            {
                Child(managers, type.Name).AddComponent(type);
            }
            Set(managers.GetComponentInChildren<ShopManager>(true), "currencies", Data.Currencies());
            var canvas = Root("Canvas");
            Popups(canvas);
            foreach (var type in new[] { typeof(Loading), typeof(LoadingIndicator), typeof(InsufficientFundsConfirmation), typeof(SidePopupPanel) })
            {
                Child(canvas, type.Name).AddComponent(type);
            }
            var router = Child(canvas, "Router").AddComponent<Router>();
            router.config = router.gameObject.AddComponent<MainMenuConfig>();
            router.fadeDuration = 0.3f;
            // One of each screen, the router and the loading view, which the other screens' fields point at.
            var shared = router.config.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Select(field => field.GetValue(router.config)).OfType<Component>().Append(router).Append(canvas.GetComponentInChildren<Loading>(true)).ToList();
            Share(canvas, shared.ToArray());
            Rows(canvas);
            BuildSignIn(canvas);
            BuildMenus(managers, canvas);
            BuildEditor(canvas);
            Child(canvas, "Startup").AddComponent<Startup>();
            BuildLobby(canvas);
            AddMenuServices(managers, canvas);
            shared.Add(canvas.GetComponentInChildren<TeamChat>(true));
            shared.Add(canvas.GetComponentInChildren<ReferrerAlert>(true));
            Share(canvas, shared.ToArray());
            Share(managers, managers.GetComponentInChildren<ElteVan.Mimicry.Character.Camera.CharacterCamera>(true));
            Tabs(canvas);
            canvas.transform.Find("Loading").gameObject.SetActive(false);
            managers.SetActive(true);
            canvas.SetActive(true);
        }

        /// <summary>
        /// Puts the widgets that the code shows and hides by their parent row into a row of their
        /// own, as the scenes lay them out (SettingsMenu's microphone sensitivity).
        /// </summary>
        public static void Rows(GameObject root)
        {
            foreach (var settings in root.GetComponentsInChildren<SettingsMenu>(true))
            {
                var slider = Get<Component>(settings, "microphoneSensitivity");
                var row = new GameObject(slider.name + "Row");
                row.transform.SetParent(slider.transform.parent, false);
                slider.transform.SetParent(row.transform, false);
            }
        }

        /// <summary>
        /// Each tab's button is the tab's own, as the tab's edit-mode Awake has set it in the scene.
        /// </summary>
        private static void Tabs(GameObject root)
        {
            foreach (var tab in root.GetComponentsInChildren<Tab>(true))
            {
                Set(tab, "button", tab.GetComponent<UnityEngine.UI.Button>());
            }
        }

        /// <summary>
        /// Points every field under the root that holds a blank placeholder of a shared object's type at
        /// that object, as a scene wires its one router, screen or manager; the placeholders go.
        /// </summary>
        private static void Share(GameObject root, params Component[] shared)
        {
            foreach (var component in root.GetComponentsInChildren<MonoBehaviour>(true))
            {
                for (var type = component.GetType(); type != typeof(MonoBehaviour) && type != null; type = type.BaseType)
                {
                    foreach (var field in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                    {
                        var one = System.Array.Find(shared, s => s.GetType() == field.FieldType);
                        if (one != null && field.GetValue(component) is Component old && old != one && old.name == field.Name && old.transform.parent == component.transform)
                        {
                            Replace(component, field, one);
                        }
                    }
                }
            }
        }

        private static GameObject Root(string name)
        {
            var root = new GameObject(name);
            root.SetActive(false);
            return root;
        }

        private static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }
    }
}
