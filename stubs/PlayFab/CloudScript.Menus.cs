// Stand-in for the CloudScript functions the main menus call (the game's server, not rebuilt): a plain stand-in
// answering from the local store in the shapes the client's models read; rewards move currencies, statistics and items.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using PlayFab.ClientModels;
using PlayFab.Json;

namespace PlayFab
{
    internal static class CloudScriptMenus
    {
        private const int MaxSkillLevel = 15;
        // As many game chests as the chest panel has cells.
        private const int ChestSlots = 3;
        private static readonly Random random = new();

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Register()
        {
            CloudScript.Add("upgradeSkill", UpgradeSkill);
            CloudScript.Add("pullDailyTasksAndStates", (account, _) => DailyTasks(account));
            CloudScript.Add("rewardDailyTask", RewardDailyTask);
            CloudScript.Add("rewardSeason", RewardSeason);
            CloudScript.Add("pullChestsState", (account, _) => Chests(account));
            CloudScript.Add("rewardFreeChest", (account, args) => RewardChest(account, args as string, true));
            CloudScript.Add("rewardGameChest", (account, args) => RewardChest(account, args as string, false));
            CloudScript.Add("openGameChest", (account, args) => OpenChest(account, args as string));
            CloudScript.Add("enqueueGameChest", (account, args) => SetChestStatus(FindChest(account, args as string), "Queued"));
            CloudScript.Add("buyGameChest", BuyGameChest);
            CloudScript.Add("getLeaderboard", (account, _) => Leaderboard(account));
            CloudScript.Add("requestFriendship", (account, args) => AddTo(Player(args), "FriendRequests", account.PlayFabId));
            CloudScript.Add("acceptFriendship", AcceptFriendship);
            CloudScript.Add("declineFriendship", (account, args) => Remove(Arr(account, "FriendRequests"), args));
            CloudScript.Add("revokeFriendship", RevokeFriendship);
            CloudScript.Add("sendGiftToFriend", SendGift);
            CloudScript.Add("sendInvitation", (account, args) => AddTo(Player(Obj(args).GetValueOrDefault("friendPlayFabId")), "Invitations", args));
            CloudScript.Add("redeemReferral", RedeemReferral);
            CloudScript.Add("rewardPromoActivity", RewardPromo);
            CloudScript.Add("consumeItem", ConsumeItem);
            CloudScript.Add("purchaseItem", PurchaseItem);
            CloudScript.Add("consumeAdRewards", ConsumeAdRewards);
            CloudScript.Add("handleGoldPurchase", (account, _) => Stored(account, "CurrentOffer", "getCurrentOffer"));
        }

        private static object Untyped(object value) =>
            value == null ? null : PlayFabSimpleJson.DeserializeObject<object>(PlayFabSimpleJson.SerializeObject(value));

        private static JsonObject Obj(object value) => Untyped(value) as JsonObject ?? new JsonObject();

        private static int Int(object value) => value == null ? 0 : Convert.ToInt32(value, CultureInfo.InvariantCulture);

        private static string Str(JsonObject obj, string key) => obj.GetValueOrDefault(key) as string;

        private static Exception Error(string message, PlayFabErrorCode code = PlayFabErrorCode.InvalidParams) => new PlayFabStoreException(code, message);

        private static string Token() => Guid.NewGuid().ToString("N");

        private static object Config(string name) => Untyped(PlayFabStore.Title.Functions.GetValueOrDefault(name));

        /// <summary>
        /// The player's stored value under the key, first taken from the title's configured one.
        /// </summary>
        private static object Stored(Account account, string key, string config)
        {
            var value = account.ScriptData.GetValueOrDefault(key) ?? Config(config);
            return account.ScriptData[key] = value is JsonObject or JsonArray ? value : Untyped(value);
        }

        private static JsonArray Arr(Account account, string key)
        {
            if (account.ScriptData.GetValueOrDefault(key) is not JsonArray list)
            {
                account.ScriptData[key] = list = Untyped(account.ScriptData.GetValueOrDefault(key)) as JsonArray ?? new JsonArray();
            }
            return list;
        }

        private static Account Player(object playFabId) =>
            PlayFabStore.FindPlayer(playFabId as string) ?? throw Error("Invalid input parameters: PlayFabId", PlayFabErrorCode.AccountNotFound);

