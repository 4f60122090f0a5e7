// Stand-in for Unity's UNet high-level API (UnityEngine.Networking) and the legacy Network class. One process is
// one device: Commands and ClientRpcs are plain calls, as on a host, and the roles (server, client, local player)
// come from each object's NetworkIdentity.
using System;
using System.Collections.Generic;
using System.IO;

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
		public static void Spawn(GameObject obj) { }
	}

	public class NetworkConnection { public int connectionId; public string address; }
	public class NetworkClient { public NetworkConnection connection; public bool isConnected; }

	public class NetworkManager : MonoBehaviour
	{
		public static NetworkManager singleton;
		public string networkAddress = "localhost";
		public int networkPort = 7777;
		public GameObject playerPrefab;
		public string onlineScene = "", offlineScene = "";
		public NetworkClient client;
		public bool isNetworkActive;

		protected virtual void Awake() { singleton = this; }
		public virtual NetworkClient StartHost() { NetworkServer.active = true; isNetworkActive = true; return client = new NetworkClient { isConnected = true }; }
		public virtual bool StartServer() { NetworkServer.active = true; isNetworkActive = true; return true; }
		public virtual NetworkClient StartClient() { isNetworkActive = true; return client = new NetworkClient { isConnected = true }; }
		public virtual void StopHost() { StopServer(); StopClient(); }
		public virtual void StopServer() { NetworkServer.active = false; isNetworkActive = false; }
		public virtual void StopClient() { client = null; isNetworkActive = NetworkServer.active; }
		public virtual void StopMatchMaker() { }
		public virtual void ServerChangeScene(string newSceneName) => SceneManagement.SceneManager.LoadScene(newSceneName);
	}

	public class NetworkLobbyManager : NetworkManager
	{
		public string lobbyScene = "", playScene = "";
		public int minPlayers = 2, maxPlayers = 2;
	}

	public class NetworkLobbyPlayer : NetworkBehaviour
	{
		public bool readyToBegin;
		public byte slot;
		public void SendReadyToBeginMessage() { readyToBegin = true; }
		public void SendNotReadyToBeginMessage() { readyToBegin = false; }
	}

	/// <summary>Finds games on the local network: a host broadcasts, a client hears the broadcasts of the devices on the LAN.</summary>
	public class NetworkDiscovery : MonoBehaviour
	{
		public int broadcastPort = 47777, broadcastKey = 2222, broadcastVersion = 1, broadcastSubVersion = 1;
		public string broadcastData = "HELLO";
		public bool showGUI = true;
		public bool isServer { get; private set; }
		public bool isClient { get; private set; }
		public bool running { get; private set; }

		/// <summary>Host: the devices on this LAN that broadcast a game (address, data).</summary>
		public static List<KeyValuePair<string, string>> Broadcasters = new List<KeyValuePair<string, string>>();
		/// <summary>Host: the devices on this LAN that listen for a game; they hear this device's broadcast.</summary>
		public static List<Action<string, string>> Listeners = new List<Action<string, string>>();

		public bool Initialize() => true;
		public bool StartAsServer()
		{
			isServer = running = true;
			foreach (var hear in Listeners.ToArray()) Engine.Later(() => hear("stand-in-host.local", broadcastData));
			return true;
		}
		public bool StartAsClient()
		{
			isClient = running = true;
			foreach (var b in Broadcasters.ToArray())
				Engine.Later(() => { if (running && enabled) OnReceivedBroadcast(b.Key, b.Value); });
			return true;
		}
		public void StopBroadcast() { running = isServer = isClient = false; }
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
