using System;
using ElteVan.Mimicry.Seasons.Chests;
using ElteVan.Mimicry.Seasons.Rewards;
using ElteVan.Mimicry.Shop;
using ElteVan.Mimicry.User;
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
            Assert.Contains("rulesMenu/sectionText \"Rules/Monster\"", output);
            Assert.Contains("Router: /character", output);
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