        private static object AddTo(Account account, string key, object value)
        {
            var list = Arr(account, key);
            list.Remove(value);
            list.Add(value);
            return null;
        }

        private static object Remove(JsonArray list, object value)
        {
            list.Remove(value);
            return null;
        }

        private static void Pay(Account account, string currency, int amount)
        {
            var balance = account.Currencies.GetValueOrDefault(currency);
            if (balance < amount)
            {
                throw Error(currency, PlayFabErrorCode.InsufficientFunds);
            }
            account.Currencies[currency] = balance - amount;
        }

        private static void AddStatistic(Account account, string name, int amount) =>
            account.Statistics[name] = account.Statistics.GetValueOrDefault(name) + amount;

        /// <summary>
        /// Grants one reward ({type, id, amount}, as SeasonReward reads it) and returns it.
        /// </summary>
        private static JsonObject Grant(Account account, JsonObject reward)
        {
            var amount = Int(reward.GetValueOrDefault("amount"));
            switch (Str(reward, "type"))
            {
                case "Silver": account.Currencies["SL"] = account.Currencies.GetValueOrDefault("SL") + amount; break;
                case "Gold": account.Currencies["GD"] = account.Currencies.GetValueOrDefault("GD") + amount; break;
                case "XpSeason": AddStatistic(account, "XP_SEASON", amount); break;
                case "Jeton": AddStatistic(account, "JETON", amount); break;
                case "Chest":
                    var game = Arr(Chests(account), "game");
                    var type = Str(reward, "id");
                    var chest = new JsonObject { ["id"] = Guid.NewGuid().ToString("N"), ["type"] = type, ["status"] = "Closed", ["duration"] = Duration(type) };
                    // A chest takes an empty or rewarded slot, else a new one up to the chest panel's cells; with none free it is lost.
                    var slot = game.FindIndex(entry => entry is not JsonObject held || Str(held, "status") == "Rewarded");
                    if (slot >= 0)
                    {
                        game[slot] = chest;
                    }
                    else if (game.Count < ChestSlots)
                    {
                        game.Add(chest);
                    }
                    break;
                case "Skin":
                    account.Inventory.Add(new ItemInstance { ItemId = Str(reward, "id"), ItemInstanceId = Guid.NewGuid().ToString("N"), PurchaseDate = DateTime.UtcNow });
                    break;
            }
            return reward;
        }

        private static JsonObject Reward(string type, int amount, string id = null) => new() { ["type"] = type, ["id"] = id, ["amount"] = amount };

        /// <summary>
        /// A player reward ({xp, silver, gold, itemId}) given as XP, currencies and an item.
        /// </summary>
        private static JsonObject GrantPlayerReward(Account account, JsonObject reward)
        {
            Grant(account, Reward("Jeton", Int(reward.GetValueOrDefault("xp"))));
            Grant(account, Reward("Silver", Int(reward.GetValueOrDefault("silver"))));
            Grant(account, Reward("Gold", Int(reward.GetValueOrDefault("gold"))));
            if (Str(reward, "itemId") is { Length: > 0 } itemId)
            {
                Grant(account, Reward("Skin", 1, itemId));
            }
            return reward;
        }

        private static JsonArray Arr(JsonObject obj, string key)
        {
            if (obj.GetValueOrDefault(key) is not JsonArray list)
            {
                obj[key] = list = new JsonArray();
            }
            return list;
        }

        private static int Level(Account account)
        {
            var jeton = account.Statistics.GetValueOrDefault("JETON");
            return (Config("getLevels") as JsonArray ?? new JsonArray()).Cast<JsonObject>()
                .LastOrDefault(level => Int(level["jeton"]) <= jeton) is { } found ? Int(found["level"]) : 1;
        }

