// Stand-in for the socket.io client: Client, a socket.io 0.9 session (HTTP handshake, then frames over WebSocket4Net).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using WebSocket4Net;

namespace SocketIOClient
{
	/// <summary>
	/// Connect() asks GET {url}/socket.io/1/ for "sid:heartbeat:close:transports", then opens
	/// ws://host/socket.io/1/websocket/{sid}. Frames are "type:id:endpoint:data": 0 disconnect,
	/// 1 connect, 2 heartbeat (echoed), 3 message, 4 JSON message, 5 event {"name","args"}, 7 error.
	/// Events are raised on the socket's threads.
	/// </summary>
	public class Client : IDisposable
	{
		public event EventHandler Opened;
		public event EventHandler<MessageEventArgs> Message;
		public event EventHandler SocketConnectionClosed;
		public event EventHandler<ErrorEventArgs> Error;

		static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };

		readonly Uri uri;
		readonly WebSocketVersion version;
		readonly List<string> pending = new List<string>();
		readonly object sync = new object();
		WebSocket socket;
		volatile bool connected, closing;

		public HandShake HandShake { get; } = new HandShake();

		public Client(string url, WebSocketVersion socketVersion = WebSocketVersion.Rfc6455)
		{
			uri = new Uri(UnityEngine.HostRedirect.Rewrite(url));
			version = socketVersion;
		}

		public WebSocketState ReadyState => socket?.State ?? WebSocketState.None;

		/// <summary>True once the server's connect frame has arrived and until the socket closes.</summary>
		public bool IsConnected => connected && ReadyState == WebSocketState.Open;

		/// <summary>Handshakes and opens the socket in the background; failures come as Error.</summary>
		public void Connect()
		{
			closing = false;
			Task.Run(async () =>
			{
				try
				{
					string ms = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString();
					string baseUrl = uri.GetLeftPart(UriPartial.Authority);
					string reply = await http.GetStringAsync(baseUrl + "/socket.io/1/?t=" + ms);
					string[] parts = reply.Split(':');
					if (parts.Length < 4 || parts[0].Length == 0) throw new FormatException("bad handshake: " + reply);
					HandShake.SID = parts[0];
					HandShake.HeartbeatTimeout = parts[1].Length > 0 ? int.Parse(parts[1]) : 0;
					HandShake.ConnectionTimeout = parts[2].Length > 0 ? int.Parse(parts[2]) : 0;
					HandShake.Transports.Clear();
					HandShake.Transports.AddRange(parts[3].Split(','));
					if (!HandShake.Transports.Contains("websocket")) throw new NotSupportedException("server offers no websocket transport");
					if (closing) return;
					string ws = (uri.Scheme == "https" ? "wss://" : "ws://") + uri.Authority + "/socket.io/1/websocket/" + HandShake.SID;
					var s = new WebSocket(ws, "", version);
					s.Opened += (o, e) =>
					{
						if (closing) s.Close();
						else Guard(() => Opened?.Invoke(this, EventArgs.Empty));
					};
					s.MessageReceived += (o, e) => Guard(() => OnFrame(e.Message));
					s.Error += (o, e) => RaiseError(new ErrorEventArgs(e.Exception?.Message ?? "socket error", e.Exception));
					s.Closed += (o, e) =>
					{
						connected = false;
						Guard(() => SocketConnectionClosed?.Invoke(this, EventArgs.Empty));
					};
					socket = s;
					s.Open();
				}
				catch (Exception e)
				{
					HandShake.HadError = true;
					HandShake.ErrorMessage = e.Message;
					RaiseError(new ErrorEventArgs("Error getting handshake: " + e.Message, e));
				}
			});
		}

		void OnFrame(string frame)
		{
			// type:id:endpoint[:data]
			string[] p = frame.Split(new[] { ':' }, 4);
			string data = p.Length > 3 ? p[3] : "";
			switch (p[0])
			{
				case "0":
					Close();
					break;
				case "1":
					List<string> queued;
					lock (sync)
					{
						connected = true;
						queued = new List<string>(pending);
						pending.Clear();
					}
					foreach (string f in queued) socket.Send(f);
					Raise("connect", data, new JsonEncodedEventMessage("connect", null));
					break;
				case "2":
					socket.Send("2::");
					break;
				case "3":
				case "4":
					Raise("message", data, new JsonEncodedEventMessage("message",
						p[0] == "4" ? new List<object> { MiniJSON.Json.Deserialize(data) } : new List<object> { data }));
					break;
				case "5":
					var body = MiniJSON.Json.Deserialize(data) as Dictionary<string, object>;
					string name = body != null && body.TryGetValue("name", out object n) ? n as string : null;
					if (name == null)
					{
						RaiseError(new ErrorEventArgs("bad event frame: " + frame));
						break;
					}
					body.TryGetValue("args", out object args);
					Raise(name, data, new JsonEncodedEventMessage(name, args as List<object>));
					break;
				case "7":
					RaiseError(new ErrorEventArgs(data));
					break;
			}
		}

		void Raise(string name, string text, JsonEncodedEventMessage json)
		{
			Guard(() => Message?.Invoke(this, new MessageEventArgs(new SocketMessage { Event = name, MessageText = text, Json = json })));
		}

		void RaiseError(ErrorEventArgs e) => Guard(() => Error?.Invoke(this, e));

		/// <summary>An exception from a handler is logged and stays off the socket's thread, as the engine does for callbacks.</summary>
		static void Guard(Action raise)
		{
			try { raise(); }
			catch (Exception e) { UnityEngine.Debug.LogException(e); }
		}

		/// <summary>Sends event eventName with payload as its one argument (a string goes as a JSON string).
		/// Frames sent before the server's connect frame wait for it.</summary>
		public void Emit(string eventName, object payload)
		{
			var msg = new JsonEncodedEventMessage(eventName, new List<object> { payload });
			Send("5:::" + msg.ToJsonString());
		}

		/// <summary>Sends a raw socket.io frame.</summary>
		public void Send(string frame)
		{
			lock (sync)
			{
				if (!connected) { pending.Add(frame); return; }
			}
			try { socket.Send(frame); }
			catch (Exception e) { RaiseError(new ErrorEventArgs(e.Message, e)); }
		}

		public void Close()
		{
			closing = true;
			var s = socket;
			if (s == null) return;
			try
			{
				if (s.State == WebSocketState.Open)
				{
					if (connected) s.Send("0::");
					s.Close();
				}
			}
			catch (Exception) { }
			connected = false;
		}

		public void Dispose()
		{
			Close();
			socket?.Dispose();
			socket = null;
		}
	}
}
