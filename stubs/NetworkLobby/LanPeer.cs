// Stand-in for the other device on the LAN: a second phone with the game, signed in to its own account. It is not
// rebuilt here; it does over the network what its copy of the game does. Joining, it listens for a broadcast game
// and joins that lobby; in the race its runner's Commands reach this device's copy of the runner (the server's):
// its camera ready once its camera has flown in, then its time on the synced race clock as its runner, moved at
// its pace, crosses the finish. Hosting, it broadcasts a game and takes this device in as a client; the race is
// played here with this device as the host.
using System.Collections.Generic;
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
		bool inLobby, cameraReady, finished;
		GameObject runner;
		float sinceSpawn, startX;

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

		/// <summary>The peer, signed in as username, broadcasts a game of its own.</summary>
		public static void Host(string username)
		{
			new LanPeer(username, 0f, true);
			NetworkDiscovery.Broadcasters.Add(new KeyValuePair<string, string>(Address, "NetworkManager:" + Address + ":7777"));
		}

		internal static bool HostingAt(string address) => device != null && device.hosting && address == Address;

		// A broadcast heard: joins that lobby once its host is up.
		void Hear(string address, string data)
		{
			var lobby = LobbyManager.s_Singleton;
			if (inLobby || !lobby || !NetworkServer.active || address != NetworkDiscovery.Address) return;
			inLobby = true;
			lobby.Join(account, this);
		}

		internal void Left()
		{
			inLobby = false;
			runner = null;
		}

		internal void Spawned(GameObject gamePlayer)
		{
			runner = gamePlayer;
			startX = gamePlayer.transform.position.x;
			sinceSpawn = 0f;
			cameraReady = finished = false;
			Engine.Later(Race);
		}

		// Each frame of the race, until its runner is gone with the scene.
		void Race()
		{
			if (!runner) return;
			if (!cameraReady && (sinceSpawn += Time.deltaTime) >= FlyIn)
			{
				cameraReady = true;
				runner.GetComponent<NetworkIdentity>().HandleCommand("CmdSendCameraReady");
			}
			float clock = RaceClock();
			var finish = GameObject.FindWithTag("Finish");
			if (cameraReady && !finished && clock > 0f && finish != null)
			{
				runner.transform.position += Vector3.right * ((finish.transform.position.x - startX) / raceSeconds * Time.deltaTime);
				if (runner.transform.position.x >= finish.transform.position.x)
				{
					finished = true;
					runner.GetComponent<NetworkIdentity>().HandleCommand("CmdSendTimeToServer", clock);
				}
			}
			Engine.Later(Race);
		}

		// The race clock the server syncs to its clients (its eventTime SyncVar).
		static float RaceClock()
		{
			foreach (var b in Object.FindObjectsOfType<NetworkBehaviour>())
			{
				var f = b.GetType().GetField("eventTime");
				if (f != null && f.GetCustomAttribute<SyncVarAttribute>() != null) return (float)f.GetValue(b);
			}
			return 0f;
		}
	}
}
