// Stand-in for PlayFab's title and player storage: a working replacement; accounts live in memory and
// in playfab-store.json in the data folder, the title's data comes from TitleData.json beside the code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PlayFab.ClientModels;
using PlayFab.DataModels;
using PlayFab.Json;

namespace PlayFab
{
    internal class PlayFabStoreException : Exception
    {
        public readonly PlayFabErrorCode Code;
        public readonly Dictionary<string, List<string>> Details;

        public PlayFabStoreException(PlayFabErrorCode code, string message, Dictionary<string, List<string>> details = null) : base(message)
        {
            Code = code;
            Details = details;
        }
    }

    internal class TitleConfig
    {
        public Dictionary<string, string> TitleData = new();
        public List<CatalogItem> Catalog = new();
        public Dictionary<string, List<StoreItem>> Stores = new();
        public Dictionary<string, int> StartingBalances = new();
        public List<AdPlacementDetails> AdPlacements = new();
        public Dictionary<string, Dictionary<string, int>> AdRewards = new();
        public List<string> PaymentProviders = new();
        public Dictionary<string, object> Functions = new();
    }

    internal class Order
    {
        public string StoreId;
        public List<ItemPurchaseRequest> Items;
        public TransactionStatus Status;
    }

    internal class Account
    {
        public string PlayFabId;
        public string EntityId;
        public DateTime Created;
        public string CustomId;
        public string Email;
        public string Password;
        public string Username;
        public string DisplayName;
        public string SteamId;
        public string BanReason;
        public DateTime? BannedUntil;
        public Dictionary<string, string> ReadOnlyData = new();
        public Dictionary<string, int> Statistics = new();
        public Dictionary<string, int> Currencies = new();
        public List<ItemInstance> Inventory = new();
        public List<string> Friends = new();
        public Dictionary<string, int> AdViews = new();
        public Dictionary<string, Order> Orders = new();
        public List<Dictionary<string, object>> DeviceReports = new();
        public Dictionary<string, object> ScriptData = new();
    }

    internal static class PlayFabStore
    {
        public static readonly object Lock = new();
        private const string EntityType = "title_player_account";
        private static readonly Random random = new();
        private static string loadedPath;
        private static List<Account> accounts = new();
        private static TitleConfig title;

        public static PlayFabAuthenticationContext Session { get; private set; }
        public static bool IsLoggedIn => Session != null;
        public static Account Current => Find(Session.PlayFabId);

        public static TitleConfig Title
        {
            get
            {
                EnsureLoaded();
                return title ??= LoadTitle();
            }
        }

        private static string StorePath => Path.Combine(UnityEngine.Application.persistentDataPath, "playfab-store.json");

        private static TitleConfig LoadTitle()
        {
            foreach (var path in new[] { "TitleData.json", Path.Combine("PlayFab", "TitleData.json") })
            {
                var full = Path.Combine(AppContext.BaseDirectory, path);
                if (File.Exists(full))
                {
                    var config = PlayFabSimpleJson.DeserializeObject<TitleConfig>(File.ReadAllText(full));
                    // Title-data keys in playfab-title-data.json in the data folder replace the file's values.
                    var overrides = Path.Combine(UnityEngine.Application.persistentDataPath, "playfab-title-data.json");
                    if (File.Exists(overrides))
                    {
                        foreach (var pair in PlayFabSimpleJson.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(overrides)))
                        {
                            config.TitleData[pair.Key] = pair.Value;
                        }
                    }
                    return config;
                }
            }
            UnityEngine.Debug.LogWarning("PlayFab title data file TitleData.json not found; the title has no data");
            return new TitleConfig();
        }

        /// <summary>
        /// Reads the saved accounts once per data folder (tests switch folders).
        /// </summary>
        private static void EnsureLoaded()
        {
            var path = StorePath;
            if (path + "#" + UnityEngine.Application.DataFolderGeneration == loadedPath)
            {
                return;
            }
            loadedPath = path + "#" + UnityEngine.Application.DataFolderGeneration;
            Session = null;
            title = null;
            accounts = File.Exists(path) ? PlayFabSimpleJson.DeserializeObject<List<Account>>(File.ReadAllText(path)) : new List<Account>();
        }

