// Stand-in for the PlayFab game server (the title's back end): accounts and logins, user data with permissions,
// virtual currencies, title data and news, catalog and store purchases, server time, Facebook links and custom ids.
// Its seed data is PlayFabSeed.json beside this file; its state is kept in the data folder, so a second run finds it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using PlayFab.ClientModels;

namespace PlayFab
{
	public static class PlayFabServer
	{
		public class Failure : Exception
		{
			public readonly PlayFabError Error;
			public Failure(PlayFabErrorCode code, string message, string detailKey = null) : base(message)
			{
				Error = new PlayFabError { Error = code, ErrorMessage = message };
				if (detailKey != null) Error.ErrorDetails[detailKey] = new List<string> { message };
			}
		}

		public class Account
		{
			public string PlayFabId { get; set; }
			public string Username { get; set; }
			public string Email { get; set; }
			public string Password { get; set; }
			public string DisplayName { get; set; }
			public string FacebookId { get; set; }
			public string CustomId { get; set; }
			public DateTime Created { get; set; }
			public Dictionary<string, int> Currency { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, DataEntry> Data { get; set; } = new Dictionary<string, DataEntry>();
			public List<ItemEntry> Inventory { get; set; } = new List<ItemEntry>();
			public List<string> RecoveryEmails { get; set; } = new List<string>();
		}
		public class DataEntry { public string Value { get; set; } public bool Public { get; set; } public DateTime LastUpdated { get; set; } }
		public class ItemEntry { public string ItemId { get; set; } public string DisplayName { get; set; } public string InstanceId { get; set; } public DateTime PurchaseDate { get; set; } }
		public class CatalogEntry { public string ItemId { get; set; } public string DisplayName { get; set; } public Dictionary<string, uint> VirtualCurrencyPrices { get; set; } }
		public class StoreEntry { public string CatalogVersion { get; set; } public List<CatalogEntry> Items { get; set; } }
		public class NewsEntry { public string Title { get; set; } public string Body { get; set; } public DateTime Timestamp { get; set; } }
		public class SeedAccount : Account { public Dictionary<string, string> UserData { get; set; } }
		public class Seed
		{
			public Dictionary<string, string> TitleData { get; set; }
			public List<NewsEntry> News { get; set; }
			public Dictionary<string, List<CatalogEntry>> Catalogs { get; set; }
			public Dictionary<string, StoreEntry> Stores { get; set; }
			public Dictionary<string, int> InitialVirtualCurrency { get; set; }
			public List<SeedAccount> Accounts { get; set; }
		}
		public class State
		{
			public List<Account> Accounts { get; set; } = new List<Account>();
			public double ClockOffsetSeconds { get; set; }
			public int NextId { get; set; } = 1;
		}

		static Seed seed;
		static State state;
		static string statePath;

		/// <summary>The title data (tests may change it for their run).</summary>
		public static Dictionary<string, string> TitleData => SeedData.TitleData;

		/// <summary>The account the client is signed in to, or null.</summary>
		public static string Session { get; private set; }

