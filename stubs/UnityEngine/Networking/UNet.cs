// Stand-in for Unity's UNet high-level API (UnityEngine.Networking) and the legacy Network class. One process is
// one device: Commands and ClientRpcs are plain calls, as on a host, and the roles (server, client, local player)
// come from each object's NetworkIdentity; another device's Command or ClientRpc reaches this device's copy by name.
// The lobby manager keeps over scenes; discovery hears the LAN's other devices.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine.Networking
{
	[AttributeUsage(AttributeTargets.Field)] public class SyncVarAttribute : Attribute { public string hook; }
	[AttributeUsage(AttributeTargets.Method)] public class CommandAttribute : Attribute { public int channel; }
	[AttributeUsage(AttributeTargets.Method)] public class ClientRpcAttribute : Attribute { public int channel; }
	[AttributeUsage(AttributeTargets.Method)] public class TargetRpcAttribute : Attribute { public int channel; }
	[AttributeUsage(AttributeTargets.Method)] public class ServerAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Method)] public class ServerCallbackAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Method)] public class ClientAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Method)] public class ClientCallbackAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public class NetworkSettingsAttribute : Attribute { public int channel; public float sendInterval = 0.1f; }

	public struct NetworkInstanceId
	{
		public uint Value;
		public override string ToString() => Value.ToString();
	}

	public class NetworkIdentity : MonoBehaviour
	{
		static uint nextId;
		public bool serverOnly, localPlayerAuthority;
		[NonSerialized] bool server, client, localPlayer, authority;
		[NonSerialized] NetworkInstanceId id;
		public bool isServer => server;
		public bool isClient => client;
		public bool isLocalPlayer => localPlayer;
		public bool hasAuthority => authority;
		public NetworkInstanceId netId => id;
		public short playerControllerId { get; internal set; }
		public void ForceSceneId(int newSceneId) { }

		/// <summary>Spawns the object on this device: its roles, then OnStartServer, OnStartClient and OnStartLocalPlayer as UNet calls them.</summary>
		public void Spawn(bool onServer, bool onClient, bool isLocal)
		{
			server = onServer; client = onClient; localPlayer = isLocal; authority = isLocal || onServer;
			id = new NetworkInstanceId { Value = ++nextId };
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
		public bool isClient => Identity != null ? Identity.isClient : NetworkServer.active;
		public bool isLocalPlayer => Identity != null && Identity.isLocalPlayer;
		public bool hasAuthority => Identity != null && Identity.hasAuthority;
		public bool localPlayerAuthority => Identity != null && Identity.localPlayerAuthority;
		public NetworkInstanceId netId => Identity != null ? Identity.netId : default(NetworkInstanceId);
		public uint syncVarDirtyBits { get; private set; }
		protected void SetDirtyBit(uint dirtyBit) { syncVarDirtyBits |= dirtyBit; }
		public void ClearAllDirtyBits() { syncVarDirtyBits = 0; }
		public virtual void OnStartServer() { }
		public virtual void OnStartClient() { }
		public virtual void OnStartLocalPlayer() { }
		public virtual void OnStartAuthority() { }
		public virtual void OnNetworkDestroy() { }
		public virtual bool OnSerialize(NetworkWriter writer, bool initialState) => false;
		public virtual void OnDeserialize(NetworkReader reader, bool initialState) { }
	}

	public class NetworkWriter
	{
		readonly MemoryStream stream = new MemoryStream();
		readonly BinaryWriter w;
		public NetworkWriter() { w = new BinaryWriter(stream); }
		public void Write(bool v) => w.Write(v);
		public void Write(int v) => w.Write(v);
		public void Write(uint v) => w.Write(v);
		public void Write(float v) => w.Write(v);
		public void Write(string v) => w.Write(v ?? "");
		public void Write(Vector3 v) { w.Write(v.x); w.Write(v.y); w.Write(v.z); }
		public void Write(Quaternion q) { w.Write(q.x); w.Write(q.y); w.Write(q.z); w.Write(q.w); }
		public void WritePackedUInt32(uint v) => w.Write(v);
		public byte[] ToArray() { w.Flush(); return stream.ToArray(); }
	}

	public class NetworkReader
	{
		readonly BinaryReader r;
		public NetworkReader(byte[] buffer) { r = new BinaryReader(new MemoryStream(buffer)); }
		public bool ReadBoolean() => r.ReadBoolean();
		public int ReadInt32() => r.ReadInt32();
		public uint ReadUInt32() => r.ReadUInt32();
		public float ReadSingle() => r.ReadSingle();
		public string ReadString() => r.ReadString();
		public Vector3 ReadVector3() => new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
		public Quaternion ReadQuaternion() => new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
		public uint ReadPackedUInt32() => r.ReadUInt32();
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
		public bool dontDestroyOnLoad = true;
		public string networkAddress = "localhost";
		public NetworkClient client;

		/// <summary>As UNet: the first manager is the singleton and outlives its scene; a copy made when that scene loads again is destroyed.</summary>
		protected virtual void Awake()
		{
			if (dontDestroyOnLoad && singleton != null && singleton != this) { Destroy(gameObject); return; }
			singleton = this;
			if (dontDestroyOnLoad) DontDestroyOnLoad(gameObject);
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

	public struct NetworkBroadcastResult { public string serverAddress; public byte[] broadcastData; }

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
				broadcastsReceived[b.Key] = new NetworkBroadcastResult { serverAddress = b.Key, broadcastData = System.Text.Encoding.Unicode.GetBytes(b.Value) };
				OnReceivedBroadcast(b.Key, b.Value);
			}
		}

		public virtual void OnReceivedBroadcast(string fromAddress, string data) { }
	}
}

namespace UnityEngine
{
	public struct NetworkPlayer { public string ipAddress; public int port; }

	/// <summary>Stand-in for Unity's legacy networking (Network): this device has no legacy connections.</summary>
	public static class Network
	{
		public static NetworkPlayer[] connections => new NetworkPlayer[0];
		public static float sendRate { get; set; } = 15;
		public static void CloseConnection(NetworkPlayer target, bool sendDisconnectionNotification) { }
		public static void Disconnect() { }
		public static void Disconnect(int timeout) { }
	}
}
