/*
 * Drives the menus through separate host processes. Each launch replays a script of until, click,
 * type, select and screen lines and returns the printed log. The data folder holding the settings
 * and the PlayFab store persists between launches of one host, so most tests sign a new guest in
 * with SignedIn, edit the stored JSON to set up server state, and launch again. Assertions read
 * screen dumps cut from the log at "> screen" markers, as well as the files left behind. A few
 * tests call the season reward and chest classes directly, and PaidMenuTests runs in-process so it
 * can let Steam authorize an order.
 */
using System;
using System.IO;
using System.Linq;
using ElteVan.Mimicry.Seasons.Chests;
using ElteVan.Mimicry.Seasons.Rewards;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Every test here starts its own HostProcess, so none shares state with another.
    /// </summary>
    public class MenuTests
    {
        /// <summary>
        /// A new guest through the real sign-in path: create, the first-run rules, the hub.
        /// </summary>
        internal static readonly string[] SignedIn =
        {
            "until authMenu/guestButton", "click authMenu/guestButton", "until characterEditorMenu/saveButton",
            "type characterEditorMenu/nameInput Tester", "click characterEditorMenu/saveButton", "until contentPanel/nextButton",
            "screen", "click contentPanel/nextButton", "click contentPanel/nextButton", "screen", "click contentPanel/nextButton",
            "click completedPanel/completedButton", "until characterMenu/playButton", "wait 3", "screen"
        };

        [Fact]
        public void M1_HubShowsNameLevelXpOfferUpgradePointsAndCoinsAndOpensTheBattlePass()
        {
            using var host = new HostProcess();

            // Play prepends the sign-in script, so the season button is clicked from the hub it
            // ends on.
            var output = Play(host, "click characterMenu/seasonPanel/seasonButton", "wait 1");

            // The last "> screen" is the hub dump that ends SignedIn; the text from there also
            // holds the route the season click logs.
            var hub = output.Substring(output.LastIndexOf("> screen", StringComparison.Ordinal));
            Assert.Contains("characterMenu/playerNameText \"Tester\"", hub);
            Assert.Contains("characterMenu/playerLevelText \"1\"", hub);
            Assert.Contains("characterMenu/playerXpText \"0/100\"", hub);
            Assert.Contains("characterMenu/upgradePointCounter \"3\"", hub);
            Assert.Contains("characterMenu/offerButton/timer/text", hub);
            Assert.Contains("characterMenu/coinsPanel/silverAmountText \"300\"", hub);
            Assert.Contains("characterMenu/seasonPanel/titleText \"Season 1\"", hub);
            Assert.Contains("characterMenu/Version \"1.14.0\"", hub);
            Assert.Contains("Router: /character/battle-pass", hub);
            Assert.DoesNotContain("Canvas/Loading", hub);
        }

        [Fact]
        public void M3_FirstRunRulesPageThroughItsSectionsAndContinueToTheHub()
        {
            using var host = new HostProcess();

            var output = host.Play(SignedIn);

            Assert.Contains("Router: /rules", output);
            Assert.Contains("contentPanel/sectionText \"Rules/Humans\"", output);
            Assert.Contains("contentPanel/pageText \"1/2\"", output);
            // Split element 1 is the log between the first and second screen dumps: the first
            // rules page, where the completed button must not appear yet.
            Assert.DoesNotContain("completedButton", output.Split("> screen")[1]);
            Assert.Contains("contentPanel/sectionText \"Rules/Monster\"", output);
            Assert.Contains("Router: /character", output);
        }

        /// <summary>
        /// The sign-in lines come first, so every script passed here starts from the hub.
        /// </summary>
        private static string Play(HostProcess host, params string[] lines) => host.Play(SignedIn.Concat(lines).ToArray());

        [Fact]
        public void M4_SettingsAreSavedToTheSettingsFileAndShownAgainOnTheNextStart()
        {
            using var host = new HostProcess();

            // These settings changes are made in one launch; the next Play is a fresh launch on
            // the same data folder that must show them again.
            Play(host, "click characterMenu/settingsButton", "until settingsMenu/general/musicSlider", "slide settingsMenu/general/musicSlider 3600", "toggle settingsMenu/general/vibrationToggle",
                "slide settingsMenu/ageSlider 18", "select settingsMenu/general/qualityDropdownSteam 2", "select settingsMenu/general/fpsDropdown 0", "select settingsMenu/general/microphoneDropdown 0", "wait 120");
            var next = host.Play("until characterMenu/settingsButton", "click characterMenu/settingsButton", "until settingsMenu/general/musicSlider", "screen");

            // The settings file stores the music level as -20.0 while the slider shows 3600 again
            // on the next start.
            Assert.Contains("\"musicLevel\": -20.0", host.ReadData("settings.json"));
            Assert.Contains("settingsMenu/general/musicSlider [slider 3600]", next);
            Assert.Contains("settingsMenu/general/vibrationToggle [toggle off]", next);
            Assert.Contains("settingsMenu/ageSlider [slider 18]", next);
            Assert.Contains("settingsMenu/general/qualityDropdownSteam [dropdown 2 \"High\"]", next);
            Assert.Contains("settingsMenu/general/fpsDropdown [dropdown 0 \"30\"]", next);
            Assert.Contains("settingsMenu/general/microphoneDropdown [dropdown 0 \"Unity\"]", next);
        }

        [Fact]
        public void M6_ShopBuysWithCoinsOffersPremiumForAPremiumOnlyItemAndTheCoinsShopWhenShort()
        {
            using var host = new HostProcess();
            const string cell = "Items/itemRowsContainer/itemRow(Clone)/cell";
            host.Play(SignedIn);
            // The first account's gold is set to 40 before the next launch, which then reads it
            // from the store.
            var account = JArray.Parse(host.ReadData("playfab-store.json"));
            account[0]["Currencies"]["GD"] = 40;
            File.WriteAllText(Path.Combine(host.DataFolder, "playfab-store.json"), account.ToString());
            const string next = "click ChestOpenedMenu/rootPanel/nextButton";

            var output = host.Play("until characterMenu/shopButton", "click characterMenu/shopButton", "until shopMenu/TabChest", "click shopMenu/TabChest",
                "until TabChest" + cell + "0/toggle", "click TabChest" + cell + "0/toggle", "click shopMenu/buyButton", "until ChestInfoNotification/priceText \"20\"",
                "click ChestInfoNotification/openButton", "until ChestOpenedMenu/rootPanel/nextButton", next, "wait 1", next, "wait 1", next, "wait 1", next, "wait 1",
                "click shopMenu/TabHat",
                "until TabHat" + cell + "0/toggle", "click TabHat" + cell + "0/toggle", "click shopMenu/buyButton", "until purchaseConfirmation/positiveButton",
                "click purchaseConfirmation/positiveButton", "until Notification/messageText \"purchaseSucceed\"", "screen", "click shopMenu/TabSuit",
                "until TabSuit" + cell + "0/toggle", "click TabSuit" + cell + "0/toggle", "click shopMenu/buyButton", "until purchaseConfirmation/positiveButton",
                "click purchaseConfirmation/positiveButton", "until premiumMenu/activateButton", "press Pause", "wait 1",
                "click shopMenu/TabBody", "until TabBody" + cell + "0/toggle", "click TabBody" + cell + "0/toggle", "click shopMenu/TabMonster",
                "until TabMonster" + cell + "1/toggle", "click TabMonster" + cell + "1/toggle", "click shopMenu/buyButton", "until purchaseConfirmation/positiveButton",
                "click purchaseConfirmation/positiveButton", "until InsufficientFundsConfirmation/positiveButton", "click InsufficientFundsConfirmation/positiveButton",
                "until coinsShopMenu/TabGoldItems/GoldPack/priceText");

            // The log is cut before the suit tab is opened, and then from its last screen dump:
            // the hub state right after the hat purchase.
            var bought = output.Substring(0, output.IndexOf("> click shopMenu/TabSuit", StringComparison.Ordinal));
            bought = bought.Substring(bought.LastIndexOf("> screen", StringComparison.Ordinal));
            var store = host.ReadData("playfab-store.json");
            // The shop's chest opens at once (40 - 20 + its 2 gold), then the hat takes 20.
            Assert.InRange((int)JArray.Parse(store)[0]["Currencies"]["SL"], 300 + 50, 300 + 100);
            Assert.Contains("characterMenu/coinsPanel/goldAmountText \"2\"", bought);
            // The owned hat leaves no buy button.
            Assert.DoesNotContain("shopMenu/buyButton", bought);
            Assert.Contains("\"GD\":2", store);
            Assert.Contains("\"ItemId\":\"Cowboy\"", store);
            Assert.Contains("SkinController: Skins: Shirt, Jeans, Sneakers, Cowboy", output);
            // The tuxedo's preview takes the shirt, jeans and sneakers off.
            Assert.Contains("SkinController: Skins: Tuxedo, Cowboy, HeadMan, HairMan", output);
            // A body item after it puts the jeans and sneakers back.
            var afterSuit = output.Substring(output.IndexOf("> click TabBody", StringComparison.Ordinal));
            afterSuit = afterSuit.Substring(afterSuit.IndexOf("SkinController: Skins:", StringComparison.Ordinal));
            Assert.Contains("Jeans, Sneakers", afterSuit.Substring(0, afterSuit.IndexOf('\n')));
            // Neither item enters the inventory: the tuxedo led to the premium screen, and the
            // monster purchase led to the insufficient-funds prompt.
            Assert.DoesNotContain("\"ItemId\":\"Fast\"", store);
            Assert.DoesNotContain("\"ItemId\":\"Tuxedo\"", store);
            // Those two refusals route to the premium shop and to the gold tab of the coins shop.
            Assert.Contains("Router: /character/shop/premium", output);
            Assert.Contains("Router: /character/shop/coins#TabGold", output);
        }

        [Fact]
        public void M7_CoinsShopBundleForRealMoneyAnswersUnpaid()
        {
            using var host = new HostProcess();

            var output = Play(host, "click characterMenu/shopButton", "until shopMenu/coinShopButton", "click shopMenu/coinShopButton",
                "until SilverPack/buyButton", "screen", "click coinsShopMenu/TabSilverItems/SilverPack/buyButton", "wait 3");

            // The bundle's real-money purchase is cancelled, so the account keeps its starting
            // balances.
            AssertSteamCancelled(host, output);
            // No confirmation is shown for the silver items.
            Assert.DoesNotContain("TabSilverItems/confirmation", output);
        }

        /// <summary>
        /// Steam's authorization answered unpaid: SteamManager cancelled the purchase, the balances stayed and the order was not confirmed.
        /// </summary>
        private static void AssertSteamCancelled(HostProcess host, string output, string currencies = "{\"GD\":20,\"SL\":300}")
        {
            // Both the Steam authorization response and the cancelled purchase must appear in the
            // log.
            Assert.Contains("SteamManager: OnMicroTxnAuthorizationResponded 1804170 ", output);
            Assert.Contains("PurchaseItem Canceled", output);
            var store = host.ReadData("playfab-store.json");
            // The default currencies are a new account's starting 20 gold and 300 silver.
            Assert.Contains("\"Currencies\":" + currencies, store);
            // The order stays at Init, never completed.
            Assert.Contains("\"Status\":\"Init\"", store);
        }

        [Fact]
        public void M11_UpgradeSpendsSilverAndAPointForTheSkillsNextLevel()
        {
            using var host = new HostProcess();

            // The health price goes 50, 100, 150 as the skill takes its first and second levels.
            var output = Play(host, "click characterMenu/upgradeButton", "until HumanSkills/hp/price \"50\"", "click HumanSkills/hp/infoButton",
                "until DefaultAlert/messageText \"More health at each level\"", "click DefaultAlert/closeButton", "click HumanSkills/hp/buyButton",
                "until UpgradeConfirmation/skillName \"Health\"", "click UpgradeConfirmation/positiveButton", "until HumanSkills/hp/price \"100\"", "screen",
                "click HumanSkills/hp/buyButton", "until UpgradeConfirmation/positiveButton", "click UpgradeConfirmation/positiveButton", "until HumanSkills/hp/price \"150\"", "screen");

            Assert.Contains("HumanSkills/hp/currentLevel \"+5 %\"", output);
            // The counter reads 2 on the first dump, the 3 starting points less the one spent.
            Assert.Contains("upgradeMenu/pointCounter \"2\"", output);
            // 300 silver less 50 and 100 for the two levels leaves 150.
            Assert.Contains("\"SL\":150", host.ReadData("playfab-store.json"));
            // The bar stands at the bought levels out of 15.
            Assert.Contains("HumanSkills/hp/progressSlider [slider 2]", output);
        }

        [Fact]
        public void M12_ALockedMonsterOpensTheMonsterShopWhereBuyingItUnlocksItAtOnce()
        {
            using var host = new HostProcess();
            const string cell = "TabMonsterItems/itemRowsContainer/itemRow(Clone)/cell";
            host.Play(SignedIn);
            var store = JArray.Parse(host.ReadData("playfab-store.json"));
            // Gold is raised to 60 so the monster shop purchase can be afforded.
            store[0]["Currencies"]["GD"] = 60;
            File.WriteAllText(Path.Combine(host.DataFolder, "playfab-store.json"), store.ToString());

            var output = host.Play("until characterMenu/monsterSettingsButton", "click characterMenu/monsterSettingsButton", "until monsterSettingsMenu/Fast/buyButton",
                "click monsterSettingsMenu/Fast/confirmButton", "until " + cell + "3/priceText \"120\"", "screen", "click " + cell + "1/toggle", "click shopMenu/buyButton",
                "until purchaseConfirmation/positiveButton", "click purchaseConfirmation/positiveButton", "until Notification/messageText \"purchaseSucceed\"",
                "click shopMenu/backButton", "until monsterSettingsMenu/backButton", "screen", "click monsterSettingsMenu/backButton", "until characterMenu/playButton", "screen");

            Assert.Contains("Router: /character/monster/shop#TabMonster", output);
            Assert.DoesNotContain("monsterSettingsMenu/Strong/buyButton", output);
            // Only the log after the last route to exactly /character/monster, ended by a newline,
            // is checked: the settings menu shown after the purchase.
            var bought = output.Substring(output.LastIndexOf("Router: /character/monster\n", StringComparison.Ordinal));
            Assert.Contains("monsterSettingsMenu/Fast/confirmButton", bought);
            Assert.DoesNotContain("monsterSettingsMenu/Fast/buyButton", bought);
            // 60 gold less the bought monster's price leaves 10.
            Assert.Contains("characterMenu/coinsPanel/goldAmountText \"10\"", bought);
        }

        [Fact]
        public void M14_LeaderboardShowsTheSeasonTabAndThePlayersOwnRow()
        {
            using var host = new HostProcess();

            var output = Play(host, "click characterMenu/leaderboardButton", "until leaderboardMenu/localCell/nameText", "screen");

            Assert.Contains("tabPrefab(Clone)/seasonTitleText \"currentSeason\"", output);
            // Only the cloned season tab appears; the uncloned prefab path is never on screen.
            Assert.DoesNotContain("leaderboardMenu/tabPrefab", output);
            Assert.Contains("leaderboardMenu/cellsContainer/cell1/nameText \"Tester\"", output);
            // The new player's own row is first on the board.
            Assert.Contains("leaderboardMenu/localCell/placeText \"1\"", output);
            Assert.Contains("leaderboardMenu/localCell/nameText \"Tester\"", output);
        }

        [Fact]
        public void M17_AdRewardsAlertShowsTheLadderAndNoAdIsLoadedInThisBuild()
        {
            using var host = new HostProcess();

            var output = Play(host, "click characterMenu/getRewardsButton", "until AdRewardsAlert/ad_reward_3/rewardText", "screen");

            Assert.Contains("AdRewardsAlert/ad_reward_1/rewardText \"x50\"", output);
            Assert.Contains("AdRewardsAlert/ad_reward_3/rewardText \"x5\"", output);
            // The watch button is listed but disabled.
            Assert.Contains("AdRewardsAlert/watchButton [button, disabled]", output);
        }

        [Fact]
        public void M10_BattlePassClaimsTheFirstSeasonRewardShowsTheDailyTasksAndOpensTheFreeChest()
        {
            using var host = new HostProcess();

            var output = Play(host, "click characterMenu/trainingSeasonsButton", "until seasonRow(Clone)/levelText \"3\"",
                "click seasonRow(Clone)/FreeCell/buttonReward", "until RewardNotification/rewardText \"100\"", "click battlePassMenu/TabSeasonTaskMenu",
                "until taskItem(Clone)/taskCountText \"0/3\"", "click battlePassMenu/TabChestsPanel", "until freeCell/content/buttonOpen",
                "click freeCell/content/buttonOpen", "wait 1");

            // The season reward and the free chest each go through their cloud script calls.
            Assert.Contains("ExecuteCloudScript rewardSeason", output);
            Assert.Contains("ExecuteCloudScript rewardFreeChest", output);
            var silver = (int)JObject.Parse(JArray.Parse(host.ReadData("playfab-store.json"))[0]["Currencies"].ToString())["SL"];
            // 300 starting silver plus the season reward's 100 plus 10 to 30 from the free chest.
            Assert.InRange(silver, 300 + 100 + 10, 300 + 100 + 30);
        }

        [Fact]
        public void M8_SpecialOfferCardShowsItsRewardsAndBuyingForRealMoneyAnswersUnpaid()
        {
            using var host = new HostProcess();
            const string card = "offerCellsContainer/offerCell2(Clone)/";

            host.Play(SignedIn);
            // The server's state after a paid offer whose item waits to be taken.
            var store = JArray.Parse(host.ReadData("playfab-store.json"));
            // A pending offer item in the inventory makes the offer card show "take" before its
            // price.
            store[0]["Inventory"] = JArray.Parse("[{\"ItemId\":\"offer_gold_50_silver_500\",\"ItemInstanceId\":\"o1\",\"ItemClass\":\"CustomItemConsumer\"}]");
            File.WriteAllText(Path.Combine(host.DataFolder, "playfab-store.json"), store.ToString());

            var output = host.Play("until characterMenu/shopButton", "click characterMenu/shopButton", "until shopMenu/TabOffer", "click shopMenu/TabOffer",
                "until TabOfferItems/cell/timerText", "screen", "click shopMenu/offersShopButton", "until " + card + "buyButtonText \"take\"", "click " + card + "buyButton",
                "until " + card + "buyButtonText \"$1.99\"", "screen", "click " + card + "buyButton", "wait 3");
            // The next launch's hub: the special offer first, then on coming back from the lobby the ad offer.
            var settings = JObject.Parse(host.ReadData("settings.json"));
            (settings["completedTrainings"], settings["age"]) = (new JArray("promo_seasons"), 14);
            File.WriteAllText(Path.Combine(host.DataFolder, "settings.json"), settings.ToString());
            // The relaunch first shows the special offer, whose close button is pressed; after
            // visiting the team lobby and leaving it, the ad offer is expected.
            var next = host.Play("until SpecialOfferConfirmation/offerCell2/closeButton", "click SpecialOfferConfirmation/offerCell2/closeButton",
                "click characterMenu/playButton", "until playerCell0/playerNameText", "click teamMenu/backButton", "until leaveConfirmation/positiveButton",
                "click leaveConfirmation/positiveButton", "until offerCell4/reward/titleText");

            Assert.Contains("TabOfferItems/cell/offerPriceText \"$1.19\"", output);
            Assert.Contains("TabOfferItems/cell/discountText \"-40%\"", output);
            Assert.Contains(card + "reward1/titleText \"50 Seasons/Gold\"", output);
            Assert.Contains(card + "reward2/titleText \"500 Seasons/Silver\"", output);
            Assert.Contains(card + "buyButtonText \"$1.99\"", output);
            // Taking the offer adds its 50 gold and 500 silver to the starting 20 and 300, giving
            // 70 and 800; the later real-money purchase must leave them at that.
            AssertSteamCancelled(host, output, "{\"GD\":70,\"SL\":800}");
            Assert.Contains("ad_offer_shown", next);
        }

        [Fact]
        public void M2_CreateWearsThePickedHeadHairAndColourAndEditRenamesAndPicksAFlagThatTheServerKeeps()
        {
            using var host = new HostProcess();
            const string row = "Items/itemRowsContainer/itemRow(Clone)/cell1/toggle";
            // The look picks the second head and hair and a hair colour on the create screen, then
            // dumps it.
            var look = new[] { "wait 1", "click TabHead" + row, "click characterEditorMenu/TabHair", "click TabHair" + row, "click TabHairItems/colorButtonsContainer/hairColorButton(Clone)", "screen" };

            // Saving with no name yet is refused with the name-required alert, and the alert is
            // closed.
            var refused = new[] { "click characterEditorMenu/saveButton", "until DefaultAlert/messageText \"invalidParamsDisplayNameRequired\"", "click DefaultAlert/closeButton" };

            // The look and the refused save are put after SignedIn's first three lines, before its
            // naming, so the create screen shows them before the name is typed.
            var output = host.Play(SignedIn.Take(3).Concat(look).Concat(refused).Concat(SignedIn.Skip(3)).Concat(new[]
            {
                "click characterMenu/editCharacterButton", "until characterEditorMenu/flagButton", "click characterEditorMenu/flagButton",
                "until flagRow(Clone)/flag1/flagText \"de\"", "click flagRow(Clone)/flag1/flagToggle", "until characterEditorMenu/saveButton", "click TabHead" + row.Replace("cell1", "cell0"),
                "type characterEditorMenu/nameInput Renamed", "click characterEditorMenu/saveButton", "until characterMenu/playerNameText \"Renamed\"",
                "until CharacterMenu/Skin/HeadMan [worn]", "screen"
            }).ToArray());

            Assert.Contains("Router: /character/edit/flags", output);
            // The created character wears the second head and hair, HeadWoman and HairWomanLong,
            // with the default clothes.
            Assert.Contains("SkinController: Skins: Shirt, Jeans, Sneakers, HeadWoman, HairWomanLong", output);
            Assert.Contains("CreateEditMenu/Skin/HeadWoman [worn]\nCreateEditMenu/Skin/HairWomanLong [worn]\nCreateEditMenu/Skin/Shirt [worn]", output);
            var store = host.ReadData("playfab-store.json");
            // After the edit, the store keeps HeadMan and HairMan, with a hair colour whose red
            // starts at 0.2.
            Assert.Contains("\"head\":\"HeadMan\",\"hair\":\"HairMan\",\"hairColor\":{\"r\":0.2", store);
            // The hub's character wears the edited look once the editor closes.
            Assert.Contains("CharacterMenu/Skin/HeadMan [worn]\nCharacterMenu/Skin/HairMan [worn]", output.Substring(output.LastIndexOf("> screen", StringComparison.Ordinal)));
            Assert.Contains("\"DisplayName\":\"Renamed\"", store);
            Assert.Contains("\"Flag\":\"de\"", store);
        }

        [Fact]
        public void M16_RegionAndPreferredLanguageChosenFromTheHubAreSaved()
        {
            using var host = new HostProcess();

            // Confirming a region returns to the sign-in screen before the hub shows the NA
            // region; the language dropdown's second entry is then confirmed.
            Play(host, "click characterMenu/regionSelectButton", "until RegionSelectAlert/us/pingText", "click RegionSelectAlert/us",
                "click RegionSelectAlert/confirmButton", "until authMenu/guestButton", "until characterMenu/regionPanel/region \"NA\"", "click characterMenu/languageSelectButton",
                "until LanguageSelectAlert/languageDropdown", "select LanguageSelectAlert/languageDropdown 1", "click LanguageSelectAlert/confirmButton", "wait 1");

            var settings = host.ReadData("settings.json");
            // The settings file keeps the region as "us" and the language as "ru".
            Assert.Contains("\"region\": \"us\"", settings);
            Assert.Contains("\"preferredLanguage\": \"ru\"", settings);
        }

        [Fact]
        public void M15_ReferralRefusesTheOwnCodeRedeemsAnothersAndTheReferrerAlertCopiesTheOwnCode()
        {
            using var host = new HostProcess();
            // Only the first three sign-in lines run, stopping at the character editor so the
            // referral menu comes next on relaunch.
            host.Play(SignedIn.Take(3).ToArray());
            // The server marks a player who came by a referral; another player's code is then redeemed.
            var store = JArray.Parse(host.ReadData("playfab-store.json"));
            var id = (string)store[0]["PlayFabId"];
            // The referrer is stored as a JSON-encoded string, and an account with that ID is
            // added so the code can be redeemed.
            store[0]["ReadOnlyData"]["referrer"] = "\"REFERRER1\"";
            store.Add(new JObject { ["PlayFabId"] = "REFERRER1" });
            File.WriteAllText(Path.Combine(host.DataFolder, "playfab-store.json"), store.ToString());

            // The player's own ID is refused as unavailable; REFERRER1 is accepted, rewarding 5,
            // and the naming then finishes.
            var output = host.Play("until referralMenu/redeemReferralButton", "type referralMenu/referrerIdField " + id, "click referralMenu/redeemReferralButton",
                "until DefaultAlert/messageText \"invalidParamsReferralNotAvailable\"", "click DefaultAlert/closeButton", "type referralMenu/referrerIdField REFERRER1",
                "click referralMenu/redeemReferralButton", "until RewardNotification/rewardText \"5\"", "until characterEditorMenu/saveButton",
                "type characterEditorMenu/nameInput Tester", "click characterEditorMenu/saveButton", "until characterMenu/friendListButton", "wait 3",
                "click characterMenu/friendListButton", "until friendListMenu/inviteReferralButton", "click friendListMenu/inviteReferralButton",
                "until socialsAlert/copyReferrerIdButton", "screen", "click socialsAlert/copyReferrerIdButton", "until Notification/messageText \"referrerIdCopied\"");

            // The added referrer account holds 10 gold, the referrer reward that the socials alert
            // also shows.
            Assert.Equal(10, (int)JArray.Parse(host.ReadData("playfab-store.json"))[1]["Currencies"]["GD"]);
            Assert.Contains($"socialsAlert/referrerIdText \"{id}\"", output);
            Assert.Contains("socialsAlert/referrerRewardAmountText \"10\"", output);
            Assert.Contains("socialsAlert/referralRewardAmountText \"5\"", output);
        }

        [Fact]
        public void M5_ControlsOpenAndTheMapperSavesAMovedControlInLayoutB()
        {
            using var host = new HostProcess();

            // The controls screen opens and closes first; layout B is then chosen, its use button
            // dragged by -300, 100, and saved.
            var output = Play(host, "click characterMenu/settingsButton", "until settingsMenu/general/mapperButton", "click settingsMenu/general/controlsButtonSteam",
                "until controlsMenu/backButton", "click controlsMenu/backButton", "wait 1", "click settingsMenu/general/mapperButton", "until mapperHandler/buttonB", "click mapperHandler/buttonB",
                "wait 1", "drag elementsParent/useButton -300 100 1 2", "click mapperHandler/save", "until Notification/messageText \"savesChanged\"");

            Assert.Contains("Router: /character/settings/controls", output);
            Assert.Contains("Router: /character/settings/mapper", output);
            var settings = JObject.Parse(host.ReadData("settings.json"));
            // Saving layout B also makes it the selected map.
            Assert.Equal("OptionB", (string)settings["mapId"]);
            var moved = settings["serializedData"]["OptionB"].Single(control => (string)control["Id"] == "useButton")["Position"];
            // Positions are rounded before comparing, since the file holds floats.
            Assert.Equal((1400, 300), ((int)Math.Round((float)moved["x"]), (int)Math.Round((float)moved["y"])));
        }

        [Fact]
        public void M5_TheMapperResetsAMovedControlInLayoutAToTheDefault()
        {
            using var host = new HostProcess();

            Play(host, "click characterMenu/settingsButton", "until settingsMenu/general/mapperButton", "click settingsMenu/general/mapperButton", "until mapperHandler/buttonA",
                "wait 1", "drag elementsParent/useButton -300 100 1 2", "click mapperHandler/save", "until Notification/messageText \"savesChanged\"",
                "click mapperHandler/reset", "until mapperHandler/confirmation/positiveButton", "click mapperHandler/confirmation/positiveButton", "wait 1");

            var settings = JObject.Parse(host.ReadData("settings.json"));
            var reset = settings["serializedData"]["OptionA"].Single(control => (string)control["Id"] == "useButton")["Position"];
            // Reset puts layout A's use button back at (1700, 200); with the same drag of -300,
            // 100 that gives the (1400, 300) layout B keeps.
            Assert.Equal((1700f, 200f), ((float)reset["x"], (float)reset["y"]));
        }

        [Fact]
        public void M13_FriendListShowsAFriendOffersAGiftAndRemovesTheFriend()
        {
            using var host = new HostProcess();
            host.Play(SignedIn);
            // Deleting the player prefs makes the next launch sign in as a second guest, named
            // Buddy, whose account is added after Tester's.
            File.Delete(Path.Combine(host.DataFolder, "playerprefs.json"));
            host.Play(SignedIn.Take(5).Select(line => line.Replace("Tester", "Buddy")).Append("until characterMenu/playButton").ToArray());
            // The server's state after an accepted friend request (requests travel between two clients in one room).
            var store = JArray.Parse(host.ReadData("playfab-store.json"));
            // Each account lists the other as a friend, as after an accepted request.
            store[0]["Friends"] = new JArray(store[1]["PlayFabId"]);
            store[1]["Friends"] = new JArray(store[0]["PlayFabId"]);
            File.WriteAllText(Path.Combine(host.DataFolder, "playfab-store.json"), store.ToString());

            var output = host.Play("until characterMenu/friendListButton", "click characterMenu/friendListButton", "until cellPrefab(Clone)/playerNameText \"Tester\"",
                "click cellPrefab(Clone)/giftButton", "until friendGiftAlert/premiumButton", "screen", "click friendGiftAlert/closeButton",
                "click cellPrefab(Clone)/joinButton", "until DefaultConfirmation/positiveButton", "click DefaultConfirmation/positiveButton", "wait 1");

            Assert.Contains("friendGiftAlert/friendDisplayNameText \"Tester\"", output);
            // Only cloned friend cells are on screen, never the uncloned prefab path.
            Assert.DoesNotContain("friendListMenu/cellPrefab/", output);
            // Each slider starts at its own balance cut to a power of ten: 20 gold, 300 silver.
            Assert.Contains("friendGiftAlert/goldSlider/slider [slider 10]", output);
            Assert.Contains("friendGiftAlert/silverSlider/slider [slider 100]", output);
            Assert.Contains("ExecuteCloudScript revokeFriendship", output);
            Assert.All(JArray.Parse(host.ReadData("playfab-store.json")), account => Assert.Empty(account["Friends"]));
        }

        [Fact]
        public void M10_GameChestStartsOpeningIsOpenedForGoldAndClaimed()
        {
            using var host = new HostProcess();
            host.Play(SignedIn);
            // A chest won in a match, as the server keeps it.
            var store = JArray.Parse(host.ReadData("playfab-store.json"));
            // Two closed Bronze chests, one lasting 3,600,000 ms and one 36,000,000 ms, at a price
            // of 600,000 per gold, show opening prices of 6 and 60.
            store[0]["ScriptData"]["ChestsState"]["game"] = JArray.Parse("[{\"id\":\"g1\",\"type\":\"Bronze\",\"status\":\"Closed\",\"duration\":3600000},"
                + "{\"id\":\"g2\",\"type\":\"Bronze\",\"status\":\"Closed\",\"duration\":36000000}]");
            File.WriteAllText(Path.Combine(host.DataFolder, "playfab-store.json"), store.ToString());
            const string next = "click ChestOpenedMenu/rootPanel/nextButton";

            var output = host.Play("until characterMenu/playButton", "click characterMenu/trainingSeasonsButton", "until battlePassMenu/TabChestsPanel",
                "click battlePassMenu/TabChestsPanel", "until chest1/content/priceText \"6\"", "click chest1/content/buttonOpen",
                "until ChestInfoNotification/unlockButton", "screen", "click ChestInfoNotification/unlockButton", "wait 1", "click ChestInfoNotification/openButton",
                "until ChestOpenedMenu/rootPanel/nextButton", next, "until itemView/nameText", "screen", next, next, "until finalView/content", "screen", next,
                "until chest1/content/priceText \"60\"", "screen", "click chest1/content/buttonOpen", "until ChestInfoNotification/openButton", "click ChestInfoNotification/openButton",
                "until InsufficientFundsConfirmation/titleText \"notEnoughGold\"", "click InsufficientFundsConfirmation/positiveButton", "until coinsShopMenu/TabGoldItems/GoldPack");

            Assert.Contains("ChestInfoNotification/reward1/nameText \"Seasons/Silver: 50-100\"", output);
            // The chest info dump taken at unlock shows no premium element.
            Assert.DoesNotContain("ChestInfoNotification/premium", output.Split("> screen")[1]);
            Assert.Contains("ChestOpenedMenu/rootPanel/itemView/nameText \"Seasons/Silver\"", output);
            Assert.Contains("chestFinalCell(Clone)/countText \"x2\"", output);
            Assert.Contains("Router: /character/battle-pass/coins#TabGold", output);
            Assert.Contains("ExecuteCloudScript openGameChest", output);
            Assert.Contains("ExecuteCloudScript buyGameChest", output);
            Assert.Contains("ExecuteCloudScript rewardGameChest", output);
            // The second chest moved to the first slot: the emptied slot shows nothing, the closed chest no timer.
            var slots = output.Split("> screen")[4];
            Assert.DoesNotContain("chest2/content", slots);
            Assert.DoesNotContain("chest1/content/timer", slots);
            var account = JArray.Parse(host.ReadData("playfab-store.json"))[0];
            // 20 gold less 6 to open the first chest, plus its 2 gold, leaves 16, short of the 60
            // the second chest needs.
            Assert.Equal(20 - 6 + 2, (int)account["Currencies"]["GD"]);
            // The chest's silver adds 50 to 100 to the starting 300.
            Assert.InRange((int)account["Currencies"]["SL"], 350, 400);
            // The first chest is rewarded; the second stays closed, since its purchase went to the
            // coins shop.
            Assert.Equal(new[] { "Rewarded", "Closed" }, account["ScriptData"]["ChestsState"]["game"].Select(chest => (string)chest["status"]));
        }

        [Fact]
        public void LevelComesFromJetonsAndUpgradePointsAreThreePerLevelLessTheSpentSkillLevels()
        {
            using var host = new HostProcess();
            host.Play(SignedIn);
            var store = JArray.Parse(host.ReadData("playfab-store.json"));
            // 350 jetons make level 3 with 50 of the next 300 XP, and a human health skill at
            // level 10 is recorded as spent.
            store[0]["Statistics"] = new JObject { ["JETON"] = 350 };
            store[0]["ReadOnlyData"]["player_skills"] = "{\"human\":[{\"name\":\"hp\",\"level\":10}],\"monster\":[]}";
            File.WriteAllText(Path.Combine(host.DataFolder, "playfab-store.json"), store.ToString());

            var output = host.Play("until characterMenu/playerLevelText \"3\"", "screen", "click characterMenu/upgradeButton", "until HumanSkills/hp/price", "screen");

            Assert.Contains("characterMenu/playerXpText \"50/300\"", output);
            // Three points per level gives 9, and the 10 spent skill levels bring it to -1.
            Assert.Contains("characterMenu/upgradePointCounter \"-1\"", output);
            Assert.Contains("upgradeMenu/nextPointsLevelText \"4\"", output);
            Assert.Contains("HumanSkills/hp/price \"55\"", output);
        }

        [Fact]
        public void OffersStayOffForHalfAnHourAfterTheirEndAndThenOpenANewHour()
        {
            using var host = new HostProcess();
            host.Play(SignedIn);
            // Sets the offer's end time the given minutes in the past, in invariant culture, then
            // relaunches and dumps the hub.
            string EndedAgo(int minutes)
            {
                var settings = JObject.Parse(host.ReadData("settings.json"));
                settings["offerEndTime"] = DateTime.Now.AddMinutes(-minutes).ToString("MM/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                File.WriteAllText(Path.Combine(host.DataFolder, "settings.json"), settings.ToString());
                return host.Play("until characterMenu/playButton", "wait 1", "screen");
            }

            var paused = EndedAgo(10);
            var renewed = EndedAgo(40);

            // Ten minutes after the end, within the half hour, no offer button shows.
            Assert.DoesNotContain("characterMenu/offerButton", paused);
            // Forty minutes after the end a new offer starts, with its timer under an hour.
            Assert.Contains("characterMenu/offerButton/timer/text \"00:59:", renewed);
            var end = DateTime.Parse((string)JObject.Parse(host.ReadData("settings.json"))["offerEndTime"], System.Globalization.CultureInfo.InvariantCulture);
            // The stored end time has moved to between 55 and 61 minutes from now.
            Assert.InRange(end, DateTime.Now.AddMinutes(55), DateTime.Now.AddMinutes(61));
        }

        [Fact]
        public void SeasonRewardParsesChestsWithTheirKindAndCurrenciesWithTheirAmount()
        {
            // "chest_3_gold" yields one chest reward of amount 3 and id "Gold".
            var chest = Assert.Single(SeasonReward.Parse("chest_3_gold"));
            Assert.Equal((RewardType.Chest, 3, "Gold"), (chest.type, chest.amount, chest.id));
            var gold = Assert.Single(SeasonReward.Parse("gold_100"));
            Assert.Equal((RewardType.Gold, 100), (gold.type, gold.amount));
            // An unknown kind such as "coins" throws ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => SeasonReward.Parse("coins_5"));
        }

        [Fact]
        public void ChestOpenPriceIsTheTimeLeftInGoldRoundedUpAndAtLeastOne()
        {
            // 3,600,000 ms at 600,000 per gold gives 6.
            Assert.Equal("6", new Chest { duration = 3_600_000 }.GetOpenPrice(600_000));
            // A chest that started opening 5 seconds ago is priced at the floor of 1.
            Assert.Equal("1", new Chest { openTime = DateTime.Now.AddSeconds(-5).ToString("o") }.GetOpenPrice(600_000));
        }
    }

    /// <summary>
    /// Menu jobs that a paid order reaches: only the test's own call authorizes one, in this process.
    /// </summary>
    public class PaidMenuTests : EngineTest
    {
        [Fact]
        public void M9_PremiumFromTheShopOpensThePremiumScreenWhereBuyingAnswersUnpaidAndAnAuthorizedOrderMakesThePlayerPremium()
        {
            const string cell = "TabGameItems/itemRowsContainer/itemRow(Clone)/cell0/toggle";
            StartHost();
            // The script runs line by line in this process, unlike MenuTests, so the Steam
            // authorization flag set below reaches the game.
            foreach (var line in MenuTests.SignedIn.Concat(new[] { "click characterMenu/shopButton", "until shopMenu/TabGame", "click shopMenu/TabGame",
                "until " + cell, "click " + cell, "click shopMenu/buyButton", "until premiumMenu/activateButton", "click premiumMenu/activateButton", "wait 3" }))
            {
                Host.Execute(line);
            }
            // Account rereads the store file on every call, so each check sees the latest state.
            JToken Account() => JArray.Parse(File.ReadAllText(Path.Combine(DataFolder, "playfab-store.json")))[0];
            // The first activation, unauthorized, leaves the order at Init and the inventory
            // empty.
            Assert.Contains("\"Status\": \"Init\"", Account()["Orders"].ToString());
            Assert.Empty(Account()["Inventory"]);
            Assert.False(Await(() => ElteVan.Mimicry.User.UserService.HasPremium.GetValue()));

            // Authorization is on only for the second click, and the finally block turns it off
            // even if the wait fails, so later tests in the process start unauthorized.
            Steamworks.SteamUser.AuthorizesMicroTxn = true;
            try
            {
                Host.Execute("click premiumMenu/activateButton");
                // The activate button disappears once the order completes.
                Until(() => !Host.Screen().Contains("premiumMenu/activateButton"));
            }
            finally
            {
                Steamworks.SteamUser.AuthorizesMicroTxn = false;
            }

            Assert.True(Await(() => ElteVan.Mimicry.User.UserService.HasPremium.GetValue()));
            // The completed order puts a single Premium item in the inventory.
            Assert.Equal("Premium", (string)Account()["Inventory"].Single()["ItemId"]);
        }
    }
}
