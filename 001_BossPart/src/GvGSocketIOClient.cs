/*
 * Wraps a SocketIOClient Client and moves its message and error callbacks onto Unity's frame loop.
 * The callbacks only enqueue, while Update dequeues and raises GvGSocketMessageReceived and
 * GvGSocketFailed. The close notification is not queued and is raised straight from the client's
 * callback. Connect creates and subscribes a client and sets up the queues, Close detaches and
 * drops the client along with both queues, and Emit serializes a dictionary to JSON text and sends
 * it under the given event name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WebSocket4Net;
using SocketIOClient;
using MessageEventArgs = SocketIOClient.MessageEventArgs;
using ErrorEventArgs = SocketIOClient.ErrorEventArgs;

public class GvGSocketIOClient : MonoBehaviour {
	//--------------------
	// Events
	//--------------------
	public event EventHandler<MessageEventArgs> GvGSocketMessageReceived;
	public event EventHandler GvGSocketFailed;
	public event EventHandler GvGSocketClosed;


	/// <summary>
	/// Set in Awake, so the most recently awakened component is the one stored here.
	/// </summary>
	public static GvGSocketIOClient instance {
		get;
		private set;
	}
	
	private Client client;

	public bool IsConnected {
		get {
			if (client == null) {
				return false;
			}
			return client.IsConnected;
		}
	}

	/// <summary>
	/// -1 stands for no client. Otherwise the value comes from the handshake with the server.
	/// </summary>
	public int ConnectionTimeout {
		get {
			if (client == null) {
				return -1;
			}
			return client.HandShake.ConnectionTimeout;
		}
	}

	void Awake() {
		instance = this;
	}

	void OnDestroy() {
		Close();
	}
	
	/// <summary>
	/// At most one error and one message are handled per frame, errors first. A burst of five
	/// messages therefore takes five frames to reach subscribers, which is about 83 milliseconds at
	/// 60 frames per second.
	/// </summary>
	void Update() {
		if (errorQueue != null) {
			// Locks the queue's SyncRoot, the same object the client callbacks lock when
			// enqueuing, so dequeuing and enqueuing never overlap.
			lock(((ICollection)errorQueue).SyncRoot) {
				if (0 < errorQueue.Count) {
					OnErrorReveived(errorQueue.Dequeue());
				}
			}
		}
		if (messageQueue != null) {
			lock(((ICollection)messageQueue).SyncRoot) {
				if (0 < messageQueue.Count) {
					OnEventReceived(messageQueue.Dequeue());
				}
			}
		}
	}
	
	//--------------------
	// connection control
	//--------------------
	public void Connect(string serverURL) {
		Connect(serverURL, WebSocketVersion.Rfc6455);
	}

	public void Connect(string serverURL, WebSocketVersion socketVersion) {
		DebugUtils.Log("Connecting to SocketIO:" + serverURL);
		
		// An existing client is kept as it is. Only the queues are replaced below, which discards
		// anything not yet delivered.
		if (client == null) {
			client = new Client(serverURL, socketVersion);
			client.Opened += OnSocketOpened;
			client.Message += OnSocketMessageReceived;
			client.SocketConnectionClosed += OnSocketConnectionClosed;
			client.Error += OnSocketError;
			client.Connect();
			DebugUtils.Log("Connected to SocketIO:" + serverURL);
		}
		// Until these queues exist, the callbacks find null and drop whatever they receive.
		messageQueue = new Queue<MessageEventArgs>();
		errorQueue = new Queue<ErrorEventArgs>();
	}
	
	public void Close() {
		DebugUtils.Log("Closing from SocketIO");

		// Queues are nulled first, so callbacks still arriving drop their data and Update stops
		// dispatching.
		messageQueue = null;
		errorQueue = null;

		if (client != null) {
			// Handlers are detached before client.Close, so the close it causes does not raise
			// GvGSocketClosed.
			client.Opened -= OnSocketOpened;
			client.Message -= OnSocketMessageReceived;
			client.SocketConnectionClosed -= OnSocketConnectionClosed;
			client.Error -= OnSocketError;
			client.Close();
			client = null;
		}

		DebugUtils.Log("Disconnected from SocketIO");
	}
	
	//--------------------
	// SocketIO methods
	//--------------------
	public void Emit(string eventName, Dictionary<string, object> json) {
		
		if (client != null) {
			DebugUtils.Log("Emit:[" + eventName + "]");
			// The payload is sent as the JSON text of the dictionary.
			client.Emit(eventName, DataSerializer.Serialize(json).ToString());
		} else {
			// Without a client, the failure is raised at once on the caller's stack instead of
			// going through the error queue.
			OnErrorReveived(new ErrorEventArgs("Socket disconnected"));
		}
	}

	//--------------------
	// Event handler
	//--------------------
	private Queue<MessageEventArgs> messageQueue;
	private Queue<ErrorEventArgs> errorQueue;

	private void OnErrorReveived(ErrorEventArgs e) {
		DebugUtils.Log("GvGSocketIOClient@OnErrorReveived:" + e.Message);
		if (GvGSocketFailed != null) {
			DebugUtils.Log("OnErrorReveived");
			GvGSocketFailed(this, e);
		}
	}
	private void OnEventReceived(MessageEventArgs e) {
		DebugUtils.Log("GvGSocketIOClient@OnReceivedEvent:[" + e.Message.Event + "], " + e.Message.MessageText);
		if (GvGSocketMessageReceived != null) {
			GvGSocketMessageReceived(this, e);
		}
	}
	private void OnSocketOpened(object sender, EventArgs e) {
		DebugUtils.Log("GvGSocketIOClient@OnSocketOpened:" + e.ToString());
	}
	private void OnSocketMessageReceived(object sender, MessageEventArgs e) {
		DebugUtils.Log("GvGSocketIOClient@OnSocketMessageReceived:[" + e.Message.Event + "], " + e.Message.MessageText);
		if (e != null && messageQueue != null) {
			lock(((ICollection)messageQueue).SyncRoot) {
				messageQueue.Enqueue(e);
			}
		}
	}
	/// <summary>
	/// Not queued, so subscribers run on whichever thread the client raises this event from.
	/// </summary>
	private void OnSocketConnectionClosed(object sender, EventArgs e) {
		DebugUtils.Log("GvGSocketIOClient@OnSocketConnectionClosed:" + e.ToString());
		if (GvGSocketClosed != null) {
			GvGSocketClosed(this, e);
		}
	}
	private void OnSocketError(object sender, ErrorEventArgs e) {
		DebugUtils.Log("GvGSocketIOClient@OnSocketError:" + e.Message);
		// Errors that arrive while the queue is null, before Connect or after Close, are dropped.
		if (e != null && errorQueue != null) {
			lock(((ICollection)errorQueue).SyncRoot) {
				errorQueue.Enqueue(e);
			}
		}
	}
}