        private static object UpgradeSkill(Account account, object args)
        {
            var request = Obj(args);
            var type = Str(request, "type");
            var name = Str(request, "name");
            var config = Obj(Config("getSkillsConfig"));
            var skillConfig = (config.GetValueOrDefault(type) as JsonArray ?? new JsonArray()).Cast<JsonObject>().FirstOrDefault(skill => Str(skill, "name") == name)
                ?? throw Error("Invalid input parameters: skill " + type + "/" + name);
            var skills = account.ReadOnlyData.TryGetValue("player_skills", out var json) ? Obj(PlayFabSimpleJson.DeserializeObject<object>(json)) : new JsonObject();
            var list = Arr(skills, type);
            Arr(skills, type == "human" ? "monster" : "human");
            var skill = list.Cast<JsonObject>().FirstOrDefault(candidate => Str(candidate, "name") == name);
            var next = skill == null ? 1 : Int(skill["level"]) + 1;
            if (next > MaxSkillLevel)
            {
                throw Error("skill level is maximum");
            }
            var spent = new[] { "human", "monster" }.Sum(key => Arr(skills, key).Cast<JsonObject>().Sum(candidate => Int(candidate["level"])));
            if (Level(account) * 3 - spent < 1)
            {
                throw Error("insufficient points");
            }
            var cost = (config.GetValueOrDefault("costs") as JsonArray ?? new JsonArray()).Cast<JsonObject>().First(candidate => Int(candidate["level"]) == next);
            var gold = next > Int(skillConfig.GetValueOrDefault("silverLevels"));
            Pay(account, gold ? "GD" : "SL", Int(cost[gold ? "gold" : "silver"]));
            if (skill == null)
            {
                list.Add(skill = new JsonObject { ["name"] = name });
            }
            skill["level"] = next;
            account.ReadOnlyData["player_skills"] = PlayFabSimpleJson.SerializeObject(skills);
            return null;
        }

        private static JsonArray DailyTasks(Account account)
        {
            var stored = Arr(account, "DailyTasksAndStates");
            var today = DateTime.UtcNow.ToString("yyyy-MM-dd");
            if (stored.Count == 0 || stored.Cast<JsonObject>().Any(entry => Str(Obj(entry["task"]), "date") != today))
            {
                stored.Clear();
                foreach (var task in (Config("pullDailyTasksAndStates") as JsonArray ?? new JsonArray()).Cast<JsonObject>())
                {
                    task["date"] = today;
                    stored.Add(new JsonObject
                    {
                        ["task"] = task, ["state"] = new JsonObject { ["path"] = Str(task, "id"), ["count"] = 0, ["status"] = "Initial" }
                    });
                }
            }
            return stored;
        }

        private static object RewardDailyTask(Account account, object args)
        {
            var entry = DailyTasks(account).Cast<JsonObject>().FirstOrDefault(candidate => Str(Obj(candidate["task"]), "id") == args as string)
                ?? throw Error("Invalid input parameters: taskId");
            var state = (JsonObject)entry["state"];
            if (Str(state, "status") != "Completed")
            {
                throw Error("Task is not completed");
            }
            state["status"] = "Rewarded";
            return Grant(account, Obj(((JsonObject)entry["task"])["reward"]));
        }

        /// <summary>
        /// A player without premium membership is answered as the client reads it (code 1331, "Premium").
        /// </summary>
        private static void RequirePremium(Account account)
        {
            if (account.ScriptData.GetValueOrDefault("PremiumMembership") == null)
            {
                throw Error("Premium", (PlayFabErrorCode)1331);
            }
        }

        /// <summary>
        /// Sells an item of the title's own catalog (getCatalogItems) at its price; one with premium prices only to a premium member.
        /// </summary>
        private static object PurchaseItem(Account account, object args)
        {
            var request = Obj(args);
            var itemId = Str(request, "itemId");
            var item = (Config("getCatalogItems") as JsonArray ?? new JsonArray()).Cast<JsonObject>().FirstOrDefault(candidate => Str(candidate, "ItemId") == itemId)
                ?? throw Error("Item " + itemId + " not found", PlayFabErrorCode.ItemNotFound);
            var premiumPrices = Obj(PlayFabSimpleJson.DeserializeObject<object>(Str(item, "CustomData") ?? "{}")).GetValueOrDefault("premiumVirtualCurrencyPrices");
            if (premiumPrices != null)
            {
                RequirePremium(account);
            }
            var currency = Str(Obj(request.GetValueOrDefault("price")), "currency") ?? "";
            var price = Obj(premiumPrices ?? item.GetValueOrDefault("VirtualCurrencyPrices")).GetValueOrDefault(currency) ?? throw Error("Invalid input parameters: price");
            Pay(account, currency, Int(price));
            // A chest sold in the shop opens at once: the answer carries its rolled rewards.
            var reward = ChestConfig(itemId).ContainsKey("type")
                ? new JsonObject { ["type"] = "Chest", ["id"] = itemId, ["amount"] = 1, ["rewards"] = RollChest(account, itemId) }
                : Grant(account, Reward("Skin", 1, itemId));
            return new JsonObject { ["rewards"] = new JsonArray { reward }, ["token"] = Token() };
        }

