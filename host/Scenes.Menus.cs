/*
 * Builds the menu scene's objects in code and wires their serialized fields. BuildMenus fills the
 * shop managers with data from shop and Data, then creates the popups, chest, leaderboard,
 * upgrade, monster, battle pass, offer, flag, hub, region and language objects on the canvas, and
 * finally the shop and coins shop tabs. The helpers build sub-trees and return components that the
 * caller hands to fields: RouterMenus, ShopTab, OfferCell, SeasonRow and ItemRow. Prefab keeps
 * template objects under a single inactive "Prefabs" holder on the canvas. Widgets are created and
 * reparented before their panels or popups are deactivated. SliderButtons is hooked to sceneLoaded
 * so it runs once the scene exists.
 */
using System.Linq;
using ElteVan.Mimicry.Character;
using ElteVan.Mimicry.Character.Monsters;
using ElteVan.Mimicry.Character.Skins;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.UI.Menus.Popups;
using ElteVan.Mimicry.UI.Menus.Seasons;
using ElteVan.Mimicry.UI.Menus.Seasons.Chests.MainMenu;
using ElteVan.Mimicry.UI.Menus.Seasons.Rewards;
using ElteVan.Mimicry.UI.Menus.Seasons.Tasks;
using ElteVan.Mimicry.UI.Menus.Seasons.Chests.ChestInfo;
using ElteVan.Mimicry.UI.Menus.Seasons.Chests.OpenedMenu;
using ElteVan.Mimicry.Seasons.Rewards;
using ElteVan.Mimicry.Shop;
using ElteVan.Mimicry.UI.Menus;
using ElteVan.Mimicry.UI.Menus.Components;
using ElteVan.Mimicry.UI.Menus.Monster;
using ElteVan.Mimicry.UI.Menus.SpecialOffers;
using ElteVan.Mimicry.UI.Menus.Upgrade;
using ElteVan.Mimicry.UI.Routing;
using UnityEngine;
using UnityEngine.UI;
using SpecialOfferCell = ElteVan.Mimicry.UI.Menus.SpecialOffers.SpecialOfferCell;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// The main menus' part of the menu scene: the shop's data in the managers, the shop's and
        /// the coins shop's tabs with their category grids.
        /// </summary>
        private static void BuildMenus(GameObject managers, GameObject canvas)
        {
            // The skin manager's list decides which shop items stay out of the shop manager's
            // infos.
            var skins = SkinManager.Instance;
            var shopManager = managers.GetComponentInChildren<ShopManager>(true);
            // Several category names can map to the same category object, so Distinct keeps each
            // category once.
            Set(shopManager, "categories", shop.Categories.Values.Distinct().ToArray());
            // An item that is one of the skins is left out, so infos holds only the non-skin
            // items.
            Set(shopManager, "infos", shop.Items.Where(item => !skins.Skins.Contains(item)).ToList());
            Set(managers.GetComponentInChildren<SpecialOfferManager>(true), "configs", Data.Offers(shop));
            Set(managers.GetComponentInChildren<OfferManager>(true), "goldOffers", Data.GoldOffers(shop));

            // Each popup gets a canvas child named after its type, so ChestInfoNotification and
            // AdRewardsAlert can later be found by GetComponentInChildren.
            foreach (var type in new[]
            {
                typeof(AdRewardsAlert), typeof(SpecialOfferConfirmation), typeof(ChestInfoNotification), typeof(UpgradeConfirmation),
                typeof(UpgradeNotification), typeof(RewardNotification),
                typeof(MonsterCouponConfirmation), typeof(InviteConfirmation), typeof(InviteNotification), typeof(KickNotification), typeof(GiftNotification)
            })
            {
                var popup = Child(canvas, type.Name);
                // For each [RequireComponent] on the popup type, the type in the attribute's first
                // constructor argument is added before the popup's own component. Only that first
                // argument is read.
                foreach (var required in type.GetCustomAttributesData().Where(a => a.AttributeType == typeof(RequireComponent)))
                {
                    popup.AddComponent((System.Type)required.ConstructorArguments[0].Value);
                }
                popup.AddComponent(type);
                // Popups start inactive. GetComponentInChildren(true) below still finds them.
                popup.SetActive(false);
            }
            var chestOpened = Child(canvas, "ChestOpenedMenu").AddComponent<ChestOpenedMenu>();
            var rootPanel = Get<GameObject>(chestOpened, "rootPanel");
            // The views and the next button are moved under rootPanel before it is hidden, so
            // hiding the panel hides them too.
            Under(rootPanel, chestOpened, "chestView", "itemView", "finalView", "nextButton");
            rootPanel.SetActive(false);
            // The final cell lives under the inactive Prefabs holder. The final view gets it as
            // cellPrefab to clone from.
            var finalCell = Prefab(canvas, "chestFinalCell").AddComponent<ChestFinalCell>();
            Set(Get<ChestFinalView>(chestOpened, "finalView"), "cellPrefab", finalCell);
            // Both the final cell and the item view get a TextMeshProUGUI on the object of their
            // nameText, next to its Localize.
            foreach (var named in new Component[] { finalCell, Get<ChestItemView>(chestOpened, "itemView") })
            {
                Get<I2.Loc.Localize>(named, "nameText").gameObject.AddComponent<TMPro.TextMeshProUGUI>();
            }
            var leaderboard = canvas.GetComponentInChildren<LeaderboardMenu>(true);
            // Ten cells, cell1 to cell10 under cellsContainer, in place order, so index 0 is place
            // 1.
            Set(leaderboard, "cells", Enumerable.Range(1, 10).Select(place =>
                Child(Get<GameObject>(leaderboard, "cellsContainer"), "cell" + place).AddComponent<LeaderboardCell>()).ToArray());
            var tabPrefab = Get<LeaderboardTab>(leaderboard, "tabPrefab");
            // Reparenting the tab template under the final cell's parent, the inactive Prefabs
            // holder, keeps it hidden.
            tabPrefab.transform.SetParent(finalCell.transform.parent, false);
            Set(tabPrefab, "toggle", tabPrefab.GetComponent<Toggle>());
            var chestInfo = canvas.GetComponentInChildren<ChestInfoNotification>(true);
            // Every item of the "TabChest" category becomes a ChestShopInfo. The item's name is
            // parsed as a ChestType, and Enum.Parse throws if the name is not one of its members.
            Set(chestInfo, "chestShopInfos", shop.Items.Where(item => item.category == shop.Categories["TabChest"])
                .Select(item => new ChestShopInfo { type = System.Enum.Parse<ElteVan.Mimicry.Seasons.Chests.ChestType>(item.name), info = item }).ToArray());
            // Three reward cells, reward1 to reward3, on the chest info popup.
            Set(chestInfo, "cells", Enumerable.Range(1, 3).Select(index => Child(chestInfo.gameObject, "reward" + index).AddComponent<ChestRewardInfo>()).ToArray());
            Under(Get<GameObject>(chestInfo, "premiumPanel"), chestInfo, "premiumButton");
            // Find returns null when the canvas has no "Router" child.
            RouterMenus(canvas.transform.Find("Router"));

            // The "MainCamera" tag is what lets Camera.main find this camera.
            var mainCamera = Child(managers, "MainCamera").Also(camera => camera.tag = "MainCamera");
            mainCamera.AddComponent<Camera>();
            // Its post-processing follows the quality setting.
            mainCamera.AddComponent<UnityEngine.Rendering.PostProcessing.PostProcessLayer>();
            mainCamera.AddComponent<UnityEngine.Rendering.PostProcessing.PostProcessVolume>();
            mainCamera.AddComponent<ElteVan.Mimicry.User.Settings.CameraPostProcessing>();
            // The upgrade panels take their coin infos from the currencies that the shop manager
            // already holds.
            var currencies = Get<CurrencyInfo[]>(shopManager, "currencies");
            var upgrade = canvas.GetComponentInChildren<UpgradeMenu>(true);
            // The skills src reads, a cell each.
            Set(upgrade, "skillsPanels", new[] { (CharacterType.Human, new[] { "hp", "speed", "spread", "medic", "damage" }), (CharacterType.Monster, new[] { "hp", "damage", "speed", "regeneration" }) }.Select(pair =>
            {
                // The panel's name joins the enum name and "Skills", for example
                // CharacterType.Human gives "HumanSkills".
                var panel = Child(upgrade.gameObject, pair.Item1 + "Skills").AddComponent<UpgradeSkillsPanel>();
                Set(panel, "type", pair.Item1);
                // Single throws unless exactly one currency has the code "SL"; the same holds for
                // "GD" below.
                Set(panel, "silverCoin", currencies.Single(c => c.code == "SL"));
                Set(panel, "goldCoin", currencies.Single(c => c.code == "GD"));
                // One cell per skill id, as a child named by the id, in the listed order. The
                // human panel gets five cells and the monster panel four.
                Set(panel, "cells", pair.Item2.Select(id => Child(panel.gameObject, id).AddComponent<UpgradeSkillCell>().Also(cell =>
                {
                    // Its name and info by the skill's terms, its bar over the panel's 15 levels.
                    Set(cell, "skillId", id);
                    // For the id "hp" the name term is "Skills/hp" and the info term is
                    // "Skills/hpInfo".
                    Get<TMPro.TMP_Text>(cell, "skillName").gameObject.AddComponent<I2.Loc.Localize>().Term = "Skills/" + id;
                    Set(cell, "infoTerm", (I2.Loc.LocalizedString)("Skills/" + id + "Info"));
                    Get<Slider>(cell, "progressSlider").maxValue = 15;
                })).ToArray());
                return panel;
            }).ToArray());
            Get<Button>(upgrade, "humanButton").gameObject.AddComponent<Image>();
            Get<Button>(upgrade, "monsterButton").gameObject.AddComponent<Image>();
            var monsters = canvas.GetComponentInChildren<MonsterSettingsMenu>(true);
            // One cell for each of the four monster types, named by the enum value. Its itemInfo
            // is the shop item of the same name.
            Set(monsters, "cells", new[] { MonsterType.Strong, MonsterType.Fast, MonsterType.Tenacious, MonsterType.Insectum }.Select(type =>
            {
                var cell = Child(monsters.gameObject, type.ToString()).AddComponent<MonsterTypeCell>();
                Set(cell, "type", type);
                Set(cell, "itemInfo", shop.Item(type.ToString()));
                return cell;
            }).ToArray());
            Set(managers.GetComponentInChildren<RewardsManager>(true), "rewards", Data.Rewards());
            var adRewards = canvas.GetComponentInChildren<AdRewardsAlert>(true);
            Set(adRewards, "cells", Enumerable.Range(1, 3).Select(index =>
                Child(adRewards.gameObject, "ad_reward_" + index).AddComponent<AdPlacementCell>().Also(cell => cell.placementName = cell.name)).ToArray());
            var battlePass = canvas.GetComponentInChildren<BattlePassMenu>(true);
            // For each content type this creates a "Tab"+type name object and a content object
            // named after the type, which gets that component. The type checks below then wire
            // only the matching content.
            battlePass.tabs = new[] { typeof(SeasonRewardsMenu), typeof(SeasonTaskMenu), typeof(ChestsPanel) }.Select(type =>
            {
                var tab = Child(battlePass.gameObject, "Tab" + type.Name).AddComponent<Tab>();
                tab.content = Child(battlePass.gameObject, type.Name);
                var content = tab.content.AddComponent(type);
                if (content is SeasonRewardsMenu rewards)
                {
                    Set(rewards, "cellPrefab", SeasonRow(canvas));
                    Get<Slider>(rewards, "sliderProgress").gameObject.AddComponent<RectTransform>();
                }
                if (content is ChestsPanel chests)
                {
                    Set(chests, "cells", Enumerable.Range(1, 3).Select(index => Child(chests.gameObject, "chest" + index).AddComponent<ChestCell>()).ToArray());
                    // The free cell is appended, so the three chest cells and the free cell get
                    // the same nesting and status list.
                    foreach (var cell in Get<ChestCell[]>(chests, "cells").Append(Get<ChestCell>(chests, "freeCell")))
                    {
                        Under(Get<GameObject>(cell, "content"), cell, "icon", "timer", "buttonOpen", "durationText", "priceText");
                        // Only the Opening status has an entry, and it lists the cell's timer
                        // object.
                        Set(cell, "elementsChestStatuses", new[] { new ElementChestStatus { status = ElteVan.Mimicry.Seasons.Chests.ChestStatus.Opening, objects = new[] { cell.Timer.gameObject } } });
                    }
                }
                if (content is SeasonTaskMenu tasks)
                {
                    // One icon entry per TaskLevel value. The same array is shared by the normal
                    // and the premium task templates.
                    var icons = System.Enum.GetValues<ElteVan.Mimicry.Seasons.Tasks.TaskLevel>().Select(level => new SeasonTaskIcon { level = level, icon = new Sprite() }).ToArray();
                    Set(tasks, "taskPrefab", Prefab(canvas, "taskItem").AddComponent<SeasonTaskItem>().Also(item => Set(item, "taskIcons", icons)));
                    Set(tasks, "premiumTaskPrefab", Prefab(canvas, "premiumTaskItem").AddComponent<SeasonPremiumTaskItem>().Also(item => Set(item, "taskIcons", icons)));
                    // Today's and yesterday's tabs are named "TabcontentTodayTask" and
                    // "TabcontentYesterdayTask". Each tab's content is the object of the Transform
                    // already held in that field.
                    tasks.tabs = new[] { "contentTodayTask", "contentYesterdayTask" }.Select(field =>
                        Child(tasks.gameObject, "Tab" + field).AddComponent<Tab>().Also(day => day.content = Get<Transform>(tasks, field).gameObject)).ToArray();
                    // The initial tab is read from tasks.tabs, so it has to come after the tabs
                    // are assigned; the same holds for the battle pass below.
                    Set(tasks, "initialTab", tasks.tabs[0]);
                }
                return tab;
            }).ToArray();
            Set(battlePass, "initialTab", battlePass.tabs[0]);
            Set(canvas.GetComponentInChildren<PremiumMenu>(true), "premiumInfo", shop.Item("Premium"));
            var offers = canvas.GetComponentInChildren<SpecialOffersMenu>(true);
            var offerConfirmation = canvas.GetComponentInChildren<SpecialOfferConfirmation>(true);
            // For count 1 to 3, the existing template in offerCell{count}Prefab is hidden first
            // and then replaced. A new template with count reward cells goes to the menu, and a
            // matching cell goes to the confirmation.
            for (var count = 1; count <= 3; count++)
            {
                Get<Component>(offers, $"offerCell{count}Prefab").gameObject.SetActive(false);
                Set(offers, $"offerCell{count}Prefab", OfferCell(Prefab(canvas, $"offerCell{count}"), count));
                Set(offerConfirmation, $"offerCell{count}", OfferCell(Child(offerConfirmation.gameObject, $"offerCell{count}"), count));
            }
            // The fourth confirmation cell has a single reward cell named "reward".
            var adOffer = Get<AdRewardOfferCell>(offerConfirmation, "offerCell4");
            adOffer.rewardCells = new[] { Child(adOffer.gameObject, "reward").AddComponent<SpecialOfferCellReward>() };
            var flags = ElteVan.Mimicry.Game.GameManager.Instance.FlagsManager;
            // The flags manager gets three sprites named by the codes and a default sprite.
            Set(flags, "flags", new[] { "fr", "de", "jp" }.Select(name => new Sprite { name = name }).ToArray());
            Set(flags, "defaultFlag", new Sprite { name = "defaultFlag" });
            var flagRow = Prefab(canvas, "flagRow").AddComponent<FlagRow>();
            // A flag row holds four cells, flag0 to flag3, and the flags menu clones the row from
            // its flagRowPrefab.
            Set(flagRow, "cells", Enumerable.Range(0, 4).Select(index => Child(flagRow.gameObject, "flag" + index).AddComponent<FlagCell>()).ToArray());
            Set(canvas.GetComponentInChildren<FlagsMenu>(true), "flagRowPrefab", flagRow);
            var hub = canvas.GetComponentInChildren<CharacterMenu>(true);
            Child(hub.gameObject, "coinsPanel").AddComponent<CoinsPanel>();
            Child(hub.gameObject, "seasonPanel").AddComponent<SeasonPanel>();
            MenuBar(hub);
            OurGames(Get<Alert>(hub, "ourGamesAlert"));
            // The exit button's PlatformActivator is limited to the Standalone platform mask.
            Set(Get<Button>(hub, "steamExitButton").gameObject.AddComponent<PlatformActivator>(), "platforms", ElteVan.Mimicry.Utility.PlatformMask.Standalone);
            // The rect where the hub's character stands, as tall as the screen (the character's scene sizes it by this).
            Child(hub.gameObject, "characterAnchor").AddComponent<RectTransform>().sizeDelta = new Vector2(Screen.height / 2f, Screen.height);
            // The label gets its TextMeshProUGUI before the Version component is added.
            Child(hub.gameObject, nameof(Version)).Also(label => label.AddComponent<TMPro.TextMeshProUGUI>()).AddComponent<Version>();
            var regions = Child(canvas, "RegionSelectAlert").AddComponent<RegionSelectionMenu>();
            // One toggle for each region code, with a Toggle on its object and the code stored in
            // regionCode.
            Set(regions, "regionToggles", new[] { "eu", "us", "asia" }.Select(code =>
            {
                var toggle = Child(regions.gameObject, code).AddComponent<RegionToggle>();
                toggle.gameObject.AddComponent<Toggle>();
                Set(toggle, "regionCode", code);
                return toggle;
            }).ToArray());
            var languages = Child(canvas, "LanguageSelectAlert").AddComponent<PreferedLanguageSelectionMenu>();
            Get<Dropdown>(languages, "languageDropdown").gameObject.AddComponent<ElteVan.Mimicry.Utility.Localization.SetPreferredLanguageDropdown>();
            // The hub's two alert fields receive the Alert on each selection menu's object. Each
            // menu is then hidden.
            foreach (var (field, alert) in new[] { ("regionSelectAlert", (Component)regions), ("languageSelectAlert", languages) })
            {
                Set(hub, field, alert.GetComponent<Alert>());
                alert.gameObject.SetActive(false);
            }
            // Removing the handler before adding it leaves exactly one subscription, however often
            // the scene is built. Removing a handler that is not subscribed does nothing.
            UnityEngine.SceneManagement.SceneManager.sceneLoaded -= SliderButtons;
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += SliderButtons;

            var shopMenu = canvas.GetComponentInChildren<ShopMenu>(true);
            // The Categories indexer throws if a name is missing, so every tab and category name
            // used here must exist in shop.
            Set(shopMenu, "gameCategory", shop.Categories["TabGame"]);
            Set(shopMenu, "chestCategory", shop.Categories["TabChest"]);
            Set(shopMenu, "specialOfferCategory", shop.Categories["TabOffer"]);
            var rowPrefab = ItemRow(canvas);
            // Twelve tabs, all built by ShopTab and sharing one row template. Names without "Tab"
            // get the prefix, so "Suit" becomes "TabSuit".
            shopMenu.tabs = new[] { "TabCloth", "Suit", "Hat", "Mask", "Glasses", "Body", "Legs", "Foot", "TabMonster", "TabGame", "TabChest", "TabOffer" }
                .Select(name => (Tab)ShopTab(shopMenu, shop.Categories[name], rowPrefab)).ToArray();
            ((ShopTab)shopMenu.tabs[0]).content = ((ShopTab)shopMenu.tabs[1]).content;
            // The scene keeps the shop hidden: its before-activate hook needs a signed-in player.
            Set(shopMenu, "initialTab", shopMenu.tabs[0]);
            shopMenu.gameObject.SetActive(false);
            // The purchase confirmation and the insufficient funds popup also start hidden.
            Get<Component>(shopMenu, "purchaseConfirmation").gameObject.SetActive(false);
            canvas.GetComponentInChildren<InsufficientFundsConfirmation>(true).gameObject.SetActive(false);

            var coinsMenu = canvas.GetComponentInChildren<CoinsShopMenu>(true);
            // Two tabs. Their content objects join the tab's enum name and "Items", so TabSilver's
            // content is "TabSilverItems".
            coinsMenu.tabs = new[] { (CoinsTab.TabSilver, "SilverPack"), (CoinsTab.TabGold, "GoldPack") }.Select(pair =>
            {
                var tab = Child(coinsMenu.gameObject, pair.Item1).AddComponent<Tab>();
                tab.content = Child(coinsMenu.gameObject, pair.Item1 + "Items");
                var menu = tab.content.AddComponent<CoinsShopCategoryMenu>();
                // Each coins tab has one cell, named after its pack item. The category menu's
                // category is that item's category.
                var cell = Child(tab.content, pair.Item2).AddComponent<CoinsShopCell>();
                cell.info = shop.Item(pair.Item2);
                Set(menu, "category", cell.info.category);
                Set(menu, "cells", new[] { cell });
                Get<Component>(menu, "confirmation").gameObject.SetActive(false);
                return tab;
            }).ToArray();
            // The initial tab is the silver tab, the first in the array.
            Set(coinsMenu, "initialTab", coinsMenu.tabs[0]);
        }

        /// <summary>
        /// The router's menus as the menu scenes ("UI" and the offline "PreloadingUI") and the match hold them:
        /// popups closed, the settings' sliders over their ranges, dropdowns and mapper, its general
        /// tab first with the general widgets and the account tab with the account's widgets, the rules' pages with their
        /// widgets on the content panel and the completed button on its own panel.
        /// </summary>
        private static void RouterMenus(Transform router)
        {
            // Every Alert, SurveyAlert, ReferrerAlert, NewGameHintPanel, AddMimicryConfirmation
            // and Confirmation under the router, inactive ones included, is switched off.
            // Concat<Component> lets these different types share one sequence.
            foreach (var popup in router.GetComponentsInChildren<Alert>(true).Concat<Component>(router.GetComponentsInChildren<SurveyAlert>(true))
                .Concat(router.GetComponentsInChildren<ReferrerAlert>(true)).Concat(router.GetComponentsInChildren<NewGameHintPanel>(true))
                .Concat(router.GetComponentsInChildren<AddMimicryConfirmation>(true)).Concat(router.GetComponentsInChildren<Confirmation>(true)))
            {
                popup.gameObject.SetActive(false);
            }
            var settings = router.GetComponentInChildren<SettingsMenu>(true);
            foreach (var volume in new[] { "soundsSlider", "musicSlider", "voiceVolumeSlider" })
            {
                // The three volume sliders all range up to 6400.
                Get<Slider>(settings, volume).maxValue = 6400;
            }
            Get<Slider>(settings, "ageSlider").maxValue = 18;
            SettingsOptions(router.gameObject);
            Mapper(router.gameObject);
            var account = Get<Tab>(settings, "accountTab");
            // The initial tab's object is renamed "generalTab". The tabs array lists general first
            // and then account.
            var general = Get<Tab>(settings, "initialTab").Also(tab => tab.name = "generalTab");
            settings.tabs = new[] { general, account };
            Set(general, "content", Child(settings.gameObject, "general"));
            // The microphone sensitivity goes with its row (Rows).
            Get<Component>(settings, "microphoneSensitivity").transform.parent.SetParent(general.content.transform, false);
            // Under moves these widgets, in this order, under the general tab's content.
            Under(general.content, settings, "soundsSlider", "musicSlider", "vibrationToggle", "microphoneDropdown", "microphoneInfoButton",
                "voiceVolumeSlider", "qualityDropdown", "fpsDropdown", "disableEffectsToggle", "uiTransparencySlider",
                "resolutionDropdown", "fullScreenToggle", "qualityDropdownSteam", "sensitivitySlider", "sensitivitySliderSteam", "autoAimToggle",
                "autoAimToggleSteam", "shootingButtonDeathmatchToggle", "controlsButtonSteam", "mapperButton");
            Set(account, "content", Child(settings.gameObject, "account"));
            // The account widgets are moved under the account tab's content.
            Under(account.content, settings, "restorePurchasesButton", "userIdText", "copyUserIdButton", "addMimicryAccountButton", "linkGoogleButton",
                "linkAppleButton", "blockFriendshipRequestsToggle", "logoutButton", "deleteAccountButton");
            // The match's router (pause menu, settings) holds no rules.
            if (router.GetComponentInChildren<RulesMenu>(true) is { } rules)
            {
                // The normal rules get three pages and the deathmatch rules one. Each page is
                // given as a pair of terms.
                Set(rules, "rules", Data.Rules(("Rules/Humans", "Rules/Tasks"), ("Rules/Humans", "Rules/Escape"), ("Rules/Monster", "Rules/Hunt")));
                Set(rules, "rulesDeathmatch", Data.Rules(("Rules/Deathmatch", "Rules/LastOneStanding")));
                // Page widgets go under the content panel, and the completed button goes under its
                // own panel.
                Under(Get<GameObject>(rules, "contentPanel"), rules, "sectionText", "contentImage", "contentText", "pageText", "prevButton", "nextButton");
                Under(Get<GameObject>(rules, "completedPanel"), rules, "completedButton");
            }
        }

        /// <summary>
        /// The hub's and the team menu's region and language labels and the shop button's badge for new items.
        /// </summary>
        private static void MenuBar(Component menu)
        {
            // A RegionPanel on a new child, and a ShopButton on the existing shop button's object.
            Child(menu.gameObject, "regionPanel").AddComponent<RegionPanel>();
            Get<Button>(menu, "shopButton").gameObject.AddComponent<ShopButton>();
        }

        /// <summary>
        /// The rate-us popup (the offline menu's): five stars and its buttons.
        /// </summary>
        private static void RateUs(Alert alert)
        {
            // The RateUsMenu gets five buttons, star1 to star5, in order, so index 0 is the first
            // star.
            Set(alert.gameObject.AddComponent<RateUsMenu>(), "stars", Enumerable.Range(1, 5).Select(index => Child(alert.gameObject, "star" + index).AddComponent<Button>()).ToArray());
        }

        /// <summary>
        /// The our-games popup: a link for each of the games' pages that OpenGamePage knows.
        /// </summary>
        private static void OurGames(Alert alert)
        {
            // Each promo string names both the child object and the link's promo field.
            Set(alert.gameObject.AddComponent<OurGamesPanel>(), "promoLinkButtons", new[] { "dp1", "dp2", "a88", "rr", "ht1", "ht2", "ht3", "cannibal", "prey", "mist" }
                .Select(promo => Child(alert.gameObject, promo).AddComponent<PromoLinkButton>().Also(link => link.promo = promo)).ToArray());
        }

        /// <summary>
        /// Puts the owner's widgets under the parent, as the scene nests them.
        /// </summary>
        private static void Under(GameObject parent, Component owner, params string[] widgets)
        {
            // SetParent with worldPositionStays false keeps each widget's local layout. Each moved
            // widget becomes the last child, so the widgets end up in argument order.
            foreach (var widget in widgets)
            {
                Get<Component>(owner, widget).transform.SetParent(parent.transform, false);
            }
        }

        /// <summary>
        /// Once the menu scene is built: the slider buttons' pointer down and up triggers (the gift alert's).
        /// </summary>
        private static void SliderButtons(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
        {
            // FindObjectsOfType with true also finds sliders on inactive objects, so hidden popups
            // are covered.
            foreach (var slider in Object.FindObjectsOfType<ExtendedSlider>(true))
            {
                // Buttons that already carry an EventTrigger are skipped, so later scene loads add
                // no second trigger.
                foreach (var button in new[] { Get<Button>(slider, "decButton"), Get<Button>(slider, "incButton") }.Where(button => !button.GetComponent<UnityEngine.EventSystems.EventTrigger>()))
                {
                    // This adds one PointerDown entry and one PointerUp entry with no listeners of
                    // their own.
                    button.gameObject.AddComponent<UnityEngine.EventSystems.EventTrigger>().triggers.AddRange(
                        new[] { UnityEngine.EventSystems.EventTriggerType.PointerDown, UnityEngine.EventSystems.EventTriggerType.PointerUp }
                            .Select(id => new UnityEngine.EventSystems.EventTrigger.Entry { eventID = id }));
                }
            }
        }

        /// <summary>
        /// A prefab's object, kept under an inactive holder.
        /// </summary>
        private static GameObject Prefab(GameObject canvas, string name)
        {
            // The holder is reused when it already exists. Deactivating it on every call keeps all
            // its children, the templates, inactive in the hierarchy.
            var holder = canvas.transform.Find("Prefabs")?.gameObject ?? Child(canvas, "Prefabs");
            holder.SetActive(false);
            return Child(holder, name);
        }

        /// <summary>
        /// Runs the action on the value and returns the same value, so setup fits inside
        /// expressions and LINQ selectors.
        /// </summary>
        private static T Also<T>(this T value, System.Action<T> action)
        {
            action(value);
            return value;
        }

        private static ShopTab ShopTab(ShopMenu menu, ShopCategoryInfo category, ShopItemRow rowPrefab)
        {
            // "TabMonster" keeps its name, while "Hat" becomes "TabHat". The content object then
            // is "TabHatItems".
            var name = category.name.StartsWith("Tab") ? category.name : "Tab" + category.name;
            var tab = Child(menu.gameObject, name).AddComponent<ShopTab>();
            tab.category = category;
            tab.content = Child(menu.gameObject, name + "Items");
            tab.content.AddComponent<ScrollRect>();
            tab.content.AddComponent<ToggleGroup>();
            // Only the "TabOffer" tab gets a SpecialOfferCategoryMenu; the cast requires it to be
            // a ShopCategoryMenu.
            var grid = (ShopCategoryMenu)tab.content.AddComponent(name == "TabOffer" ? typeof(SpecialOfferCategoryMenu) : typeof(ShopCategoryMenu));
            Set(grid, "category", category);
            Set(grid, "itemRowPrefab", rowPrefab);
            return tab;
        }

        private static SpecialOfferCell OfferCell(GameObject cell, int rewards)
        {
            var offerCell = cell.AddComponent<SpecialOfferCell>();
            // With rewards 2, the cell gets reward1 and reward2 as its reward cells.
            offerCell.rewardCells = Enumerable.Range(1, rewards).Select(index => Child(cell, "reward" + index).AddComponent<SpecialOfferCellReward>()).ToArray();
            return offerCell;
        }

        /// <summary>
        /// The season track's row prefab: the level with a free and a premium reward cell.
        /// </summary>
        private static SeasonRewardsCell SeasonRow(GameObject canvas)
        {
            // The row template sits under the canvas's inactive Prefabs holder, and the rewards
            // menu clones it.
            var row = Prefab(canvas, "seasonRow").AddComponent<SeasonRewardsCell>();
            foreach (var track in new[] { SeasonTrack.Free, SeasonTrack.Premium })
            {
                // The cells are named "FreeCell" and "PremiumCell" after the track value.
                var cell = Child(row.gameObject, track + "Cell").AddComponent<SeasonRewardCell>();
                Set(cell, "track", track);
                // Two backgrounds and two colors, white and opaque mid grey, one per index.
                Set(cell, "backgrounds", new[] { new Sprite(), new Sprite() });
                Set(cell, "backgroundColors", new[] { Color.white, new Color(0.5f, 0.5f, 0.5f, 1) });
                var name = Child(cell.gameObject, "nameText");
                name.AddComponent<TMPro.TextMeshProUGUI>();
                // The nameText field receives the Localize, which sits on the same object as the
                // TextMeshProUGUI.
                Set(cell, "nameText", name.AddComponent<I2.Loc.Localize>());
                Set(row, track == SeasonTrack.Free ? "freeCell" : "premiumCell", cell);
            }
            return row;
        }

        /// <summary>
        /// The grid's row prefab: four cells.
        /// </summary>
        private static ShopItemRow ItemRow(GameObject canvas)
        {
            var row = Prefab(canvas, "itemRow").AddComponent<ShopItemRow>();
            // Four cells, cell0 to cell3, so each row of a category grid shows four items.
            Set(row, "cells", Enumerable.Range(0, 4).Select(index => Child(row.gameObject, "cell" + index).AddComponent<ShopItemCell>()).ToArray());
            return row;
        }
    }
}