        public static void Save()
        {
            EnsureLoaded();
            File.WriteAllText(StorePath, PlayFabSimpleJson.SerializeObject(accounts));
        }

        private static Account Find(string playFabId)
        {
            EnsureLoaded();
            return accounts.FirstOrDefault(account => account.PlayFabId == playFabId);
        }

        private static Account FindBy(Func<Account, bool> predicate)
        {
            EnsureLoaded();
            return accounts.FirstOrDefault(predicate);
        }

        private static string NewId(int bytes) => string.Concat(Enumerable.Range(0, bytes).Select(_ => random.Next(256).ToString("X2")));

        private static PlayFabStoreException Invalid(string field, string message) =>
            new(PlayFabErrorCode.InvalidParams, "Invalid input parameters", new Dictionary<string, List<string>> { [field] = new() { message } });

        public static void Logout() => Session = null;

        public static Account FindPlayer(string playFabId) => Find(playFabId);

        public static void Delete(Account account)
        {
            accounts.Remove(account);
            Session = null;
        }

        public static T NotConfigured<T>(string feature) =>
            throw new PlayFabStoreException(PlayFabErrorCode.FeatureNotConfiguredForTitle, feature + " is not configured for this title");

        public static T Unpaid<T>() => throw new PlayFabStoreException(PlayFabErrorCode.InvalidReceipt, "Receipt is not valid: no payment was made");

        private static Account Create()
        {
            var account = new Account
            {
                PlayFabId = NewId(8),
                EntityId = NewId(8),
                Created = DateTime.UtcNow,
                Currencies = new Dictionary<string, int>(Title.StartingBalances)
            };
            accounts.Add(account);
            return account;
        }

        /// <summary>
        /// A ban with a reason and no end is permanent.
        /// </summary>
        private static bool IsBanned(Account account) => account.BannedUntil == null ? account.BanReason != null : account.BannedUntil > DateTime.UtcNow;

        private static LoginResult Login(Account account, bool created, GetPlayerCombinedInfoRequestParams infoRequest)
        {
            if (IsBanned(account))
            {
                throw new PlayFabStoreException(PlayFabErrorCode.AccountBanned, "The account making this request is currently banned",
                    new Dictionary<string, List<string>> { [account.BanReason ?? ""] = new() { account.BannedUntil?.ToString("yyyy-MM-ddTHH:mm:ss") ?? "Indefinite" } });
            }
            Session = new PlayFabAuthenticationContext
            {
                ClientSessionTicket = account.PlayFabId + "-" + NewId(16),
                EntityToken = NewId(16),
                PlayFabId = account.PlayFabId,
                EntityId = account.EntityId,
                EntityType = EntityType
            };
            return new LoginResult
            {
                AuthenticationContext = Session,
                PlayFabId = account.PlayFabId,
                SessionTicket = Session.ClientSessionTicket,
                NewlyCreated = created,
                InfoResultPayload = Payload(account, infoRequest)
            };
        }

        public static LoginResult LoginWithCustomId(LoginWithCustomIDRequest request)
        {
            if (string.IsNullOrEmpty(request.CustomId))
            {
                throw Invalid("CustomId", "The CustomId field is required.");
            }
            var account = FindBy(candidate => candidate.CustomId == request.CustomId);
            if (account == null && request.CreateAccount != true)
            {
                throw new PlayFabStoreException(PlayFabErrorCode.AccountNotFound, "User not found");
            }
            var created = account == null;
            if (created)
            {
                account = Create();
                account.CustomId = request.CustomId;
            }
            return Login(account, created, request.InfoRequestParameters);
        }

        public static LoginResult LoginWithEmail(LoginWithEmailAddressRequest request)
        {
            CheckEmailAndPassword(request.Email, request.Password);
            var account = FindBy(candidate => string.Equals(candidate.Email, request.Email, StringComparison.OrdinalIgnoreCase));
            if (account == null || account.Password != request.Password)
            {
                throw new PlayFabStoreException(PlayFabErrorCode.InvalidEmailOrPassword, "Invalid email address or password");
            }
            return Login(account, false, request.InfoRequestParameters);
        }