        private static object RewardSeason(Account account, object args)
        {
            var request = Obj(args);
            var track = Str(request, "track");
            var index = Int(request.GetValueOrDefault("index"));
            var cursor = (Config("getSeasonCursors") as JsonArray ?? new JsonArray()).Cast<JsonObject>().LastOrDefault(candidate => candidate.GetValueOrDefault("season") != null)
                ?? throw Error("No season");
            var rewards = Obj(Obj(cursor["season"])["rewards"]);
            var xp = (JsonArray)rewards["xp"];
            var trackRewards = (JsonArray)rewards[track == "Premium" ? "rewardsPremium" : "rewardsFree"];
            if (track == "Premium")
            {
                RequirePremium(account);
            }
            var states = Arr(account, "SeasonsStates");
            var state = states.Cast<JsonObject>().FirstOrDefault(candidate => Int(candidate["seasonIndex"]) == Int(cursor["index"]));
            if (state == null)
            {
                states.Add(state = new JsonObject { ["seasonIndex"] = cursor["index"], ["freeRewardedCount"] = 0, ["premiumRewardedCount"] = 0 });
            }
            var countKey = track == "Premium" ? "premiumRewardedCount" : "freeRewardedCount";
            if (index != Int(state[countKey]) || index >= trackRewards.Count || Int(xp[index]) > account.Statistics.GetValueOrDefault("XP_SEASON"))
            {
                throw Error("Reward is not available");
            }
            state[countKey] = index + 1;
            return new JsonObject { ["rewards"] = new JsonArray { Grant(account, Obj(trackRewards[index])) }, ["token"] = Token() };
        }

        private static JsonObject ChestConfig(string type) =>
            (Config("getChestsConfigs") as JsonArray ?? new JsonArray()).Cast<JsonObject>().FirstOrDefault(config => Str(config, "type") == type) ?? new JsonObject();

        private static int Duration(string type) => (ChestConfig(type).GetValueOrDefault("durations") as JsonArray)?.Select(Int).FirstOrDefault() ?? 0;

