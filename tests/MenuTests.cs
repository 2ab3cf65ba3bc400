using System;
using System.IO;
using System.Linq;
using ElteVan.Mimicry.Seasons.Chests;
using ElteVan.Mimicry.Seasons.Rewards;
using ElteVan.Mimicry.Shop;
using ElteVan.Mimicry.User;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class MenuTests
    {
        /// <summary>
        /// A new guest through the real sign-in path: create, the first-run rules, the hub.
        /// </summary>
        private static readonly string[] SignedIn =
        {
            "until authMenu/guestButton", "click authMenu/guestButton", "until characterEditorMenu/saveButton",
            "type characterEditorMenu/nameInput Tester", "click characterEditorMenu/saveButton", "until rulesMenu/nextButton",
            "screen", "click rulesMenu/nextButton", "click rulesMenu/nextButton", "click rulesMenu/nextButton", "screen",
            "click rulesMenu/completedButton", "until characterMenu/playButton", "wait 3", "screen"
        };

        [Fact]
        public void M1_HubShowsNameLevelXpOfferAndUpgradePoints()
        {
            using var host = new HostProcess();

            var output = host.Play(SignedIn);

            var hub = output.Substring(output.LastIndexOf("> screen", StringComparison.Ordinal));
            Assert.Contains("characterMenu/playerNameText \"Tester\"", hub);
            Assert.Contains("characterMenu/playerLevelText \"1\"", hub);
            Assert.Contains("characterMenu/playerXpText \"0/100\"", hub);
            Assert.Contains("characterMenu/upgradePointCounter \"3\"", hub);
            Assert.Contains("characterMenu/offerButton/timer/text", hub);
        }

        [Fact]
        public void M3_FirstRunRulesPageThroughItsSectionsAndContinueToTheHub()
        {
            using var host = new HostProcess();

            var output = host.Play(SignedIn);

            Assert.Contains("Router: /rules", output);
            Assert.Contains("rulesMenu/sectionText \"Rules/Humans\"", output);
            Assert.Contains("rulesMenu/pageText \"1/2\"", output);
            Assert.Contains("rulesMenu/sectionText \"Rules/Monster\"", output);
            Assert.Contains("Router: /character", output);
        }

        private static string Play(HostProcess host, params string[] lines) => host.Play(SignedIn.Concat(lines).ToArray());

        [Fact]
        public void M4_SettingsAreSavedToTheSettingsFileAndShownAgainOnTheNextStart()
        {
            using var host = new HostProcess();

            Play(host, "click characterMenu/settingsButton", "until settingsMenu/musicSlider", "slide settingsMenu/musicSlider 3600", "toggle settingsMenu/vibrationToggle",
                "slide settingsMenu/ageSlider 18", "wait 120");
            var next = host.Play("until characterMenu/settingsButton", "click characterMenu/settingsButton", "until settingsMenu/musicSlider", "screen");

            Assert.Contains("\"musicLevel\": -20.0", host.ReadData("settings.json"));
            Assert.Contains("settingsMenu/musicSlider [slider 3600]", next);
            Assert.Contains("settingsMenu/vibrationToggle [toggle off]", next);
            Assert.Contains("settingsMenu/ageSlider [slider 18]", next);
        }

        [Fact]
        public void M6_ShopBuysWithCoinsAndWithTooFewCoinsOffersTheCoinsShop()
        {
            using var host = new HostProcess();
            const string cell = "Items/itemRowsContainer/itemRow(Clone)/cell";

            var output = Play(host, "click characterMenu/shopButton", "until shopMenu/TabHat/button", "click shopMenu/TabHat/button",
                "until TabHat" + cell + "0/toggle", "click TabHat" + cell + "0/toggle", "click shopMenu/buyButton", "until purchaseConfirmation/positiveButton",
                "click purchaseConfirmation/positiveButton", "until Notification/messageText \"purchaseSucceed\"", "click shopMenu/TabMonster/button",
                "until TabMonster" + cell + "1/toggle", "click TabMonster" + cell + "1/toggle", "click shopMenu/buyButton", "until purchaseConfirmation/positiveButton",
                "click purchaseConfirmation/positiveButton", "until InsufficientFundsConfirmation/positiveButton", "click InsufficientFundsConfirmation/positiveButton",
                "until coinsShopMenu/TabGoldItems/GoldPack/priceText");

            var store = host.ReadData("playfab-store.json");
            Assert.Contains("\"GD\":0", store);
            Assert.Contains("\"ItemId\":\"Cowboy\"", store);
            Assert.DoesNotContain("\"ItemId\":\"Fast\"", store);
            Assert.Contains("Router: /character/shop/coins#TabGold", output);
        }

        [Fact]
        public void M7_CoinsShopBundleForRealMoneyAnswersUnpaid()
        {
            using var host = new HostProcess();

            var output = Play(host, "click characterMenu/shopButton", "until shopMenu/coinShopButton", "click shopMenu/coinShopButton",
                "until SilverPack/buyButton", "click coinsShopMenu/TabSilverItems/SilverPack/buyButton", "until DefaultAlert/messageText");

            Assert.Contains("SteamPaymentNotAvailable", output);
            Assert.Contains("\"SL\":300", host.ReadData("playfab-store.json"));
        }

        [Fact]
        public void M11_UpgradeSpendsSilverAndAPointForTheSkillsNextLevel()
        {
            using var host = new HostProcess();

            var output = Play(host, "click characterMenu/upgradeButton", "until regeneration/price \"50\"", "click regeneration/buyButton",
                "until UpgradeConfirmation/positiveButton", "click UpgradeConfirmation/positiveButton", "until regeneration/price \"100\"", "screen");

            Assert.Contains("regeneration/currentLevel \"+5 %\"", output);
            Assert.Contains("upgradeMenu/pointCounter \"2\"", output);
            Assert.Contains("\"SL\":250", host.ReadData("playfab-store.json"));
        }

        [Fact]
        public void M12_ALockedMonsterOpensTheMonsterShop()
        {
            using var host = new HostProcess();

            var output = Play(host, "click characterMenu/monsterSettingsButton", "until monsterSettingsMenu/Fast/buyButton",
                "click monsterSettingsMenu/Fast/confirmButton", "until TabMonsterItems/itemRowsContainer/itemRow(Clone)/cell3/priceText \"120\"", "screen");

            Assert.Contains("Router: /character/monster/shop#TabMonster", output);
            Assert.DoesNotContain("monsterSettingsMenu/Strong/buyButton", output);
        }

        [Fact]
        public void M14_LeaderboardShowsTheSeasonTabAndThePlayersOwnRow()
        {
            using var host = new HostProcess();

            var output = Play(host, "click characterMenu/leaderboardButton", "until leaderboardMenu/localCell/nameText", "screen");

            Assert.Contains("tabPrefab(Clone)/seasonTitleText \"currentSeason\"", output);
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
            Assert.Contains("AdRewardsAlert/watchButton [button, disabled]", output);
        }

        [Fact]
        public void M10_BattlePassClaimsTheFirstSeasonRewardShowsTheDailyTasksAndOpensTheFreeChest()
        {
            using var host = new HostProcess();

            var output = Play(host, "click characterMenu/trainingSeasonsButton", "until seasonRow(Clone)/levelText \"3\"",
                "click seasonRow(Clone)/FreeCell/buttonReward", "until RewardNotification/rewardText \"100\"", "click battlePassMenu/TabSeasonTaskMenu/button",
                "until taskItem(Clone)/taskCountText \"0/3\"", "click battlePassMenu/TabChestsPanel/button", "until ChestsPanel/freeCell/buttonOpen",
                "click ChestsPanel/freeCell/buttonOpen", "wait 1");

            Assert.Contains("ExecuteCloudScript rewardSeason", output);
            Assert.Contains("ExecuteCloudScript rewardFreeChest", output);
            var silver = (int)JObject.Parse(JArray.Parse(host.ReadData("playfab-store.json"))[0]["Currencies"].ToString())["SL"];
            Assert.InRange(silver, 300 + 100 + 10, 300 + 100 + 30);
        }

        [Fact]
        public void M8_SpecialOfferCardShowsItsRewardsAndBuyingForRealMoneyAnswersUnpaid()
        {
            using var host = new HostProcess();
            const string card = "offerCellsContainer/offerCell2(Clone)/";

            var output = Play(host, "click characterMenu/offerButton/button", "until " + card + "buyButton", "screen", "click " + card + "buyButton",
                "until DefaultAlert/messageText");

            Assert.Contains(card + "reward1/titleText \"50 Seasons/Gold\"", output);
            Assert.Contains(card + "reward2/titleText \"500 Seasons/Silver\"", output);
            Assert.Contains(card + "buyButtonText \"$1.99\"", output);
            Assert.Contains("SteamPaymentNotAvailable", output);
        }

        [Fact]
        public void M9_PremiumFromTheShopOpensThePremiumScreenWhereBuyingAnswersUnpaid()
        {
            using var host = new HostProcess();
            const string cell = "TabGameItems/itemRowsContainer/itemRow(Clone)/cell0/toggle";

            var output = Play(host, "click characterMenu/shopButton", "until shopMenu/TabGame/button", "click shopMenu/TabGame/button", "until " + cell,
                "click " + cell, "click shopMenu/buyButton", "until premiumMenu/activateButton", "click premiumMenu/activateButton", "until DefaultAlert/messageText");

            Assert.Contains("Router: /character/shop/premium", output);
            Assert.Contains("SteamPaymentNotAvailable", output);
            Assert.Empty(JArray.Parse(host.ReadData("playfab-store.json"))[0]["Inventory"]);
        }

        [Fact]
        public void M2_EditRenamesAndPicksAFlagThatTheServerKeeps()
        {
            using var host = new HostProcess();

            var output = Play(host, "click characterMenu/editCharacterButton", "until characterEditorMenu/flagButton", "click characterEditorMenu/flagButton",
                "until flagRow(Clone)/flag1/flagText \"de\"", "click flagRow(Clone)/flag1/flagToggle", "until characterEditorMenu/saveButton",
                "type characterEditorMenu/nameInput Renamed", "click characterEditorMenu/saveButton", "until characterMenu/playerNameText \"Renamed\"");

            Assert.Contains("Router: /character/edit/flags", output);
            var store = host.ReadData("playfab-store.json");
            Assert.Contains("\"DisplayName\":\"Renamed\"", store);
            Assert.Contains("\"Flag\":\"de\"", store);
        }

        [Fact]
        public void M16_RegionAndPreferredLanguageChosenFromTheHubAreSaved()
        {
            using var host = new HostProcess();

            Play(host, "click characterMenu/regionSelectButton", "until RegionSelectAlert/us/pingText", "click RegionSelectAlert/us",
                "click RegionSelectAlert/confirmButton", "until characterMenu/languageSelectButton", "click characterMenu/languageSelectButton",
                "until LanguageSelectAlert/languageDropdown", "select LanguageSelectAlert/languageDropdown 1", "click LanguageSelectAlert/confirmButton", "wait 1");

            var settings = host.ReadData("settings.json");
            Assert.Contains("\"region\": \"us\"", settings);
            Assert.Contains("\"preferredLanguage\": \"ru\"", settings);
        }

        [Fact]
        public void M15_ReferrerAlertShowsTheOwnCodeAndItsRewardsAndCopiesTheCode()
        {
            using var host = new HostProcess();

            var output = Play(host, "click characterMenu/friendListButton", "until friendListMenu/inviteReferralButton", "click friendListMenu/inviteReferralButton",
                "until socialsAlert/copyReferrerIdButton", "screen", "click socialsAlert/copyReferrerIdButton", "until Notification/messageText \"referrerIdCopied\"");

            var id = (string)JArray.Parse(host.ReadData("playfab-store.json"))[0]["PlayFabId"];
            Assert.Contains($"socialsAlert/referrerIdText \"{id}\"", output);
            Assert.Contains("socialsAlert/referrerRewardAmountText \"10\"", output);
            Assert.Contains("socialsAlert/referralRewardAmountText \"5\"", output);
        }

        [Fact]
        public void M5_ControlsOpenAndTheMapperSavesLayoutB()
        {
            using var host = new HostProcess();

            var output = Play(host, "click characterMenu/settingsButton", "until settingsMenu/mapperButton", "click settingsMenu/controlsButtonSteam",
                "until controlsMenu/backButton", "click controlsMenu/backButton", "wait 1", "click settingsMenu/mapperButton", "until mapperHandler/buttonB", "click mapperHandler/buttonB",
                "click mapperHandler/save", "until Notification/messageText \"savesChanged\"");

            Assert.Contains("Router: /character/settings/controls", output);
            Assert.Contains("Router: /character/settings/mapper", output);
            Assert.Contains("\"mapId\": \"OptionB\"", host.ReadData("settings.json"));
        }

        [Fact]
        public void M13_FriendListShowsAFriendOffersAGiftAndRemovesTheFriend()
        {
            using var host = new HostProcess();
            host.Play(SignedIn);
            File.Delete(Path.Combine(host.DataFolder, "playerprefs.json"));
            host.Play(SignedIn.Take(5).Select(line => line.Replace("Tester", "Buddy")).Append("until characterMenu/playButton").ToArray());
            // The server's state after an accepted friend request (requests travel between two clients in one room).
            var store = JArray.Parse(host.ReadData("playfab-store.json"));
            store[0]["Friends"] = new JArray(store[1]["PlayFabId"]);
            store[1]["Friends"] = new JArray(store[0]["PlayFabId"]);
            File.WriteAllText(Path.Combine(host.DataFolder, "playfab-store.json"), store.ToString());

            var output = host.Play("until characterMenu/friendListButton", "click characterMenu/friendListButton", "until cellPrefab(Clone)/playerNameText \"Tester\"",
                "click cellPrefab(Clone)/giftButton", "until friendGiftAlert/premiumButton", "screen", "click friendGiftAlert/closeButton",
                "click cellPrefab(Clone)/joinButton", "until DefaultConfirmation/positiveButton", "click DefaultConfirmation/positiveButton", "wait 1");

            Assert.Contains("friendGiftAlert/friendDisplayNameText \"Tester\"", output);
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
            store[0]["ScriptData"]["ChestsState"]["game"] = JArray.Parse("[{\"id\":\"g1\",\"type\":\"Bronze\",\"status\":\"Closed\",\"duration\":3600000}]");
            File.WriteAllText(Path.Combine(host.DataFolder, "playfab-store.json"), store.ToString());

            var output = host.Play("until characterMenu/playButton", "click characterMenu/trainingSeasonsButton", "until battlePassMenu/TabChestsPanel/button",
                "click battlePassMenu/TabChestsPanel/button", "until ChestsPanel/chest1/priceText \"6\"", "click ChestsPanel/chest1/buttonOpen",
                "until ChestInfoNotification/unlockButton", "screen", "click ChestInfoNotification/unlockButton", "wait 1", "click ChestInfoNotification/openButton", "wait 1",
                "click ChestInfoNotification/closeButton", "wait 1");

            Assert.Contains("ChestInfoNotification/reward1/nameText \"Seasons/Silver: 50-100\"", output);
            Assert.Contains("ExecuteCloudScript openGameChest", output);
            Assert.Contains("ExecuteCloudScript buyGameChest", output);
            Assert.Contains("ExecuteCloudScript rewardGameChest", output);
            var account = JArray.Parse(host.ReadData("playfab-store.json"))[0];
            Assert.Equal(20 - 6 + 2, (int)account["Currencies"]["GD"]);
            Assert.InRange((int)account["Currencies"]["SL"], 350, 400);
            Assert.Empty(account["ScriptData"]["ChestsState"]["game"]);
        }

        [Fact]
        public void LevelComesFromJetonsAndUpgradePointsAreThreePerLevelLessTheSpentSkillLevels()
        {
            using var host = new HostProcess();
            host.Play(SignedIn);
            var store = JArray.Parse(host.ReadData("playfab-store.json"));
            store[0]["Statistics"] = new JObject { ["JETON"] = 350 };
            store[0]["ReadOnlyData"]["player_skills"] = "{\"human\":[{\"name\":\"regeneration\",\"level\":10}],\"monster\":[]}";
            File.WriteAllText(Path.Combine(host.DataFolder, "playfab-store.json"), store.ToString());

            var output = host.Play("until characterMenu/playerLevelText \"3\"", "screen", "click characterMenu/upgradeButton", "until regeneration/price", "screen");

            Assert.Contains("characterMenu/playerXpText \"50/300\"", output);
            Assert.Contains("characterMenu/upgradePointCounter \"-1\"", output);
            Assert.Contains("upgradeMenu/nextPointsLevelText \"4\"", output);
            Assert.Contains("regeneration/price \"55\"", output);
        }

        [Fact]
        public void OffersStayOffForHalfAnHourAfterTheirEndAndThenOpenANewHour()
        {
            using var host = new HostProcess();
            host.Play(SignedIn);
            string EndedAgo(int minutes)
            {
                var settings = JObject.Parse(host.ReadData("settings.json"));
                settings["offerEndTime"] = DateTime.Now.AddMinutes(-minutes).ToString("MM/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                File.WriteAllText(Path.Combine(host.DataFolder, "settings.json"), settings.ToString());
                return host.Play("until characterMenu/playButton", "wait 1", "screen");
            }

            var paused = EndedAgo(10);
            var renewed = EndedAgo(40);

            Assert.DoesNotContain("characterMenu/offerButton", paused);
            Assert.Contains("characterMenu/offerButton/timer/text \"00:59:", renewed);
            var end = DateTime.Parse((string)JObject.Parse(host.ReadData("settings.json"))["offerEndTime"], System.Globalization.CultureInfo.InvariantCulture);
            Assert.InRange(end, DateTime.Now.AddMinutes(55), DateTime.Now.AddMinutes(61));
        }

        private static CurrencyInfo Currency(string code, bool isVirtual)
        {
            var currency = ScriptableObject.CreateInstance<CurrencyInfo>();
            (currency.code, currency.isVirtual) = (code, isVirtual);
            return currency;
        }

        private static GameItem Item(GameItemPrice price, ItemInstance owned = null) =>
            new(ScriptableObject.CreateInstance<ShopItemInfo>(), new CatalogItem(), null, price, owned, null, null, null);

        [Fact]
        public void GameItemIsForSaleOnlyWithAPriceAndNotOwned()
        {
            var gold = Currency("GD", true);

            Assert.True(Item(new GameItemPrice(20, gold, null)).AvailableForPurchase);
            Assert.False(Item(null).AvailableForPurchase);
            Assert.False(Item(new GameItemPrice(20, gold, null), new ItemInstance()).AvailableForPurchase);
        }

        [Fact]
        public void GameItemPriceReadsAsAmountOrDollarsAndPremiumStoreNeedsPremium()
        {
            Assert.Equal("20", Item(new GameItemPrice(20, Currency("GD", true), null)).LocalizedPriceString);
            Assert.Equal("$4.99", Item(new GameItemPrice(499, Currency("RM", false), null)).LocalizedPriceString);
            Assert.True(Item(new GameItemPrice(30, Currency("GD", true), "Premium")).IsPremiumRequired);
            Assert.False(Item(new GameItemPrice(30, Currency("GD", true), "default_store")).IsPremiumRequired);
        }

        [Fact]
        public void SeasonRewardParsesChestsWithTheirKindAndCurrenciesWithTheirAmount()
        {
            var chest = Assert.Single(SeasonReward.Parse("chest_3_gold"));
            Assert.Equal((RewardType.Chest, 3, "Gold"), (chest.type, chest.amount, chest.id));
            var gold = Assert.Single(SeasonReward.Parse("gold_100"));
            Assert.Equal((RewardType.Gold, 100), (gold.type, gold.amount));
            Assert.Throws<ArgumentOutOfRangeException>(() => SeasonReward.Parse("coins_5"));
        }

        [Fact]
        public void ChestOpenPriceIsTheTimeLeftInGoldRoundedUpAndAtLeastOne()
        {
            Assert.Equal("6", new Chest { duration = 3_600_000 }.GetOpenPrice(600_000));
            Assert.Equal("1", new Chest { openTime = DateTime.Now.AddSeconds(-5).ToString("o") }.GetOpenPrice(600_000));
        }
    }
}
