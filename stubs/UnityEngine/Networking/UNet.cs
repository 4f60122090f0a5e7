// Stand-in for Unity's UNet high-level API (UnityEngine.Networking) and the legacy Network class. One process is
// one device: Commands and ClientRpcs are plain calls, as on a host, and the roles (server, client, local player)
// come from each object's NetworkIdentity; another device's Command or ClientRpc reaches this device's copy by name.
// The lobby manager keeps over scenes; discovery hears the LAN's other devices.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Networking
{
	[AttributeUsage(AttributeTargets.Field)] public class SyncVarAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Method)] public class CommandAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Method)] public class ClientRpcAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Method)] public class ServerCallbackAttribute : Attribute { }

	public class NetworkIdentity : MonoBehaviour
	{
		[NonSerialized] bool server, client, localPlayer;
		public bool isServer => server;
		public bool isLocalPlayer => localPlayer;
		public void ForceSceneId(int newSceneId) { }

		/// <summary>Spawns the object on this device: its roles, then OnStartServer, OnStartClient and OnStartLocalPlayer as UNet calls them.</summary>
		public void Spawn(bool onServer, bool onClient, bool isLocal)
		{
			server = onServer; client = onClient; localPlayer = isLocal;
			foreach (var b in GetComponents<NetworkBehaviour>())
			{
				if (server) b.OnStartServer();
				if (client) b.OnStartClient();
				if (localPlayer) b.OnStartLocalPlayer();
			}
		}

		/// <summary>A remote client's Command reaching the server: the [Command] method of that name, called on this (the server's) copy.</summary>
		internal void HandleCommand(string name, params object[] args)
		{
			if (!Deliver<CommandAttribute>(GetComponents<NetworkBehaviour>(), name, args)) Debug.LogError("Found no Command " + name + " on " + gameObject.name);
		}

		/// <summary>A message from the other device: the method of that name marked T (Command, ClientRpc) on the first of these behaviours that has one, called on this device's copy.</summary>
		internal static bool Deliver<T>(NetworkBehaviour[] behaviours, string name, params object[] args) where T : Attribute
		{
			foreach (var b in behaviours)
			{
				var m = b.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (m == null || m.GetCustomAttribute<T>() == null) continue;
				try { m.Invoke(b, args); }
				catch (TargetInvocationException e) { Engine.LogException(e.InnerException); }
				return true;
			}
			return false;
		}
	}

	public class NetworkBehaviour : MonoBehaviour
	{
		NetworkIdentity Identity => GetComponent<NetworkIdentity>();
		public bool isServer => Identity != null ? Identity.isServer : NetworkServer.active;
		public bool isLocalPlayer => Identity != null && Identity.isLocalPlayer;
		public virtual void OnStartServer() { }
		public virtual void OnStartClient() { }
		public virtual void OnStartLocalPlayer() { }
		public virtual void OnNetworkDestroy() { }
		public virtual bool OnSerialize(NetworkWriter writer, bool initialState) => false;
		public virtual void OnDeserialize(NetworkReader reader, bool initialState) { }
	}

	public class NetworkWriter
	{
	}

	public class NetworkReader
	{
	}

	public static class NetworkServer
	{
		public static bool active { get; internal set; }
		public static void Reset() { active = false; }
		public static void Shutdown() { active = false; }
	}

	public class NetworkClient { public bool isConnected; }

	/// <summary>Where the manager places the players it spawns, in the scene's order.</summary>
	public class NetworkStartPosition : MonoBehaviour { }

	public class NetworkManager : MonoBehaviour
	{
		public static NetworkManager singleton;
		public string networkAddress = "localhost";
		public NetworkClient client;

		/// <summary>As UNet: the first manager is the singleton and outlives its scene; a copy made when that scene loads again is destroyed.</summary>
		protected virtual void Awake()
		{
			if (singleton != null && singleton != this) { Destroy(gameObject); return; }
			singleton = this;
			DontDestroyOnLoad(gameObject);
		}
		public virtual NetworkClient StartHost() { NetworkServer.active = true; return client = new NetworkClient { isConnected = true }; }
		public virtual NetworkClient StartClient() => client = new NetworkClient();
		public virtual void StopHost() { StopServer(); StopClient(); }
		public virtual void StopServer() { NetworkServer.active = false; }
		public virtual void StopClient() { client = null; }
		public virtual void StopMatchMaker() { }
		public virtual void ServerChangeScene(string newSceneName) => SceneManagement.SceneManager.LoadScene(newSceneName);
	}

	public class NetworkLobbyManager : NetworkManager
	{
		public string lobbyScene = "", playScene = "";
		public int maxPlayers = 2;
		public NetworkLobbyPlayer lobbyPlayerPrefab;
		public GameObject gamePlayerPrefab;
	}

	public class NetworkLobbyPlayer : NetworkBehaviour
	{
		public bool readyToBegin;
		public byte slot;
	}

	public struct NetworkBroadcastResult { }

	/// <summary>
	/// Finds games on the local network: a host broadcasts every broadcastInterval ms to the devices listening on
	/// the LAN (Listeners); a client hears, as long as it is enabled, the devices that broadcast (Broadcasters).
	/// </summary>
	public class NetworkDiscovery : MonoBehaviour
	{
		/// <summary>This device's address on the LAN.</summary>
		public const string Address = "192.168.1.10";
		public int broadcastInterval = 1000;
		public string broadcastData = "HELLO";
		public bool isServer { get; private set; }
		public Dictionary<string, NetworkBroadcastResult> broadcastsReceived = new Dictionary<string, NetworkBroadcastResult>();

		/// <summary>The other devices on this LAN that broadcast a game (address, data).</summary>
		public static List<KeyValuePair<string, string>> Broadcasters = new List<KeyValuePair<string, string>>();
		/// <summary>The other devices on this LAN that listen for a game: they hear this device's broadcast (address, data).</summary>
		public static List<Action<string, string>> Listeners = new List<Action<string, string>>();

		public bool Initialize() => true;
		public bool StartAsServer()
		{
			isServer = true;
			InvokeRepeating(nameof(Broadcast), 0f, broadcastInterval / 1000f);
			return true;
		}
		public bool StartAsClient()
		{
			InvokeRepeating(nameof(Listen), 0f, broadcastInterval / 1000f);
			return true;
		}
		void Broadcast()
		{
			foreach (var hear in Listeners.ToArray()) hear(Address, broadcastData);
		}

		void Listen()
		{
			foreach (var b in Broadcasters.ToArray())
			{
				if (!enabled) return;
				broadcastsReceived[b.Key] = new NetworkBroadcastResult();
				OnReceivedBroadcast(b.Key, b.Value);
			}
		}

		public virtual void OnReceivedBroadcast(string fromAddress, string data) { }
	}
}

namespace UnityEngine
{
	public struct NetworkPlayer { }

	/// <summary>Stand-in for Unity's legacy networking (Network): this device has no legacy connections.</summary>
	public static class Network
	{
		public static NetworkPlayer[] connections => new NetworkPlayer[0];
		public static float sendRate { get; set; } = 15;
		public static void CloseConnection(NetworkPlayer target, bool sendDisconnectionNotification) { }
		public static void Disconnect() { }
	}
}