        /// <summary>
        /// The chest slots; an opening chest whose time has come reads as opened.
        /// </summary>
        private static JsonObject Chests(Account account)
        {
            var state = account.ScriptData.GetValueOrDefault("ChestsState") as JsonObject ?? Obj(account.ScriptData.GetValueOrDefault("ChestsState"));
            if (!state.ContainsKey("free"))
            {
                state["free"] = new JsonObject { ["id"] = "free", ["type"] = "Free", ["status"] = "Opened", ["duration"] = Duration("Free") };
                state["xp"] = 0;
                state["durations"] = new JsonObject();
            }
            account.ScriptData["ChestsState"] = state;
            foreach (var chest in Arr(state, "game").Cast<JsonObject>().Append((JsonObject)state["free"]))
            {
                if (Str(chest, "status") == "Opening" && DateTime.Parse(Str(chest, "openTime"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal) <= DateTime.UtcNow)
                {
                    SetChestStatus(chest, "Opened");
                }
            }
            return state;
        }

        private static JsonObject FindChest(Account account, string id)
        {
            var state = Chests(account);
            return id == "free" ? (JsonObject)state["free"]
                : Arr(state, "game").Cast<JsonObject>().FirstOrDefault(chest => Str(chest, "id") == id) ?? throw Error("Invalid input parameters: chestId");
        }

        private static object SetChestStatus(JsonObject chest, string status)
        {
            chest["status"] = status;
            chest["openTime"] = status == "Opening" ? DateTime.UtcNow.AddMilliseconds(Int(chest["duration"])).ToString("o") : null;
            return null;
        }

        private static object OpenChest(Account account, string id)
        {
            if (Arr(Chests(account), "game").Cast<JsonObject>().Any(chest => Str(chest, "status") == "Opening"))
            {
                throw Error("Another chest is opening");
            }
            return SetChestStatus(FindChest(account, id), "Opening");
        }

        private static object BuyGameChest(Account account, object args)
        {
            var chest = FindChest(account, args as string);
            var left = Str(chest, "openTime") is { } openTime
                ? (DateTime.Parse(openTime, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal) - DateTime.UtcNow).TotalMilliseconds
                : Int(chest["duration"]);
            var perGold = Math.Max(1, Int(ChestConfig(Str(chest, "type")).GetValueOrDefault("durationPerGold")));
            Pay(account, "GD", Math.Max(1, (int)Math.Ceiling(left / perGold)));
            return SetChestStatus(chest, "Opened");
        }

        private static object RewardChest(Account account, string id, bool free)
        {
            var chest = FindChest(account, id);
            if (Str(chest, "status") != "Opened")
            {
                throw Error("Chest is not opened");
            }
            var rewards = RollChest(account, Str(chest, "type"));
            SetChestStatus(chest, free ? "Opening" : "Rewarded");
            return rewards;
        }

        private static JsonArray RollChest(Account account, string type)
        {
            var rewards = new JsonArray();
            foreach (var config in (ChestConfig(type).GetValueOrDefault("rewards") as JsonArray ?? new JsonArray()).Cast<JsonObject>())
            {
                Roll(account, config, rewards);
            }
            return rewards;
        }

        /// <summary>
        /// One reward config: "And" gives each child, "Or" one child by chance, else an amount (value or from..to).
        /// </summary>
        private static void Roll(Account account, JsonObject config, JsonArray rewards)
        {
            var children = (config.GetValueOrDefault("rewards") as JsonArray ?? new JsonArray()).Cast<JsonObject>().ToList();
            switch (Str(config, "type"))
            {
                case "And":
                    children.ForEach(child => Roll(account, child, rewards));
                    return;
                case "Or":
                    var pick = random.NextDouble() * children.Sum(child => Convert.ToDouble(child.GetValueOrDefault("chance") ?? 1.0));
                    foreach (var child in children)
                    {
                        pick -= Convert.ToDouble(child.GetValueOrDefault("chance") ?? 1.0);
                        if (pick < 0)
                        {
                            Roll(account, child, rewards);
                            return;
                        }
                    }
                    return;
                default:
                    var amount = config.ContainsKey("value") ? Int(config["value"]) : random.Next(Int(config.GetValueOrDefault("from")), Int(config.GetValueOrDefault("to")) + 1);
                    rewards.Add(Grant(account, Reward(Str(config, "type") == "Xp" ? "XpSeason" : Str(config, "type"), amount)));
                    return;
            }
        }

        private static object Leaderboard(Account account)
        {
            var rows = account.Friends.Select(PlayFabStore.FindPlayer).Where(friend => friend != null).Append(account)
                .OrderByDescending(player => player.Statistics.GetValueOrDefault("XP_SEASON"))
                .Select((player, index) => (player, row: new JsonObject
                {
                    ["rank"] = index + 1, ["displayName"] = player.DisplayName,
                    ["flag"] = player.ScriptData.GetValueOrDefault("Flag"), ["xp"] = player.Statistics.GetValueOrDefault("XP_SEASON")
                }))
                .ToList();
            return new JsonObject { ["top"] = rows.Select(pair => pair.row).ToList(), ["player"] = rows.First(pair => pair.player == account).row };
        }

        private static object AcceptFriendship(Account account, object args)
        {
            var friend = Player(args);
            Remove(Arr(account, "FriendRequests"), friend.PlayFabId);
            foreach (var (one, other) in new[] { (account, friend), (friend, account) })
            {
                if (!one.Friends.Contains(other.PlayFabId))
                {
                    one.Friends.Add(other.PlayFabId);
                }
            }
            return null;
        }

        private static object RevokeFriendship(Account account, object args)
        {
            var friend = Player(args);
            account.Friends.Remove(friend.PlayFabId);
            friend.Friends.Remove(account.PlayFabId);
            return null;
        }

        private static object SendGift(Account account, object args)
        {
            var request = Obj(args);
            var friend = Player(request.GetValueOrDefault("friendId"));
            if (!account.Friends.Contains(friend.PlayFabId))
            {
                throw Error("GiftInvalid");
            }
            foreach (var pair in Obj(request.GetValueOrDefault("gift")))
            {
                var amount = Int(pair.Value);
                if (amount > 0)
                {
                    Pay(account, pair.Key, amount);
                    friend.Currencies[pair.Key] = friend.Currencies.GetValueOrDefault(pair.Key) + amount;
                }
            }
            return new JsonObject { ["token"] = Token() };
        }

        private static object RedeemReferral(Account account, object args)
        {
            // "referrer" in the read-only data marks a player who came by a referral (it opens /referral); the redeemed code is kept apart.
            if (account.ScriptData.ContainsKey("ReferralRedeemed"))
            {
                throw Error("ReferralAlreadyUsed");
            }
            var referrer = Player(Str(Obj(args), "referrerId"));
            if (referrer == account)
            {
                throw Error("ReferralNotAvailable");
            }
            account.ScriptData["ReferralRedeemed"] = referrer.PlayFabId;
            var config = Obj(Config("getReferralConfig"));
            GrantPlayerReward(referrer, Obj(config.GetValueOrDefault("referrerReward")));
            return new JsonObject { ["reward"] = GrantPlayerReward(account, Obj(config.GetValueOrDefault("referralReward"))), ["token"] = Token() };
        }

        private static object RewardPromo(Account account, object args)
        {
            var promo = Str(Obj(args), "promo");
            var promos = Obj(Stored(account, "PromoRewards", "getPromoRewards"));
            if (!promos.TryGetValue(promo ?? "", out var reward))
            {
                throw Error("Invalid input parameters: promo");
            }
            promos.Remove(promo);
            account.ScriptData["PromoRewards"] = promos;
            return new JsonObject { ["reward"] = GrantPlayerReward(account, Obj(reward)), ["token"] = Token() };
        }

        /// <summary>
        /// Uses up an owned item and gives the rewards its catalog entry's custom data lists.
        /// </summary>
        private static object ConsumeItem(Account account, object args)
        {
            var itemId = Str(Obj(args), "itemId");
            var instance = account.Inventory.FirstOrDefault(item => item.ItemId == itemId) ?? throw Error("Item " + itemId + " is not owned", PlayFabErrorCode.ItemNotFound);
            account.Inventory.Remove(instance);
            var catalogItem = PlayFabStore.Title.Catalog.FirstOrDefault(item => item.ItemId == itemId);
            var rewards = Obj(catalogItem?.CustomData == null ? null : PlayFabSimpleJson.DeserializeObject<object>(catalogItem.CustomData)).GetValueOrDefault("rewards") as JsonArray ?? new JsonArray();
            return new JsonObject { ["rewards"] = rewards.Cast<JsonObject>().Select(reward => Grant(account, reward)).ToList(), ["token"] = Token() };
        }

        /// <summary>
        /// Gives the rewards named by the ad placements ("gold_10") watched since the last call.
        /// </summary>
        private static object ConsumeAdRewards(Account account, object args)
        {
            var consumed = Obj(account.ScriptData.GetValueOrDefault("AdRewardsConsumed"));
            var rewards = new JsonArray();
            foreach (var placement in PlayFabStore.Title.AdPlacements)
            {
                var match = Regex.Match(placement.RewardName ?? "", "^([a-z]+)_([0-9]+)$", RegexOptions.IgnoreCase);
                var views = account.AdViews.GetValueOrDefault(placement.PlacementId);
                for (var view = Int(consumed.GetValueOrDefault(placement.PlacementId)); match.Success && view < views; view++)
                {
                    var type = char.ToUpperInvariant(match.Groups[1].Value[0]) + match.Groups[1].Value.Substring(1);
                    rewards.Add(Grant(account, Reward(type, int.Parse(match.Groups[2].Value))));
                }
                consumed[placement.PlacementId] = views;
            }
            account.ScriptData["AdRewardsConsumed"] = consumed;
            return new JsonObject { ["rewards"] = rewards, ["token"] = Token() };
        }
    }
}
