/*
 * Wraps Unity's NetworkDiscovery so hosting and listening start only when the device is reachable
 * over a local area network; on carrier data or with no connection both calls do nothing. The host
 * writes a fixed "broadcastAddress" value, and a client overwrites it with the sender's address
 * when a broadcast arrives. The stop methods shut down the NetworkManager singleton and the server
 * state.
 */
using UnityEngine;
using UnityEngine.Networking;
using IxrarioPrefs = Ixrario.PlayerPrefs;

public class MyNetworkDiscovery : NetworkDiscovery {

	bool wifiAvailable = false;

	public void initBroadcast() {
		throughWifi();
		if (wifiAvailable) {
			IxrarioPrefs.SetString("broadcastAddress", "0000");
			base.Initialize();
			base.StartAsServer();
			return;
		}
	}
	
	public void searchBroadcast() {
		throughWifi();
		if (wifiAvailable) {
			base.Initialize();
			base.StartAsClient();
			return;
		}
	}

	public void stopServerNetworking() 
	{
        NetworkManager.singleton.StopHost();
		NetworkManager.singleton.StopServer();
		NetworkManager.singleton.StopMatchMaker();
		NetworkServer.Reset();
		Network.Disconnect();
	}
	
	public void stopClientNetworking() 
	{
		NetworkManager.singleton.StopClient();
		NetworkServer.Reset();
		Network.Disconnect();
	}

	/// <summary>
	/// Every reachability other than local area network clears the flag.
	/// </summary>
	void throughWifi() {
		switch (Application.internetReachability) {
			case NetworkReachability.ReachableViaLocalAreaNetwork:
				wifiAvailable = true;
				break;
			case NetworkReachability.ReachableViaCarrierDataNetwork:
				wifiAvailable = false;
				break;
			case NetworkReachability.NotReachable:
				wifiAvailable = false;
				break;
			default: 
				wifiAvailable = false;
				break;
		}
	}
	
    public override void OnReceivedBroadcast(string fromAddress, string data)
    {
        Debug.Log("-address: " + fromAddress);
        IxrarioPrefs.SetString("broadcastAddress", fromAddress);
        this.enabled = false;
    }
}
