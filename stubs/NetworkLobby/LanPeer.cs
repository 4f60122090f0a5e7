// Stand-in for the other device on the LAN: a second phone with the game, signed in to its own account. It is not
// rebuilt here; it does over the network what its copy of the game does. Joining, it listens for a broadcast game
// and joins that lobby; in the race its runner's Commands reach this device's copy of the runner (the server's):
// its camera ready once its camera has flown in, then its time on the synced race clock as its runner, moved at
// its pace, crosses the finish. Hosting, it broadcasts a game and takes this device into its lobby as a client, and
// in the race it is the server: what its copy of the race's manager does there reaches this device through the
// manager's ClientRpcs and SyncVars. This device's Commands run on its own copy of its runner (nothing sends them
// on), so the peer takes what they carried from there.
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using PlayFab;
using UnityEngine;
using UnityEngine.Networking;

namespace Prototype.NetworkLobby
{
	public class LanPeer
	{
		/// <summary>The peer's address on the LAN.</summary>
		public const string Address = "192.168.1.20";
		/// <summary>How long the peer's camera takes to fly in before it reports ready.</summary>
		const float FlyIn = 5f;
		static LanPeer device;

		readonly string account;
		readonly float raceSeconds;
		readonly bool hosting;
		bool cameraReady, finished, counting, over;
		GameObject runner;
		float sinceSpawn, startX, time;
		string[] ids;
		Stopwatch timer;

		LanPeer(string username, float raceSeconds, bool hosting)
		{
			account = PlayFabServer.FindByUsername(username).PlayFabId;
			this.raceSeconds = raceSeconds;
			this.hosting = hosting;
			NetworkDiscovery.Listeners.Clear();
			NetworkDiscovery.Broadcasters.Clear();
			device = this;
		}

		/// <summary>The peer, signed in as username, listens for a game, joins it and runs the race in raceSeconds.</summary>
		public static void Join(string username, float raceSeconds) =>
			NetworkDiscovery.Listeners.Add(new LanPeer(username, raceSeconds, false).Hear);

		/// <summary>The peer, signed in as username, broadcasts a game of its own and runs the race in raceSeconds.</summary>
		public static void Host(string username, float raceSeconds)
		{
			new LanPeer(username, raceSeconds, true);
			NetworkDiscovery.Broadcasters.Add(new KeyValuePair<string, string>(Address, "NetworkManager:" + Address + ":7777"));
		}

		internal static bool HostingAt(string address) => device != null && device.hosting && address == Address;

		/// <summary>Hosting, it takes this device into its lobby after its own player (the lobby ids in the server's order).</summary>
		internal static void TakeIn(LobbyManager lobby) =>
			device.ids = new[] { lobby.Join(device.account, device).IdCharacter, lobby.Join(PlayFabServer.Session, null).IdCharacter };

		// A broadcast heard: joins that lobby once its host is up, or readies again in it.
		void Hear(string address, string data)
		{
			var lobby = LobbyManager.s_Singleton;
			if (!lobby || !NetworkServer.active || address != NetworkDiscovery.Address) return;
			lobby.Join(account, this);
		}

		internal void Left() => runner = null;

		internal void Spawned(GameObject gamePlayer)
		{
			runner = gamePlayer;
			startX = gamePlayer.transform.position.x;
			sinceSpawn = 0f;
			cameraReady = finished = counting = over = false;
			timer = null;
			Engine.Later(Race);
		}

		// Each frame of the race, until its runner is gone with the scene.
		void Race()
		{
			if (!runner) return;
			if (!cameraReady && (sinceSpawn += Time.deltaTime) >= FlyIn)
			{
				cameraReady = true;
				if (!hosting) runner.GetComponent<NetworkIdentity>().HandleCommand("CmdSendCameraReady");
			}
			if (hosting) Serve();
			float clock = RaceClock();
			var finish = GameObject.FindWithTag("Finish");
			if (cameraReady && !finished && clock > 0f && finish != null)
			{
				runner.transform.position += Vector3.right * ((finish.transform.position.x - startX) / raceSeconds * Time.deltaTime);
				if (runner.transform.position.x >= finish.transform.position.x)
				{
					finished = true;
					time = clock;
					if (!hosting) runner.GetComponent<NetworkIdentity>().HandleCommand("CmdSendTimeToServer", clock);
				}
			}
			Engine.Later(Race);
		}

		// Hosting, the race's server side as its copy of the manager runs it: the countdown once both cameras are
		// ready, the clock from "Go!" (its countdown runs with this device's, restarted by the same faults), and
		// once both times are in, the winner; a runner against its own account is sent back to the lobby.
		void Serve()
		{
			var yours = GameObject.FindWithTag("Player");
			if (over || !yours) return;
			if (!counting && cameraReady && Sent<bool>(yours, "msgSended"))
			{
				counting = true;
				if (ids[0].Substring(4) == ids[1].Substring(4)) { over = true; LobbyManager.s_Singleton.ReturnToLobby(); return; }
				Rpc("RpcdoCountdown");
			}
			if (counting && timer == null && PlayerPrefs.GetString("gameState") == "start")
			{
				timer = Stopwatch.StartNew();
				Rpc("RpcEnableAllRunners");
			}
			if (timer == null) return;
			float now = timer.ElapsedMilliseconds * 0.001f, theirs = Sent<float>(yours, "m_playerTime");
			Sync("eventTime", now);
			Rpc("RpcSetClientTimer", now);
			if (!finished || theirs == 0f) return;
			over = true;
			bool won = time <= theirs;
			Rpc("RpcRunnersLastAnim", ids[won ? 0 : 1]);
			Sync("finished", true);
			Rpc("RpcEndRace", time, theirs, won, !won);
			Rpc("RpcPrizing", ids[won ? 0 : 1], won ? time : theirs);
		}

		// What this device's runner sent in a Command: the field it sent it from.
		static T Sent<T>(GameObject yours, string field)
		{
			foreach (var b in yours.GetComponents<NetworkBehaviour>())
			{
				var f = b.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic);
				if (f != null) return (T)f.GetValue(b);
			}
			return default;
		}

		static void Rpc(string name, params object[] args) =>
			NetworkIdentity.Deliver<ClientRpcAttribute>(Object.FindObjectsOfType<NetworkBehaviour>(), name, args);

		// A SyncVar of the race (the clock, finished): what the server sets, this device's copy reads.
		static FieldInfo SyncVar(string name, out NetworkBehaviour on)
		{
			foreach (var b in Object.FindObjectsOfType<NetworkBehaviour>())
			{
				var f = b.GetType().GetField(name);
				if (f != null && f.GetCustomAttribute<SyncVarAttribute>() != null) { on = b; return f; }
			}
			on = null;
			return null;
		}

		static void Sync(string name, object value) => SyncVar(name, out var on)?.SetValue(on, value);

		static float RaceClock() => SyncVar("eventTime", out var on) is FieldInfo f ? (float)f.GetValue(on) : 0f;
	}
}