		static Seed SeedData => seed ?? (seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "PlayFabSeed.json"))));

		/// <summary>The server's state, loaded from the data folder (or made from the seed) on first use.</summary>
		public static State Data
		{
			get
			{
				string path = Path.Combine(UnityEngine.Engine.DataPath, "PlayFabServer.json");
				if (state != null && path == statePath) return state;
				statePath = path;
				if (File.Exists(path)) state = JsonSerializer.Deserialize<State>(File.ReadAllText(path));
				else
				{
					state = new State();
					foreach (var a in SeedData.Accounts)
					{
						a.Data = a.UserData.ToDictionary(p => p.Key, p => new DataEntry { Value = p.Value, Public = true, LastUpdated = Now });
						a.UserData = null;
						state.Accounts.Add(JsonSerializer.Deserialize<Account>(JsonSerializer.Serialize<Account>(a)));
					}
				}
				return state;
			}
		}

		static void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(statePath));
			File.WriteAllText(statePath, JsonSerializer.Serialize(state));
		}

		/// <summary>The server's clock (UTC).</summary>
		public static DateTime Now => DateTime.UtcNow.AddSeconds(state?.ClockOffsetSeconds ?? 0);

		/// <summary>Tests: moves the server's clock forward.</summary>
		public static void MoveClock(TimeSpan by)
		{
			Data.ClockOffsetSeconds += by.TotalSeconds;
			Save();
		}

		public static Account FindByUsername(string username) =>
			Data.Accounts.FirstOrDefault(a => a.Username != null && string.Equals(a.Username, username, StringComparison.OrdinalIgnoreCase));
		public static Account FindByEmail(string email) =>
			Data.Accounts.FirstOrDefault(a => a.Email != null && string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase));
		public static Account FindById(string id) => Data.Accounts.FirstOrDefault(a => a.PlayFabId == id);

		static Account Current
		{
			get
			{
				var a = Session == null ? null : FindById(Session);
				if (a == null) throw new Failure(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method");
				return a;
			}
		}

		static LoginResult SignIn(Account a, bool created)
		{
			Session = a.PlayFabId;
			return new LoginResult { PlayFabId = a.PlayFabId, NewlyCreated = created };
		}

		static Account Create()
		{
			// spread over all sixteen digits, as PlayFab's ids are (the game tells players apart by the first ten)
			var a = new Account { PlayFabId = ((ulong)Data.NextId++ * 0x9E3779B97F4A7C15UL).ToString("X16"), Created = Now };
			foreach (var c in SeedData.InitialVirtualCurrency) a.Currency[c.Key] = c.Value;
			Data.Accounts.Add(a);
			return a;
		}

		static void CheckPassword(string password)
		{
			if (string.IsNullOrEmpty(password) || password.Length < 6 || password.Length > 100)
				throw new Failure(PlayFabErrorCode.InvalidParams, "Password must be between 6 and 100 characters.", "Password");
		}

		static bool ValidEmail(string email) => email != null && Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");

		// ---- accounts ----
		public static LoginResult LoginWithPlayFab(LoginWithPlayFabRequest r)
		{
			if (string.IsNullOrEmpty(r.Username)) throw new Failure(PlayFabErrorCode.InvalidParams, "Username must be between 3 and 20 characters.", "Username");
			CheckPassword(r.Password);
			var a = FindByUsername(r.Username) ?? throw new Failure(PlayFabErrorCode.AccountNotFound, "User not found");
			if (a.Password != r.Password) throw new Failure(PlayFabErrorCode.InvalidUsernameOrPassword, "Invalid username or password");
			return SignIn(a, false);
		}

		public static LoginResult LoginWithEmailAddress(LoginWithEmailAddressRequest r)
		{
			if (!ValidEmail(r.Email)) throw new Failure(PlayFabErrorCode.InvalidParams, "Email address is not valid.", "Email");
			CheckPassword(r.Password);
			var a = FindByEmail(r.Email) ?? throw new Failure(PlayFabErrorCode.AccountNotFound, "User not found");
			if (a.Password != r.Password) throw new Failure(PlayFabErrorCode.InvalidEmailOrPassword, "Invalid email address or password");
			return SignIn(a, false);
		}

		static string FacebookUser(string token) =>
			Facebook.Unity.AccessToken.UserIdOf(token) ?? throw new Failure(PlayFabErrorCode.InvalidFacebookToken, "Invalid Facebook token");

		public static LoginResult LoginWithFacebook(LoginWithFacebookRequest r)
		{
			string fb = FacebookUser(r.AccessToken);
			var a = Data.Accounts.FirstOrDefault(x => x.FacebookId == fb);
			if (a != null) return SignIn(a, false);
			if (r.CreateAccount != true) throw new Failure(PlayFabErrorCode.AccountNotFound, "User not found");
			a = Create();
			a.FacebookId = fb;
			var result = SignIn(a, true);
			Save();
			return result;
		}

		public static LinkFacebookAccountResult LinkFacebookAccount(LinkFacebookAccountRequest r)
		{
			var me = Current;
			string fb = FacebookUser(r.AccessToken);
			var other = Data.Accounts.FirstOrDefault(x => x.FacebookId == fb);
			if (other != null && other != me && r.ForceLink != true)
				throw new Failure(PlayFabErrorCode.LinkedAccountAlreadyClaimed, "Another user is already linked to this account");
			if (me.FacebookId != null && me.FacebookId != fb) throw new Failure(PlayFabErrorCode.AccountAlreadyLinked, "Account already linked to another Facebook account");
			if (other != null) other.FacebookId = null;
			me.FacebookId = fb;
			Save();
			return new LinkFacebookAccountResult();
		}

		/// <summary>
		/// No account is created here. A custom id with no account fails with AccountNotFound,
		/// whereas PlayFab creates one when the request's CreateAccount is true.
		/// </summary>
		public static LoginResult LoginWithCustomID(LoginWithCustomIDRequest r)
		{
			if (string.IsNullOrEmpty(r.CustomId)) throw new Failure(PlayFabErrorCode.InvalidParams, "CustomId is required", "CustomId");
			var a = Data.Accounts.FirstOrDefault(x => x.CustomId == r.CustomId) ?? throw new Failure(PlayFabErrorCode.AccountNotFound, "User not found");
			return SignIn(a, false);
		}

		// An account has one custom id: a new link takes the place of the one before.
		public static LinkCustomIDResult LinkCustomID(LinkCustomIDRequest r)
		{
			var me = Current;
			if (string.IsNullOrEmpty(r.CustomId)) throw new Failure(PlayFabErrorCode.InvalidParams, "CustomId is required", "CustomId");
			// There is no check whether another account already holds this custom id, and
			// ForceLink plays no part. PlayFab refuses a custom id that is linked elsewhere unless
			// ForceLink is set. Here two accounts can end up sharing one id, and LoginWithCustomID
			// then signs in whichever comes first in Data.Accounts.
			me.CustomId = r.CustomId;
			Save();
			return new LinkCustomIDResult();
		}

		public static RegisterPlayFabUserResult RegisterPlayFabUser(RegisterPlayFabUserRequest r)
		{
			if (r.Username == null || r.Username.Length < 3 || r.Username.Length > 20 || !Regex.IsMatch(r.Username, "^[A-Za-z0-9]+$"))
				throw new Failure(PlayFabErrorCode.InvalidParams, "Username must be between 3 and 20 characters.", "Username");
			CheckPassword(r.Password);
			if (!ValidEmail(r.Email)) throw new Failure(PlayFabErrorCode.InvalidParams, "Email address is not valid.", "Email");
			if (FindByUsername(r.Username) != null) throw new Failure(PlayFabErrorCode.UsernameNotAvailable, "Username not available", "Username");
			if (FindByEmail(r.Email) != null) throw new Failure(PlayFabErrorCode.EmailAddressNotAvailable, "Email address not available", "Email");
			var a = Create();
			a.Username = r.Username;
			a.Email = r.Email;
			a.Password = r.Password;
			a.DisplayName = r.DisplayName;
			SignIn(a, true);
			Save();
			return new RegisterPlayFabUserResult { PlayFabId = a.PlayFabId };
		}

		public static UpdateUserTitleDisplayNameResult UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest r)
		{
			var me = Current;
			if (string.IsNullOrEmpty(r.DisplayName) || r.DisplayName.Length < 3 || r.DisplayName.Length > 25)
				throw new Failure(PlayFabErrorCode.InvalidParams, "DisplayName must be between 3 and 25 characters.", "DisplayName");
			if (Data.Accounts.Any(a => a != me && a.DisplayName == r.DisplayName))
				throw new Failure(PlayFabErrorCode.NameNotAvailable, "Name not available");
			me.DisplayName = r.DisplayName;
			Save();
			return new UpdateUserTitleDisplayNameResult { DisplayName = me.DisplayName };
		}

		/// <summary>
		/// Only PlayFabId and Username are filled. PlayFab's account info also carries the email,
		/// the title display name, the Facebook link and the creation time, which this stub leaves
		/// unset.
		/// </summary>
		static UserAccountInfo Info(Account a) => new UserAccountInfo
		{
			PlayFabId = a.PlayFabId,
			Username = a.Username
		};

		public static GetAccountInfoResult GetAccountInfo(GetAccountInfoRequest r)
		{
			var me = Current;
			Account a = r.PlayFabId != null ? FindById(r.PlayFabId)
				: r.Username != null ? FindByUsername(r.Username)
				: r.Email != null ? FindByEmail(r.Email)
				: r.TitleDisplayName != null ? Data.Accounts.FirstOrDefault(x => x.DisplayName == r.TitleDisplayName) : me;
			if (a == null) throw new Failure(PlayFabErrorCode.AccountNotFound, "User not found");
			return new GetAccountInfoResult { AccountInfo = Info(a) };
		}

		public static SendAccountRecoveryEmailResult SendAccountRecoveryEmail(SendAccountRecoveryEmailRequest r)
		{
			// No email is sent. The call only appends the server time in round-trip ("o") form to
			// the account's RecoveryEmails, which can be read back through FindByEmail.
			if (!ValidEmail(r.Email)) throw new Failure(PlayFabErrorCode.InvalidParams, "Email address is not valid.", "Email");
			var a = FindByEmail(r.Email) ?? throw new Failure(PlayFabErrorCode.AccountNotFound, "User not found");
			a.RecoveryEmails.Add(Now.ToString("o"));
			Save();
			return new SendAccountRecoveryEmailResult();
		}

		// ---- data ----
		static Dictionary<string, UserDataRecord> Records(Account a, IEnumerable<string> keys, bool onlyPublic) =>
			a.Data.Where(p => (keys == null || keys.Contains(p.Key)) && (!onlyPublic || p.Value.Public))
				.ToDictionary(p => p.Key, p => new UserDataRecord
				{
					Value = p.Value.Value
				});

		/// <summary>
		/// Only the user data and virtual currency flags of InfoRequestParameters are honoured.
		/// PlayFab can also return account info, inventory, statistics and more, which this stub
		/// never fills.
		/// </summary>
		public static GetPlayerCombinedInfoResult GetPlayerCombinedInfo(GetPlayerCombinedInfoRequest r)
		{
			var me = Current;
			var a = r.PlayFabId == null ? me : FindById(r.PlayFabId) ?? throw new Failure(PlayFabErrorCode.AccountNotFound, "User not found");
			var p = r.InfoRequestParameters ?? throw new Failure(PlayFabErrorCode.InvalidParams, "InfoRequestParameters is required", "InfoRequestParameters");
			return new GetPlayerCombinedInfoResult
			{
				PlayFabId = a.PlayFabId,
				InfoResultPayload = new GetPlayerCombinedInfoResultPayload
				{
					UserData = p.GetUserData ? Records(a, null, a != me) : null,
					UserVirtualCurrency = p.GetUserVirtualCurrency ? new Dictionary<string, int>(a.Currency) : null
				}
			};
		}

		public static UpdateUserDataResult UpdateUserData(UpdateUserDataRequest r)
		{
			var me = Current;
			if (r.Data != null)
				foreach (var p in r.Data)
				{
					if (p.Value == null) me.Data.Remove(p.Key);
					else me.Data[p.Key] = new DataEntry { Value = p.Value, Public = r.Permission == UserDataPermission.Public, LastUpdated = Now };
				}
			if (r.KeysToRemove != null)
				foreach (string k in r.KeysToRemove) me.Data.Remove(k);
			Save();
			return new UpdateUserDataResult();
		}

		public static GetUserDataResult GetUserData(GetUserDataRequest r)
		{
			var me = Current;
			var a = r.PlayFabId == null ? me : FindById(r.PlayFabId) ?? throw new Failure(PlayFabErrorCode.AccountNotFound, "User not found");
			return new GetUserDataResult { Data = Records(a, r.Keys, a != me) };
		}

		/// <summary>
		/// Unlike PlayFab's client API, where these calls need a logged-in player, GetTitleData,
		/// GetTitleNews and GetTime answer without reading Current.
		/// </summary>
		public static GetTitleDataResult GetTitleData(GetTitleDataRequest r) =>
			new GetTitleDataResult { Data = SeedData.TitleData.Where(p => r.Keys == null || r.Keys.Contains(p.Key)).ToDictionary(p => p.Key, p => p.Value) };

		public static GetTitleNewsResult GetTitleNews(GetTitleNewsRequest r) => new GetTitleNewsResult
		{
			News = SeedData.News.OrderByDescending(n => n.Timestamp).Take(r.Count ?? 10)
				.Select(n => new TitleNewsItem { Title = n.Title, Body = n.Body, Timestamp = n.Timestamp }).ToList()
		};

		public static GetTimeResult GetTime(GetTimeRequest r) => new GetTimeResult { Time = Now };

		// ---- economy ----
		static ModifyUserVirtualCurrencyResult Modify(string currency, int change)
		{
			var me = Current;
			if (!SeedData.InitialVirtualCurrency.ContainsKey(currency ?? ""))
				throw new Failure(PlayFabErrorCode.InvalidVirtualCurrency, "Invalid virtual currency", "VirtualCurrency");
			me.Currency.TryGetValue(currency, out int balance);
			me.Currency[currency] = balance + change;
			Save();
			// This result is empty, where PlayFab's gives the new Balance, the BalanceChange and
			// the VirtualCurrency.
			return new ModifyUserVirtualCurrencyResult();
		}

		/// <summary>
		/// Both calls always go through here. In PlayFab a client may add or subtract currency only
		/// if the title's API feature settings allow it.
		/// </summary>
		public static ModifyUserVirtualCurrencyResult AddUserVirtualCurrency(AddUserVirtualCurrencyRequest r) => Modify(r.VirtualCurrency, r.Amount);
		public static ModifyUserVirtualCurrencyResult SubtractUserVirtualCurrency(SubtractUserVirtualCurrencyRequest r) => Modify(r.VirtualCurrency, -r.Amount);

		static List<CatalogEntry> Catalog(string version) =>
			SeedData.Catalogs.TryGetValue(version ?? "", out var c) ? c : throw new Failure(PlayFabErrorCode.InvalidParams, "Catalog not found", "CatalogVersion");

		public static GetCatalogItemsResult GetCatalogItems(GetCatalogItemsRequest r)
		{
			var me = Current;
			return new GetCatalogItemsResult
			{
				Catalog = Catalog(r.CatalogVersion).Select(i => new CatalogItem
				{
					ItemId = i.ItemId, DisplayName = i.DisplayName,
					VirtualCurrencyPrices = new Dictionary<string, uint>(i.VirtualCurrencyPrices)
				}).ToList()
			};
		}

		static StoreEntry Store(string id, string catalog) =>
			SeedData.Stores.TryGetValue(id ?? "", out var s) && s.CatalogVersion == catalog ? s : throw new Failure(PlayFabErrorCode.InvalidParams, "Store not found", "StoreId");

		public static GetStoreItemsResult GetStoreItems(GetStoreItemsRequest r)
		{
			var me = Current;
			var store = Store(r.StoreId, r.CatalogVersion);
			return new GetStoreItemsResult
			{
				Store = store.Items.Select(i => new StoreItem { ItemId = i.ItemId, VirtualCurrencyPrices = new Dictionary<string, uint>(i.VirtualCurrencyPrices) }).ToList()
			};
		}

		public static PurchaseItemResult PurchaseItem(PurchaseItemRequest r)
		{
			var me = Current;
			var prices = r.StoreId != null ? Store(r.StoreId, r.CatalogVersion).Items : Catalog(r.CatalogVersion);
			var entry = prices.FirstOrDefault(i => i.ItemId == r.ItemId) ?? throw new Failure(PlayFabErrorCode.ItemNotFound, "Item not found");
			if (!entry.VirtualCurrencyPrices.TryGetValue(r.VirtualCurrency ?? "", out uint price))
				throw new Failure(PlayFabErrorCode.WrongVirtualCurrency, "Wrong virtual currency");
			if (price != r.Price) throw new Failure(PlayFabErrorCode.WrongPrice, "Wrong price");
			me.Currency.TryGetValue(r.VirtualCurrency, out int balance);
			if (balance < price) throw new Failure(PlayFabErrorCode.InsufficientFunds, "Insufficient funds");
			me.Currency[r.VirtualCurrency] = balance - (int)price;
			string name = Catalog(r.CatalogVersion).FirstOrDefault(i => i.ItemId == r.ItemId)?.DisplayName;
			var item = new ItemEntry { ItemId = r.ItemId, DisplayName = name, InstanceId = Guid.NewGuid().ToString("N").Substring(0, 16), PurchaseDate = Now };
			me.Inventory.Add(item);
			Save();
			// Only DisplayName and PurchaseDate are set on the returned item. PlayFab's
			// ItemInstance also gives ItemId, ItemInstanceId and the price paid, so the stored
			// InstanceId never reaches the client here.
			return new PurchaseItemResult
			{
				Items = new List<ItemInstance> { new ItemInstance { DisplayName = item.DisplayName, PurchaseDate = item.PurchaseDate } }
			};
		}

		public static GetPlayFabIDsFromFacebookIDsResult GetPlayFabIDsFromFacebookIDs(GetPlayFabIDsFromFacebookIDsRequest r)
		{
			var me = Current;
			return new GetPlayFabIDsFromFacebookIDsResult
			{
				Data = (r.FacebookIDs ?? new List<string>()).Select(id => new FacebookPlayFabIdPair
				{
					FacebookId = id,
					PlayFabId = Data.Accounts.FirstOrDefault(a => a.FacebookId == id)?.PlayFabId
				}).ToList()
			};
		}
	}
}
