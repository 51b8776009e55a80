// Stand-in for the socket.io client: the message and event-argument types it raises.
using System;
using System.Collections.Generic;
using MiniJSON;

namespace SocketIOClient
{
	/// <summary>A received socket.io message: Event is "connect", "message" or the event's name.</summary>
	public class SocketMessage
	{
		public string Event { get; internal set; }
		/// <summary>The data part of the frame as received.</summary>
		public string MessageText { get; internal set; }
		/// <summary>Name and arguments of an event frame (empty arguments otherwise).</summary>
		public JsonEncodedEventMessage Json { get; internal set; }
	}

	/// <summary>The JSON body of an event frame: {"name": ..., "args": [...]}.</summary>
	public class JsonEncodedEventMessage
	{
		public string Name { get; }
		public List<object> Args { get; }

		public JsonEncodedEventMessage(string name, List<object> args)
		{
			Name = name;
			Args = args ?? new List<object>();
		}

		object First => Args.Count > 0 ? Args[0] : null;

		/// <summary>The first argument; a string argument holding JSON is parsed first.</summary>
		public T GetFirstArgAs<T>()
		{
			object a = First;
			if (a is T t) return t;
			if (a is string s) return (T)MiniJSON.Json.Deserialize(s);
			return (T)a;
		}

		public Dictionary<string, object> GetFirstArgAsDictionary() => GetFirstArgAs<Dictionary<string, object>>();

		/// <summary>The first argument as JSON text (a string argument as it is).</summary>
		public string GetFirstSerializedArg() => First is string s ? s : MiniJSON.Json.Serialize(First);

		public string ToJsonString() =>
			MiniJSON.Json.Serialize(new Dictionary<string, object> { { "name", Name }, { "args", Args } });
	}

	public class MessageEventArgs : EventArgs
	{
		public SocketMessage Message { get; }
		public MessageEventArgs(SocketMessage message) { Message = message; }
	}

	public class ErrorEventArgs : EventArgs
	{
		public string Message { get; }
		public Exception Exception { get; }
		public ErrorEventArgs(string message, Exception exception = null)
		{
			Message = message;
			Exception = exception;
		}
	}

	/// <summary>The session the server granted: "sid:heartbeat:close:transports" (timeouts in seconds).</summary>
	public class HandShake
	{
		public string SID { get; internal set; }
		public int HeartbeatTimeout { get; internal set; }
		public int ConnectionTimeout { get; internal set; }
		public List<string> Transports { get; } = new List<string>();
		public bool HadError { get; internal set; }
		public string ErrorMessage { get; internal set; }
	}
}
