// Stand-in for the Facebook SDK for Unity (Facebook.Unity): a sign-in that logs in the user of the small graph
// in FacebookGraph.json, Graph API answers from that graph, feed shares, and the access token, kept in the data
// folder as the SDK keeps it on the device. Answers come on a later frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Facebook.MiniJSON;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;
	/// <summary>
	/// Only GET here; the SDK's HttpMethod also has POST and DELETE.
	/// </summary>
	public enum HttpMethod { GET }
	/// <summary>
	/// Only WEB here; the SDK's ShareDialogMode also has DEFAULT, NATIVE and FEED.
	/// </summary>
	public enum ShareDialogMode { WEB }

	public interface IResult
	{
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
		string RawResult { get; }
		bool Cancelled { get; }
	}
	public interface ILoginResult : IResult { }
	public interface IGraphResult : IResult { }
	public interface IShareResult : IResult { string PostId { get; } }
	public interface IAccessTokenRefreshResult : IResult { AccessToken AccessToken { get; } }

	class Result : ILoginResult, IGraphResult, IShareResult, IAccessTokenRefreshResult
	{
		public string Error { get; set; }
		public IDictionary<string, object> ResultDictionary { get; set; }
		public string RawResult { get; set; }
		public bool Cancelled { get; set; }
		public AccessToken AccessToken { get; set; }
		public string PostId { get; set; }

		public static Result Of(string raw)
		{
			return new Result { RawResult = raw, ResultDictionary = Json.Deserialize(raw) as Dictionary<string, object> };
		}
		public static Result Failed(string error) => new Result { Error = error, RawResult = "{\"error\":{\"message\":" + JsonSerializer.Serialize(error) + "}}", ResultDictionary = new Dictionary<string, object>() };
	}

	public class AccessToken
	{
		public string TokenString { get; private set; }
		public string UserId { get; private set; }
		public DateTime ExpirationTime { get; private set; }
		public static AccessToken CurrentAccessToken { get; internal set; }

		internal static AccessToken Issue(string userId) => new AccessToken
		{
			TokenString = "EAAStandIn" + userId + Guid.NewGuid().ToString("N"),
			UserId = userId,
			ExpirationTime = DateTime.UtcNow.AddDays(60)
		};

		/// <summary>The Facebook user a token was issued to, as Facebook answers a server that checks it.</summary>
		internal static string UserIdOf(string token)
		{
			var current = CurrentAccessToken ?? Graph.SavedToken();
			return current != null && current.TokenString == token ? current.UserId : null;
		}

		internal class Saved { public string Token { get; set; } public string UserId { get; set; } public DateTime Expires { get; set; } }
		internal Saved ToSaved() => new Saved { Token = TokenString, UserId = UserId, Expires = ExpirationTime };
		internal static AccessToken FromSaved(Saved s) => new AccessToken { TokenString = s.Token, UserId = s.UserId, ExpirationTime = s.Expires };
	}

	/// <summary>The stand-in's graph: the signed-in user, the friends who play, and the host's setting for the sign-in dialog.</summary>
	public static class Graph
	{
		/// <summary>Host: the player cancels the sign-in dialog.</summary>
		public static bool CancelSignIn;
		static JsonElement? graph;

		internal static JsonElement Data => graph ?? (graph = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "FacebookGraph.json"))).RootElement).Value;
		static string SessionPath => Path.Combine(UnityEngine.Application.persistentDataPath, "FacebookSession.json");

		internal static AccessToken SavedToken() =>
			File.Exists(SessionPath) ? AccessToken.FromSaved(JsonSerializer.Deserialize<AccessToken.Saved>(File.ReadAllText(SessionPath))) : null;
		internal static void Save(AccessToken token)
		{
			if (token == null) { File.Delete(SessionPath); return; }
			Directory.CreateDirectory(Path.GetDirectoryName(SessionPath));
			File.WriteAllText(SessionPath, JsonSerializer.Serialize(token.ToSaved()));
		}

		/// <summary>The pictures' addresses (the WWW stand-in answers them with a blank picture).</summary>
		public static bool IsPicture(string url) =>
			Data.GetProperty("me").GetProperty("picture").GetString() == url
			|| Data.GetProperty("friends").EnumerateArray().Any(f => f.GetProperty("picture").GetString() == url);

		public static string UserId => Data.GetProperty("me").GetProperty("id").GetString();

		internal static string Answer(string query)
		{
			var me = Data.GetProperty("me");
			string path = query.TrimStart('/').Split('?')[0];
			if (path == "me")
			{
				var fields = query.Contains("fields=") ? query.Substring(query.IndexOf("fields=") + 7).Split('&')[0].Split(',') : new[] { "name" };
				var answer = new Dictionary<string, object>();
				foreach (string f in fields)
					if (f == "name") answer["name"] = me.GetProperty("first_name").GetString() + " " + me.GetProperty("last_name").GetString();
					else if (me.TryGetProperty(f, out var v)) answer[f] = Json.Deserialize(v.GetRawText());
				answer["id"] = UserId;
				return Json.Serialize(answer).Replace("@", "\\u0040");
			}
			if (path == "me/picture")
				return Json.Serialize(new Dictionary<string, object> { ["data"] = new Dictionary<string, object> {
					["height"] = 100, ["is_silhouette"] = false, ["url"] = me.GetProperty("picture").GetString(), ["width"] = 100 } });
			if (path == "me/friends")
			{
				var friends = Data.GetProperty("friends").EnumerateArray()
					.Select(f => (object)new Dictionary<string, object> { ["name"] = f.GetProperty("name").GetString(), ["id"] = f.GetProperty("id").GetString() }).ToList();
				return Json.Serialize(new Dictionary<string, object> { ["data"] = friends, ["summary"] = new Dictionary<string, object> { ["total_count"] = friends.Count } });
			}
			return null;
		}
	}

	public static class FB
	{
		static InitDelegate initDone;
		static HideUnityDelegate hideUnity;
		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

		static void Answer<T>(FacebookDelegate<T> callback, T result) where T : IResult =>
			UnityEngine.Engine.Later(() => callback?.Invoke(result));

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			initDone = onInitComplete;
			hideUnity = onHideUnity;
			UnityEngine.Engine.Later(() =>
			{
				IsInitialized = true;
				AccessToken.CurrentAccessToken = Graph.SavedToken();
				initDone?.Invoke();
			});
		}

		/// <summary>
		/// Only writes a log line, whereas the SDK's ActivateApp sends an app activation event to
		/// Facebook.
		/// </summary>
		public static void ActivateApp() => UnityEngine.Debug.Log("[FB.ActivateApp]");

		/// <summary>
		/// The permissions are ignored: every sign-in that is not cancelled gives the graph's user
		/// a token, whatever was asked for.
		/// </summary>
		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			if (!IsInitialized) throw new InvalidOperationException("Facebook object is not yet loaded.  Did you call FB.Init()?");
			hideUnity?.Invoke(false);
			UnityEngine.Engine.Later(() =>
			{
				hideUnity?.Invoke(true);
				Result r;
				if (Graph.CancelSignIn) r = new Result { Cancelled = true, RawResult = "{\"cancelled\":true}", ResultDictionary = new Dictionary<string, object> { ["cancelled"] = true } };
				else
				{
					AccessToken.CurrentAccessToken = AccessToken.Issue(Graph.UserId);
					Graph.Save(AccessToken.CurrentAccessToken);
					r = Result.Of(Json.Serialize(new Dictionary<string, object> {
						["access_token"] = AccessToken.CurrentAccessToken.TokenString, ["user_id"] = Graph.UserId }));
					r.AccessToken = AccessToken.CurrentAccessToken;
				}
				callback?.Invoke(r);
			});
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
			Graph.Save(null);
		}

		/// <summary>
		/// The method and formData are ignored, and only the paths Graph.Answer knows get an
		/// answer, whereas the SDK sends the request to the Graph API with its method and form.
		/// </summary>
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			string raw = IsLoggedIn ? Graph.Answer(query) : null;
			Answer(callback, IsLoggedIn
				? raw != null ? Result.Of(raw) : Result.Failed("Unsupported get request.")
				: Result.Failed("An active access token must be used to query information about the current user."));
		}

		/// <summary>
		/// No share dialog opens and toId, link, picture and the other link fields go unused; a
		/// signed-in user always gets a post id made of the user id and the current ticks.
		/// </summary>
		public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "", string linkDescription = "",
			Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
		{
			Result r = IsLoggedIn ? Result.Of("{\"id\":\"" + Graph.UserId + "_" + DateTime.UtcNow.Ticks + "\"}") : Result.Failed("Not logged in");
			if (IsLoggedIn) r.PostId = (string)r.ResultDictionary["id"];
			UnityEngine.Debug.Log("[FB.FeedShare] " + linkDescription);
			Answer(callback, r);
		}

		public static class Mobile
		{
			public static ShareDialogMode ShareDialogMode { get; set; }

			/// <summary>
			/// Nothing is sent anywhere: the same token comes back unchanged, with its old expiry.
			/// </summary>
			public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback = null)
			{
				var token = AccessToken.CurrentAccessToken;
				Result r = token == null ? Result.Failed("No current access token") : Result.Of("{\"refreshed\":true}");
				r.AccessToken = token;
				Answer(callback, r);
			}
		}
	}
}
