using ElteVan.Mimicry.Character.Monsters;
using ElteVan.Mimicry.Character.Skins;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Game.Reports;
using ElteVan.Mimicry.Seasons.Chests;
using ElteVan.Mimicry.Seasons.Rewards;
using ElteVan.Mimicry.Seasons.Tasks;
using ElteVan.Mimicry.User.Invitations;
using ElteVan.Mimicry.User.PlayFab.Data;
using ElteVan.Mimicry.UI.Menus.Components;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Observables;
using PlayFab;
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using SemVer = ElteVan.Mimicry.Utility.SemVer;

namespace ElteVan.Mimicry.User.PlayFab
{
	public static class PlayFabFunctions
	{
		private static readonly Logger functionLogger = Logger.Create(typeof(PlayFabFunctions), LogLevel.Trace);
		/// <summary>
		/// The title data key maps version strings or ranges to CloudScript revision numbers. The
		/// value is refreshed at most once an hour.
		/// </summary>
		private static readonly CachedObservable<Dictionary<string, int>> revisionsCache = new(() => PlayFabClientAPIAsync.GetTitleData<Dictionary<string, int>>("cloud_script_revisions"), TimeSpan.FromHours(1));
		/// <summary>
		/// The resolved revision is cached for an hour too, so a new revision mapping may take up
		/// to two hours to reach a running client.
		/// </summary>
		private static readonly CachedObservable<CloudScriptRevision> revisionCache = new(GetCloudScriptRevision, TimeSpan.FromHours(1));
		/// <summary>
		/// This is the current single-use token for the reward call chain. A null value means a new
		/// one must be fetched through getLockToken.
		/// </summary>
		private static string lockToken;

		/// <summary>
		/// Seeds the revision map with data already loaded elsewhere, which avoids a separate
		/// title-data fetch on startup.
		/// </summary>
		public static async Task SetPreloadedRevisions(Dictionary<string, int> revisions)
		{
			await revisionsCache.SetValue(revisions);
		}

		#region PLAYER PROPERTIES

