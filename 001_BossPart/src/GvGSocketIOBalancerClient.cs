using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A null url means the lookup failed, and GvGNetworkManager treats it as a connection failure.
/// </summary>
public class GvGSocketIOBalancerClientEventArgs : EventArgs {
	public string url;
	
	public GvGSocketIOBalancerClientEventArgs(string url = null) {
		this.url = url;
	}
}

public class GvGSocketIOBalancerClient : MonoBehaviour {
	public event EventHandler<GvGSocketIOBalancerClientEventArgs> SocketIOURLReceived;

	private HttpClient httpClient;

	/*
	 * Awake
	 */
	void Awake() {
		httpClient = gameObject.AddComponent<HttpClient>();
		httpClient.HttpResponseReceived += OnHttpResponseReceived;
		// Cancellation is reported through a plain callback rather than an event, and it too ends
		// as a null URL.
		httpClient.CancelReceivedCallback = OnHttpCancelReceived;
	}
	
	void OnDestroy() {
		if (httpClient != null) {
			httpClient.HttpResponseReceived -= OnHttpResponseReceived;
		}
	}

	/*
	 * connection control
	 */
	public void Connect(string url) {
		GetSocketIOServerURL(url);
	}
	
	//--------------------
	// private methods
	//--------------------
	private void GetSocketIOServerURL(string url) {
		httpClient.Get(url);
	}
	
	private void OnHttpResponseReceived(object sender, System.EventArgs e) {
		DebugUtils.Log("OnHttpResponseReceived");
		WWW res = ((HttpClient)sender).GetResponse();
		if (res.error != null) {
			DebugUtils.LogError("ERROR: " + res.error);
			OnGvGSocketIOURLReceived( new GvGSocketIOBalancerClientEventArgs(null) );
			return;
		}
		
		string responseText = res.text;
		DebugLogScreen.Log("Response : " + responseText);
		Dictionary<string, object> dict = DataSerializer.Deserialize(responseText);
		
		if (dict.IsEmpty("GLOBAL_IP")) {
			OnGvGSocketIOURLReceived( new GvGSocketIOBalancerClientEventArgs(null) );
			return;
		}

		// The port falls back to EnvironmentConfig.NodeJSPort when the reply has no GLOBAL_PORT.
		// Both dictionary values are cast to string, so they must be strings in the deserialized
		// reply.
		string port = EnvironmentConfig.NodeJSPort;
		if (!dict.IsEmpty("GLOBAL_PORT")) {
			port = (string)dict["GLOBAL_PORT"];
		}
		string url = "http://" + (string)dict["GLOBAL_IP"] + ":" + port;
		OnGvGSocketIOURLReceived( new GvGSocketIOBalancerClientEventArgs(url) );
	}
	
	private void OnHttpCancelReceived(string errorMessage) {
		DebugUtils.Log("OnHttpCancelReceived: error=" + errorMessage);
		OnGvGSocketIOURLReceived( new GvGSocketIOBalancerClientEventArgs(null) );
	}

	private void OnGvGSocketIOURLReceived(GvGSocketIOBalancerClientEventArgs e) {
		if (SocketIOURLReceived != null) {
			SocketIOURLReceived(this, e);
		}
	}
}
