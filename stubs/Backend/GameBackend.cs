// Replacement for the game's own web backend (the api.php the game posts players, referrals and survey answers
// to): it keeps what is posted in the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Backend
{
	public static class GameBackend
	{
		static readonly string[] Hosts = { "players.example", "campaign.example" };

		public static bool Serves(Uri uri) => Hosts.Contains(uri.Host) && uri.AbsolutePath == "/game/api.php";

		static string StorePath => Path.Combine(UnityEngine.Engine.DataPath, "GameBackend.json");

		/// <summary>Everything posted so far, by action, oldest first.</summary>
		public static Dictionary<string, List<Dictionary<string, string>>> Posts() =>
			File.Exists(StorePath) ? JsonSerializer.Deserialize<Dictionary<string, List<Dictionary<string, string>>>>(File.ReadAllText(StorePath))
				: new Dictionary<string, List<Dictionary<string, string>>>();

		public static void Post(Uri uri, Dictionary<string, string> fields)
		{
			if (!fields.TryGetValue("action", out string action) || action == "")
				return;
			var posts = Posts();
			if (!posts.ContainsKey(action)) posts[action] = new List<Dictionary<string, string>>();
			var rows = posts[action];
			string key = fields.TryGetValue("playfab_id", out string id) ? id : null;
			if (action == "insert_player" && rows.Any(r => r.TryGetValue("playfab_id", out var v) && v == key))
				return;
			rows.Add(new Dictionary<string, string>(fields));
			Directory.CreateDirectory(Path.GetDirectoryName(StorePath));
			File.WriteAllText(StorePath, JsonSerializer.Serialize(posts));
		}
	}
}