		#region REWARDS

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task<List<Resource<PlayerReward>>> HandleGameEvents(List<PlayFabGameEvent> events)
		{
			return Execute<List<Resource<PlayerReward>>>("handleGameEvents", events);
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task<Dictionary<GameMode, Dictionary<string, PlayerReward>>> GetRewards()
		{
			return Execute<Dictionary<GameMode, Dictionary<string, PlayerReward>>>("getRewards");
		}

		#endregion

		#region STATISTICS

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task<List<MatchLeaderboardItem>> GetMatchLeaderboard()
		{
			return Execute<List<MatchLeaderboardItem>>("getMatchLeaderboard");
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task<LastMatchReward> GetLastMatchReward()
		{
			return Execute<LastMatchReward>("getLastMatchReward");
		}

		#endregion

		#region LEVELLING

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task<List<CharacterLevelInfo>> GetLevels()
		{
			return Execute<List<CharacterLevelInfo>>("getLevels");
		}

		#endregion

		#region FLAGS

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task<string> GetFlag(string playerId = null)
		{
			return Execute<string>("getFlag", playerId);
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task SetFlag(string value)
		{
			return Execute("setFlag", value);
		}

		#endregion

		#region FRIENDS

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task RequestFriendship(string playFabId)
		{
			return Execute("requestFriendship", playFabId);
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task AcceptFriendship(string playFabId)
		{
			return Execute("acceptFriendship", playFabId);
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task DeclineFriendship(string playFabId)
		{
			return Execute("declineFriendship", playFabId);
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task RevokeFriendship(string playFabId)
		{
			return Execute("revokeFriendship", playFabId);
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task SendGiftToFriend(string friendId, int gold, int silver)
		{
			// Rejects a gift with no positive amount on the client side, in the same exception
			// form the backend uses. A negative amount still passes if the other amount is
			// positive.
			if (gold <= 0 && silver <= 0)
			{
				throw new PlayFabScriptExecutionException("sendGiftToFriend", PlayFabErrorCode.InvalidParams,
					"GiftInvalid");
			}

			// The backend result carries only the next token, so the one-argument WithToken
			// overload returns the holder itself.
			return WithToken(token => Execute<TokenHolder>("sendGiftToFriend", new SendGiftToFriendRequest
			{
				friendId = friendId,
				gift = new Dictionary<string, int>
				{
					{ "GD", gold },
					{ "SL", silver }
				},
				token = token
			}));
		}

		#endregion

		#region INVITATIONS

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task SendInvitation(Invitation invitation)
		{
			return Execute("sendInvitation", invitation);
		}

		#endregion

		#region REPORTS

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task<GroupData> ReportUser(string playerId, ReportReason reason, string comment)
		{
			return Execute<GroupData>("reportUser", new
			{
				playerId,
				reason,
				comment
			});
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task<GroupData> GetGroupData()
		{
			return Execute<GroupData>("getGroupData");
		}

		#endregion

		#region PROMOS

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task<Dictionary<string, PlayerReward>> GetPromoRewards()
		{
			return Execute<Dictionary<string, PlayerReward>>("getPromoRewards");
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task<PlayerReward> RewardPromoActivity(string promo)
		{
			return WithToken(token => Execute<RewardPromoActivityResult>("rewardPromoActivity", new RewardPromoActivityRequest
			{
				token = token,
				promo = promo
			}), result => result.reward);
		}

		#endregion

		#region SKILLS

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task<SkillsConfig> GetSkillsConfig()
		{
			return Execute<SkillsConfig>("getSkillsConfig");
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task UpgradeSkill(string type, string name)
		{
			return Execute("upgradeSkill", new
			{
				type,
				name
			});
		}

		#endregion

		#region OFFERS

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task<Offer> GetCurrentOffer()
		{
			return Execute<Offer>("getCurrentOffer");
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task<Offer> HandleGoldPurchase(string storeId)
		{
			return Execute<Offer>("handleGoldPurchase", storeId);
		}

		#endregion

		#region REFERRALS

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task<ReferralConfig> GetReferralConfig()
		{
			return Execute<ReferralConfig>("getReferralConfig");
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task<PlayerReward> RedeemReferral(string referrerId)
		{
			return WithToken(token => Execute<RedeemReferralResult>("redeemReferral", new RedeemReferralRequest
			{
				token = token,
				referrerId = referrerId
			}), result => result.reward);
		}

		#endregion

		#region LEADERBOARDS

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task<SeasonCursor[]> GetSeasonCursors()
		{
			return Execute<SeasonCursor[]>("getSeasonCursors");
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task<Leaderboard> GetLeaderboard(int seasonIndex)
		{
			return Execute<Leaderboard>("getLeaderboard", seasonIndex);
		}

		#endregion

		#region SEASONS: TASKS

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task<DailyTaskAndState[]> PullDailyTasksAndStates()
		{
			return Execute<DailyTaskAndState[]>("pullDailyTasksAndStates");
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task<MembershipModel> GetPremiumMembership(string playerId = null)
		{
			return Execute<MembershipModel>("getPremiumMembership", playerId);
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task<SeasonReward> RewardDailyTask(string taskId)
		{
			return Execute<SeasonReward>("rewardDailyTask", taskId);
		}

		#endregion

		#region SEASONS: REWARDS

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task<SeasonState[]> GetSeasonsStates()
		{
			return Execute<SeasonState[]>("getSeasonsStates");
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task<RewardsStatuses> GetSeasonRewardsStatuses()
		{
			return Execute<RewardsStatuses>("getSeasonRewardsStatuses");
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task<SeasonReward[]> RewardSeason(SeasonTrack track, int index)
		{
			return WithToken(token => Execute<RewardSeasonResult>("rewardSeason", new RewardSeasonRequest
			{
				track = track,
				index = index,
				token = token
			}), result => result.rewards);
		}

		#endregion

		#region CHESTS

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task<ChestConfig[]> GetChestsConfigs()
		{
			return Execute<ChestConfig[]>("getChestsConfigs");
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task<ChestsState> PullChestsState()
		{
			return Execute<ChestsState>("pullChestsState");
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task<SeasonReward[]> RewardFreeChest(string chestId)
		{
			return Execute<SeasonReward[]>("rewardFreeChest", chestId);
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task OpenGameChest(string chestId)
		{
			return Execute("openGameChest", chestId);
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task EnqueueGameChest(string chestId)
		{
			return Execute("enqueueGameChest", chestId);
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task BuyGameChest(string chestId)
		{
			return Execute("buyGameChest", chestId);
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task<SeasonReward[]> RewardGameChest(string chestId)
		{
			return Execute<SeasonReward[]>("rewardGameChest", chestId);
		}

		#endregion

		#endregion

		#region MARKETPLACE

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task DeletePlayer()
		{
			return Execute("deletePlayer");
		}

		#endregion

		#region PURCHASES

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task<StartCustomPurchaseResult> StartCustomPurchase(string itemId)
		{
			return Execute<StartCustomPurchaseResult>("startCustomPurchase", new StartCustomPurchaseRequest
			{
				itemId = itemId
			});
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task<PayForCustomPurchaseResult> PayForCustomPurchase(string orderId, string providerName, string currency)
		{
			return Execute<PayForCustomPurchaseResult>("payForCustomPurchase", new PayForCustomPurchaseRequest
			{
				orderId = orderId,
				providerName = providerName,
				currency = currency
			});
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task ReplaceRuStorePurchase(string orderId, global::RuStore.BillingClient.PaymentSuccess success)
		{
			return Execute("replaceRuStorePurchase", new
			{
				orderId = orderId,
				success = success
			});
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task<TransactionStatus> GetCustomPurchaseStatus(string orderId)
		{
			return Execute<TransactionStatus>("getCustomPurchaseStatus", orderId);
		}

		#endregion

		#region CATALOG

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task<CatalogItem[]> GetCustomCatalogItems()
		{
			return Execute<CatalogItem[]>("getCatalogItems");
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task<ExpandedReward[]> PurchaseCustomCatalogItem(string itemId, uint price, string currency)
		{
			return WithToken(token =>
			{
				return Execute<CustomCatalogPurchaseItemResult>("purchaseItem", new CustomCatalogPurchaseItemRequest
				{
					itemId = itemId,
					price = new Price
					{
						amount = price,
						currency = currency
					},
					token = token
				});
			}, result => result.rewards);
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task<ExpandedReward[]> ConsumeItem(string itemId)
		{
			return WithToken(token => Execute<CustomCatalogConsumeItemResult>("consumeItem", new CustomCatalogConsumeItemRequest
			{
				itemId = itemId,
				token = token
			}), result => result.rewards);
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task<ExpandedReward[]> ConsumeAdRewards()
		{
			return WithToken(token => Execute<CustomCatalogConsumeItemResult>("consumeAdRewards", new TokenHolder
			{
				token = token
			}), result => result.rewards);
		}

		#endregion

		#region SKINS

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task<bool> ValidateSkin(string playerId, SkinData skin)
		{
			return Execute<bool>("validateSkin", new
			{
				playerId,
				skin
			});
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task<SkinData> GetCurrentSkin()
		{
			return Execute<SkinData>("getCurrentSkin");
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task SetCurrentSkin(SkinData data)
		{
			return Execute("setCurrentSkin", data);
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task<MonsterType> GetCurrentMonster()
		{
			return Execute<MonsterType>("getCurrentMonster");
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task SetCurrentMonster(MonsterType data)
		{
			return Execute("setCurrentMonster", data);
		}

		#endregion

		#region MODIFIERS

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task SetDisplayName(string value)
		{
			// Rejects names on the local bad-word list before any network call. The error is
			// shaped like a server-side InvalidParams so callers handle both the same way.
			if (BadTextManager.Contains(value))
			{
				throw new PlayFabScriptExecutionException("setDisplayName", PlayFabErrorCode.InvalidParams,
					"Bad words");
			}

			return Execute("setDisplayName", value);
		}

		#endregion

		#region PRELOAD

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task<Dictionary<string, object>> PreloadGameData()
		{
			return Execute<Dictionary<string, object>>("preloadGameData");
		}

		#endregion

		#region OTHER

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task<string> CreateBot()
		{
			return Execute<string>("createBot");
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task RemoveBot(string botId)
		{
			return Execute("removeBot", botId);
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task<string[]> GetBots()
		{
			return Execute<string[]>("getBots");
		}

		#endregion

		#region DEBUG

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task<int> Test68()
		{
			return Execute<int>("test68");
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task<int> Ping(int counter)
		{
			return Execute<int>("ping", counter);
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task Throw(string message)
		{
			return Execute("throw", message);
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task ThrowCloudScriptError()
		{
			return Execute("throwCloudScriptError");
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task ThrowCloudScriptAPIRequestError()
		{
			return Execute("throwCloudScriptAPIRequestError");
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task ThrowPurchaseError()
		{
			return Execute("throwPurchaseError");
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task WrapJavaScriptError()
		{
			return Execute("wrapJavaScriptError");
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task WrapApiError()
		{
			return Execute("wrapApiError");
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task<Resource<string>> GetResourceCtor(string message)
		{
			return Execute<Resource<string>>("resourceCtor", message);
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task<Resource<string>> GetResourceCatch(string message)
		{
			return Execute<Resource<string>>("resourceCatch", message);
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task LogCallers()
		{
			return Execute("logCallers");
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task<Resource<string>> SerializeApiError()
		{
			return Execute<Resource<string>>("serializeApiError");
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task<Resource<string>> ApiError()
		{
			return Execute<Resource<string>>("apiError");
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task<double> LogDuration(string durationStr)
		{
			return Execute<double>("logDuration", durationStr);
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task LogTitleValue(string key)
		{
			return Execute("logTitleValue", key);
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task LogProcess()
		{
			return Execute("logProcess");
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task LogLeaderboard()
		{
			return Execute("logLeaderboard");
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		public static Task<ExecuteCloudScriptResult> IncrementTestStatisticVersion()
		{
			// Returns the raw CloudScript result without deserialising it.
			return Execute("incrementTestStatisticVersion");
		}

		#endregion

		#region LOW LEVEL

		/// <summary>
		/// Guarantees the next call to PlayFab function is atomic,
		/// thus it has a unique token, even if there was an exception during the call
		/// </summary>
		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		private static Task<TOut> WithToken<TOut>(Func<string, Task<TOut>> func)
			where TOut : TokenHolder
		{
			// Overload for backend results that are themselves the token holder; the identity
			// selector returns the whole holder.
			return WithToken(func, result => result);
		}

		/// <summary>
		/// Guarantees the next call to PlayFab function is atomic,
		/// thus it has a unique token, even if there was an exception during the call
		/// </summary>
		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		private static async Task<TOut> WithToken<THolder, TOut>(Func<string, Task<THolder>> func, Func<THolder, TOut> resultSelector)
			where THolder : TokenHolder
		{
			// Lazily fetches a token only when none is held. It is reset to null after any
			// failure, so the next tokenised call after an error always asks the backend for a
			// fresh token. The token is never reused after a failed call.
			if (lockToken == null)
				lockToken = await GetLockToken();

			try
			{
				// The current token is handed to the backend call, and the token it returns
				// becomes the one for the next call. This chains each reward call onto the
				// previous one. Two overlapping calls could both send the same token, because
				// nothing here serialises them.
				var holder = await func(lockToken);
				// Stores the server-issued successor token before projecting the result, so a
				// throwing resultSelector still leaves the chain on the new token.
				lockToken = holder.token;
				return resultSelector(holder);
			}
			catch (Exception)
			{
				// Any exception, including a deserialisation failure after the server accepted the
				// call, drops the token. It is not known whether the server consumed it, so a
				// fresh one is requested next time.
				lockToken = null;
				// Rethrows with the original stack, so callers see the same PlayFab or
				// serialization exception as an untokenised call.
				throw;
			}
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		private static Task<string> GetLockToken()
		{
			return Execute<string>("getLockToken");
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		private static async Task<TOut> ExecuteResource<TOut>(string name, object args = null)
			where TOut : new()
		{
			var resource = await Execute<Resource<TOut>>(name, args);
			var error = resource.error;

			if (error != null)
			{
				// A custom JavaScript error thrown by the script is unwrapped when it can be
				// recognised. Otherwise the raw error is kept.
				var success = PlayFabScriptExecutionException
					.TryGetCustomJavascriptError(error, out var customError);

				throw new PlayFabScriptExecutionException(name, success ? customError : error);
			}

			return resource.data;
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		private static async Task<TOut> Execute<TOut>(string name, object args = null)
		{
			// Every typed call goes through the untyped Execute, so revision selection, log
			// forwarding and script-error conversion apply to it as well.
			var result = await Execute(name, args);

			// When the backend reports the result as too large, there is no FunctionResult to
			// parse, so this fails fast with the expected type's name.
			if (result.FunctionResultTooLarge == true)
			{
				throw new SerializationException("Result is too large to deserialize as " + typeof(TOut).Name);
			}

			// The function result arrives as a loosely typed object. Serialising it back to JSON
			// with the PlayFab serializer and then deserialising it as TOut gives a typed value.
			var serializer = PluginManager.GetPlugin<ISerializerPlugin>(PluginContract.PlayFab_Serializer);
			var serialized = serializer.SerializeObject(result.FunctionResult);

			try
			{
				return serializer.DeserializeObject<TOut>(serialized);
			}
			catch (Exception exception)
			{
				// The raw JSON is included so a mismatch between script output and the client
				// model can be diagnosed from the log.
				throw new SerializationException("Could not deserialize result $" + serialized + " as $" + typeof(TOut).Name, exception);
			}
		}

		/// <exception cref="PlayFabScriptExecutionException"/> Generic script errors. JSON-specific errors.
		/// <exception cref="PlayFabException"/> Generic PlayFab errors. Most of these are ignorable and retryable errors.
		private static async Task<ExecuteCloudScriptResult> Execute(string name, object args = null)
		{
			// Resolves which CloudScript revision to target before every call. This is normally
			// served from cache.
			var cloudScriptRevision = await revisionCache.GetValue();

			// The option and the specific revision number select either the live revision or a
			// pinned one.
			var response = await PlayFabClientAPIAsync.ExecuteCloudScript(name, args, cloudScriptRevision.option, cloudScriptRevision.specific);

			// When the logs are too large, the backend drops them, so only a warning is emitted
			// for this call.
			if (response.LogsTooLarge == true)
			{
				functionLogger.Warn(name, "logs are too large");
			}
			else
			{
				// Script log levels are mapped onto the local logger. A missing log list is
				// treated as empty.
				foreach (var log in response.Logs ?? new List<LogStatement>())
				{
					switch (log.Level)
					{
						// Unknown levels are silently ignored. Null data is logged as an empty
						// string.
						case "Debug":
							functionLogger.Trace(name, log.Message, log.Data ?? "");
							break;
						case "Info":
							functionLogger.Log(name, log.Message, log.Data ?? "");
							break;
						case "Warning":
							functionLogger.Warn(name, log.Message, log.Data ?? "");
							break;
						case "Error":
							functionLogger.Error(name, log.Message, log.Data ?? "");
							break;
					}
				}
			}

			// Script errors arrive inside a successful response, so they are converted into
			// exceptions here. Callers never receive a result that carries an error.
			if (response.Error != null)
			{
				var success = PlayFabScriptExecutionException
					.TryGetCustomJavascriptError(response.Error, out var customError);

				throw new PlayFabScriptExecutionException(name, success ? customError : response.Error);
			}

			return response;
		}

		private static async Task<CloudScriptRevision> GetCloudScriptRevision()
		{
			// Both the app version and every key in title data must parse as SemVer. A malformed
			// key will fail here rather than being skipped.
			var version = SemVer.Parse(UnityEngine.Application.version);

			// Revisions come from a separate hour-long cache. After SetPreloadedRevisions, no
			// title-data request is needed until that cache expires.
			var configurations = (await revisionsCache.GetValue()).Select(pair => (SemVer.Parse(pair.Key), pair.Value)).ToArray();

			// An exact version match wins first. With keys "1.2.0" and "1.x" and app version
			// 1.2.0, the "1.2.0" revision is used even if "1.x" appears earlier in the dictionary.
			if (configurations.TryGetFirst((config) => version.Equals(config.Item1), out var value)) return CloudScriptRevision.Specific(value.Item2);
			// If nothing matches exactly, falls back to the first key the app version satisfies.
			// Dictionary order decides between several satisfying keys, so overlapping ranges
			// should map to the same revision.
			if (configurations.TryGetFirst((config) => version.Satisfies(config.Item1), out var value2)) return CloudScriptRevision.Specific(value2.Item2);

			// Neither match applies, so the call runs against the live CloudScript revision.
			return CloudScriptRevision.Live;
		}
		#endregion
	}
}