        private static void CheckEmailAndPassword(string email, string password)
        {
            if (string.IsNullOrEmpty(email))
            {
                throw Invalid("Email", "The Email field is required.");
            }
            if (!System.Text.RegularExpressions.Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
            {
                throw Invalid("Email", "Email address is not valid.");
            }
            if (string.IsNullOrEmpty(password))
            {
                throw Invalid("Password", "The Password field is required.");
            }
            if (password.Length < 6 || password.Length > 100)
            {
                throw Invalid("Password", "Password must be between 6 and 100 characters.");
            }
        }

        private static void CheckEmailFree(string email)
        {
            if (FindBy(candidate => string.Equals(candidate.Email, email, StringComparison.OrdinalIgnoreCase)) != null)
            {
                throw new PlayFabStoreException(PlayFabErrorCode.EmailAddressNotAvailable, "Email address not available");
            }
        }

        public static RegisterPlayFabUserResult Register(RegisterPlayFabUserRequest request)
        {
            CheckEmailAndPassword(request.Email, request.Password);
            CheckEmailFree(request.Email);
            var account = Create();
            account.Email = request.Email;
            account.Password = request.Password;
            // The username is stored without any format check or check for being taken, whereas
            // the service rejects a username that is already in use.
            account.Username = request.Username;
            account.DisplayName = request.DisplayName;
            var login = Login(account, true, request.InfoRequestParameters);
            return new RegisterPlayFabUserResult
            {
                AuthenticationContext = login.AuthenticationContext,
                PlayFabId = login.PlayFabId,
                SessionTicket = login.SessionTicket,
                Username = account.Username
            };
        }

        public static SendAccountRecoveryEmailResult SendRecoveryEmail(SendAccountRecoveryEmailRequest request)
        {
            if (FindBy(candidate => string.Equals(candidate.Email, request.Email, StringComparison.OrdinalIgnoreCase)) == null)
            {
                throw new PlayFabStoreException(PlayFabErrorCode.AccountNotFound, "User not found");
            }
            UnityEngine.Debug.Log("[PlayFab] account recovery mail for " + request.Email + " (no mail is sent here)");
            return new SendAccountRecoveryEmailResult();
        }

        public static AddUsernamePasswordResult AddUsernamePassword(AddUsernamePasswordRequest request)
        {
            CheckEmailAndPassword(request.Email, request.Password);
            var account = Current;
            if (account.Email != null)
            {
                throw new PlayFabStoreException(PlayFabErrorCode.AccountAlreadyLinked, "This account already has an email address");
            }
            CheckEmailFree(request.Email);
            account.Email = request.Email;
            account.Password = request.Password;
            account.Username = request.Username;
            return new AddUsernamePasswordResult { Username = request.Username };
        }

        public static LinkCustomIDResult LinkCustomId(LinkCustomIDRequest request)
        {
            var account = Current;
            var holder = FindBy(candidate => candidate.CustomId == request.CustomId);
            if (holder == account)
            {
                return new LinkCustomIDResult();
            }
            if (account.CustomId != null)
            {
                throw new PlayFabStoreException(PlayFabErrorCode.AccountAlreadyLinked, "This account is already linked to a custom id");
            }
            if (holder != null && request.ForceLink != true)
            {
                throw new PlayFabStoreException(PlayFabErrorCode.LinkedAccountAlreadyClaimed, "This custom id is already linked to another account");
            }
            if (holder != null)
            {
                holder.CustomId = null;
            }
            account.CustomId = request.CustomId;
            return new LinkCustomIDResult();
        }

        /// <summary>
        /// A ticket is hex; its first 8 bytes are the Steam id (little-endian), as the Steam stand-in writes it.
        /// </summary>
        public static LinkSteamAccountResult LinkSteam(LinkSteamAccountRequest request)
        {
            byte[] ticket;
            try
            {
                ticket = Convert.FromHexString(request.SteamTicket ?? "");
            }
            catch (FormatException)
            {
                ticket = Array.Empty<byte>();
            }
            if (ticket.Length < 8)
            {
                throw new PlayFabStoreException(PlayFabErrorCode.InvalidSteamTicket, "Steam API AuthenticateUserTicket error response: invalid ticket");
            }
            var steamId = BitConverter.ToUInt64(ticket, 0).ToString();
            var account = Current;
            if (account.SteamId == steamId)
            {
                return new LinkSteamAccountResult();
            }
            if (account.SteamId != null)
            {
                throw new PlayFabStoreException(PlayFabErrorCode.AccountAlreadyLinked, "This account is already linked to a Steam account");
            }
            var holder = FindBy(candidate => candidate.SteamId == steamId);
            if (holder != null && request.ForceLink != true)
            {
                throw new PlayFabStoreException(PlayFabErrorCode.LinkedAccountAlreadyClaimed, "This Steam account is already linked to another account");
            }
            if (holder != null)
            {
                holder.SteamId = null;
            }
            account.SteamId = steamId;
            return new LinkSteamAccountResult();
        }

        public static UnlinkSteamAccountResult UnlinkSteam()
        {
            var account = Current;
            if (account.SteamId == null)
            {
                throw new PlayFabStoreException(PlayFabErrorCode.AccountNotLinked, "This account is not linked to a Steam account");
            }
            account.SteamId = null;
            return new UnlinkSteamAccountResult();
        }

        public static UserAccountInfo AccountInfo(Account account) => new()
        {
            PlayFabId = account.PlayFabId,
            Created = account.Created,
            Username = account.Username,
            TitleInfo = new UserTitleInfo { Created = account.Created, DisplayName = account.DisplayName, isBanned = IsBanned(account) },
            PrivateInfo = new UserPrivateAccountInfo { Email = account.Email },
            CustomIdInfo = account.CustomId == null ? null : new UserCustomIdInfo { CustomId = account.CustomId },
            SteamInfo = account.SteamId == null ? null : new UserSteamInfo { SteamId = account.SteamId }
        };

        /// <summary>
        /// Only account info and title data are filled in; any other parts the request asks for,
        /// such as inventory, currencies or statistics, stay null here, unlike the service's
        /// combined info.
        /// </summary>
        public static GetPlayerCombinedInfoResultPayload Payload(Account account, GetPlayerCombinedInfoRequestParams request) => request == null ? null : new()
        {
            AccountInfo = request.GetUserAccountInfo ? AccountInfo(account) : null,
            TitleData = request.GetTitleData ? Pick(Title.TitleData, request.TitleDataKeys) : null
        };

        public static GetPlayerProfileResult GetProfile() => new()
        {
            PlayerProfile = new PlayerProfileModel { PlayerId = Current.PlayFabId, DisplayName = Current.DisplayName, Created = Current.Created }
        };

        public static Dictionary<string, T> Pick<T>(Dictionary<string, T> source, List<string> keys) =>
            source.Where(pair => keys == null || keys.Contains(pair.Key)).ToDictionary(pair => pair.Key, pair => pair.Value);

        /// <summary>
        /// The readOnly flag is ignored: both user data and read-only data come from ReadOnlyData,
        /// whereas the service keeps the two apart; for another player every key is returned as
        /// well, not only the public ones.
        /// </summary>
        public static GetUserDataResult GetUserData(GetUserDataRequest request, bool readOnly)
        {
            var account = request.PlayFabId == null ? Current : Find(request.PlayFabId)
                ?? throw new PlayFabStoreException(PlayFabErrorCode.AccountNotFound, "User not found");
            // Each record reports the account's creation time as LastUpdated and Private as its
            // permission, rather than the key's own update time and permission.
            return new GetUserDataResult
            {
                Data = Pick(account.ReadOnlyData, request.Keys).ToDictionary(pair => pair.Key,
                    pair => new UserDataRecord { Value = pair.Value, LastUpdated = account.Created, Permission = UserDataPermission.Private })
            };
        }

        public static GetPlayerStatisticsResult GetStatistics(GetPlayerStatisticsRequest request) => new()
        {
            Statistics = Pick(Current.Statistics, request.StatisticNames)
                .Select(pair => new StatisticValue { StatisticName = pair.Key, Value = pair.Value }).ToList()
        };

        public static GetFriendsListResult GetFriends() => new()
        {
            Friends = Current.Friends.Select(Find).Where(friend => friend != null)
                .Select(friend => new FriendInfo { FriendPlayFabId = friend.PlayFabId, TitleDisplayName = friend.DisplayName, Username = friend.Username })
                .ToList()
        };

        private static CatalogItem CatalogItem(string itemId) =>
            Title.Catalog.FirstOrDefault(item => item.ItemId == itemId)
            ?? throw new PlayFabStoreException(PlayFabErrorCode.ItemNotFound, "Item " + itemId + " not found");

        private static Dictionary<string, uint> Prices(CatalogItem item, string storeId)
        {
            StoreItem storeItem = null;
            if (storeId != null)
            {
                if (!Title.Stores.TryGetValue(storeId, out var store))
                {
                    throw new PlayFabStoreException(PlayFabErrorCode.StoreNotFound, "Store " + storeId + " not found");
                }
                storeItem = store.FirstOrDefault(candidate => candidate.ItemId == item.ItemId)
                    ?? throw new PlayFabStoreException(PlayFabErrorCode.ItemNotFound, "Item " + item.ItemId + " is not in store " + storeId);
            }
            return storeItem?.VirtualCurrencyPrices ?? item.VirtualCurrencyPrices ?? new Dictionary<string, uint>();
        }

        /// <summary>
        /// Puts one unit of a catalog item in the inventory, with its bundled items and currencies.
        /// </summary>
        private static List<ItemInstance> Grant(Account account, CatalogItem item, string currency, uint price, string annotation)
        {
            var granted = new List<ItemInstance>();
            var now = DateTime.UtcNow;
            var instance = item.IsStackable || item.Consumable?.UsageCount != null
                ? account.Inventory.FirstOrDefault(owned => owned.ItemId == item.ItemId)
                : null;
            if (instance != null && instance.RemainingUses != null)
            {
                instance.RemainingUses += (int)(item.Consumable?.UsageCount ?? 1);
                instance.UsesIncrementedBy = (int)(item.Consumable?.UsageCount ?? 1);
            }
            else
            {
                instance = new ItemInstance
                {
                    ItemId = item.ItemId,
                    ItemInstanceId = NewId(8),
                    ItemClass = item.ItemClass,
                    CatalogVersion = item.CatalogVersion,
                    DisplayName = item.DisplayName,
                    PurchaseDate = now,
                    Expiration = item.Consumable?.UsagePeriod is uint seconds ? now.AddSeconds(seconds) : null,
                    RemainingUses = (int?)item.Consumable?.UsageCount,
                    UnitCurrency = currency,
                    UnitPrice = price,
                    Annotation = annotation
                };
                account.Inventory.Add(instance);
            }
            granted.Add(instance);
            foreach (var pair in item.Bundle?.BundledVirtualCurrencies ?? new Dictionary<string, uint>())
            {
                account.Currencies[pair.Key] = account.Currencies.GetValueOrDefault(pair.Key) + (int)pair.Value;
            }
            foreach (var bundled in item.Bundle?.BundledItems ?? new List<string>())
            {
                granted.AddRange(Grant(account, CatalogItem(bundled), currency, 0, annotation));
            }
            return granted;
        }

        public static PurchaseItemResult PurchaseItem(PurchaseItemRequest request)
        {
            var account = Current;
            var item = CatalogItem(request.ItemId);
            var prices = Prices(item, request.StoreId);
            if (request.VirtualCurrency == null || !prices.TryGetValue(request.VirtualCurrency, out var price))
            {
                throw new PlayFabStoreException(PlayFabErrorCode.WrongVirtualCurrency, "This item cannot be bought with " + request.VirtualCurrency);
            }
            if (request.Price != price)
            {
                throw new PlayFabStoreException(PlayFabErrorCode.WrongPrice, "Price does not match the item's price of " + price);
            }
            var balance = account.Currencies.GetValueOrDefault(request.VirtualCurrency);
            if (balance < price)
            {
                throw new PlayFabStoreException(PlayFabErrorCode.InsufficientFunds, "Insufficient funds");
            }
            account.Currencies[request.VirtualCurrency] = balance - (int)price;
            return new PurchaseItemResult { Items = Grant(account, item, request.VirtualCurrency, price, null) };
        }

        public static StartPurchaseResult StartPurchase(StartPurchaseRequest request)
        {
            var account = Current;
            var items = (request.Items ?? new List<ItemPurchaseRequest>()).Select(line => CatalogItem(line.ItemId)).ToList();
            uint total = 0;
            foreach (var item in items)
            {
                // Real money is priced in "RM" among the virtual currency prices, as PlayFab keeps it.
                total += Prices(item, request.StoreId).GetValueOrDefault("RM");
            }
            // A Steam order id is a 64-bit number; written without leading zeros, as the client writes Steam's.
            var orderId = OrderNumber(NewId(8)).ToString("X");
            account.Orders[orderId] = new Order { StoreId = request.StoreId, Items = request.Items, Status = TransactionStatus.Init };
            return new StartPurchaseResult
            {
                OrderId = orderId,
                Contents = items.Select(item => new CartItem
                {
                    ItemId = item.ItemId,
                    ItemClass = item.ItemClass,
                    DisplayName = item.DisplayName,
                    Description = item.Description,
                    VirtualCurrencyPrices = Prices(item, request.StoreId)
                }).ToList(),
                PaymentOptions = total == 0 ? new List<PaymentOption>() : Title.PaymentProviders
                    .Select(provider => new PaymentOption { ProviderName = provider, Currency = "RM", Price = total }).ToList(),
                VirtualCurrencyBalances = account.Currencies
            };
        }

        private static ulong OrderNumber(string orderId) => ulong.Parse(orderId, System.Globalization.NumberStyles.HexNumber);

        private static Order GetOrder(string orderId) =>
            orderId != null && Current.Orders.TryGetValue(orderId, out var order) ? order
                : throw new PlayFabStoreException(PlayFabErrorCode.PurchaseDoesNotExist, "Purchase " + orderId + " does not exist");

        /// <summary>
        /// Paying with Steam asks the Steam client to authorize the order; the order stays waiting until then.
        /// </summary>
        public static PayForPurchaseResult PayForPurchase(PayForPurchaseRequest request)
        {
            var order = GetOrder(request.OrderId);
            if (!Title.PaymentProviders.Contains(request.ProviderName))
            {
                throw new PlayFabStoreException(PlayFabErrorCode.InvalidPaymentProvider, "Payment provider " + request.ProviderName + " is not available");
            }
            if (order.Status != TransactionStatus.Init)
            {
                throw new PlayFabStoreException(PlayFabErrorCode.InvalidPurchaseTransactionStatus, "Purchase is not waiting for payment");
            }
            Steamworks.SteamUser.RequestMicroTxnAuthorization(OrderNumber(request.OrderId));
            return new PayForPurchaseResult { OrderId = request.OrderId, Status = order.Status, PurchaseCurrency = request.Currency };
        }

        public static ConfirmPurchaseResult ConfirmPurchase(ConfirmPurchaseRequest request)
        {
            var order = GetOrder(request.OrderId);
            if (order.Status != TransactionStatus.Init || !Steamworks.SteamUser.IsMicroTxnAuthorized(OrderNumber(request.OrderId)))
            {
                throw new PlayFabStoreException(PlayFabErrorCode.FailedByPaymentProvider, "The payment provider did not approve this purchase");
            }
            order.Status = TransactionStatus.Succeeded;
            var items = order.Items.SelectMany(line => Grant(Current, CatalogItem(line.ItemId), "RM", 0, line.Annotation)).ToList();
            foreach (var granted in items)
            {
                // An item that stands for a membership (CustomData "membership") makes the player a member, where getXMembership reads it.
                if (PlayFabSimpleJson.DeserializeObject<object>(CatalogItem(granted.ItemId).CustomData ?? "{}") is JsonObject data && data.GetValueOrDefault("membership") is string membership)
                {
                    Current.ScriptData[membership + "Membership"] = new MembershipModel
                    {
                        IsActive = true, MembershipId = membership, MembershipExpiration = granted.Expiration ?? DateTime.MaxValue
                    };
                }
            }
            return new ConfirmPurchaseResult { OrderId = request.OrderId, PurchaseDate = DateTime.UtcNow, Items = items };
        }

        public static GetAdPlacementsResult GetAdPlacements() => new()
        {
            AdPlacements = Title.AdPlacements.Select(placement => new AdPlacementDetails
            {
                PlacementId = placement.PlacementId,
                PlacementName = placement.PlacementName,
                RewardId = placement.RewardId,
                RewardName = placement.RewardName,
                RewardDescription = placement.RewardDescription,
                PlacementViewsResetMinutes = placement.PlacementViewsResetMinutes,
                PlacementViewsRemaining = placement.PlacementViewsRemaining - Current.AdViews.GetValueOrDefault(placement.PlacementId)
            }).ToList()
        };

        public static RewardAdActivityResult RewardAd(RewardAdActivityRequest request)
        {
            var account = Current;
            var placement = Title.AdPlacements.FirstOrDefault(candidate => candidate.PlacementId == request.PlacementId && candidate.RewardId == request.RewardId)
                ?? throw new PlayFabStoreException(PlayFabErrorCode.InvalidAdPlacementAndReward, "Invalid ad placement and reward");
            // View counts only ever grow here, and nothing resets them even though
            // PlacementViewsResetMinutes is passed through, whereas the service restores views
            // after that many minutes.
            var views = account.AdViews.GetValueOrDefault(placement.PlacementId);
            if (placement.PlacementViewsRemaining != null && views >= placement.PlacementViewsRemaining)
            {
                throw new PlayFabStoreException(PlayFabErrorCode.AllAdPlacementViewsAlreadyConsumed, "All ad placement views already consumed");
            }
            account.AdViews[placement.PlacementId] = views + 1;
            // Only the currencies listed in AdRewards are granted; granted items and statistic
            // increments always come back empty, whereas the service's rewards can carry them.
            var currencies = Title.AdRewards.GetValueOrDefault(placement.RewardId) ?? new Dictionary<string, int>();
            foreach (var pair in currencies)
            {
                account.Currencies[pair.Key] = account.Currencies.GetValueOrDefault(pair.Key) + pair.Value;
            }
            return new RewardAdActivityResult
            {
                AdActivityEventId = NewId(8),
                DebugResults = new List<string>(),
                PlacementId = placement.PlacementId,
                PlacementName = placement.PlacementName,
                PlacementViewsRemaining = placement.PlacementViewsRemaining - views - 1,
                RewardResults = new AdRewardResults { GrantedVirtualCurrencies = currencies, GrantedItems = new(), IncrementedStatistics = new() }
            };
        }

        private static string EntityFile(DataModels.EntityKey entity, string fileName)
        {
            if (entity?.Id != Current.EntityId)
            {
                throw new PlayFabStoreException(PlayFabErrorCode.NotAuthorized, "Entity " + entity?.Id + " is not this player's");
            }
            return Path.Combine(UnityEngine.Application.persistentDataPath, "playfab-files", entity.Id, Path.GetFileName(fileName));
        }

        public static InitiateFileUploadsResponse InitiateUploads(InitiateFileUploadsRequest request) => new()
        {
            Entity = request.Entity,
            UploadDetails = request.FileNames.Select(name => new InitiateFileUploadMetadata
            {
                FileName = name,
                UploadUrl = new Uri(EntityFile(request.Entity, name) + ".upload").AbsoluteUri
            }).ToList()
        };

        /// <summary>
        /// Finalizing makes the uploaded content the entity's file; aborting drops it.
        /// </summary>
        public static T FinishUploads<T>(DataModels.EntityKey entity, List<string> fileNames, bool keep) where T : SharedModels.PlayFabResultCommon, new()
        {
            foreach (var name in fileNames)
            {
                var path = EntityFile(entity, name);
                if (!File.Exists(path + ".upload"))
                {
                    throw new PlayFabStoreException(PlayFabErrorCode.FileNotFound, "No pending upload of " + name);
                }
                if (keep)
                {
                    File.Move(path + ".upload", path, true);
                }
                else
                {
                    File.Delete(path + ".upload");
                }
            }
            return new T();
        }
    }
}
