/*
 * Turns a received socket message into event data, building GvG.BBSPostResult from its first
 * argument read as a dictionary.
 */
using System;
using System.Collections.Generic;
using SocketIOClient;

public class BBSPostResultEventArgs : EventArgs
{
	public GvG.BBSPostResult result;

	public BBSPostResultEventArgs(MessageEventArgs e)
	{
		Dictionary<string, object> dictionary = e.Message.Json.GetFirstArgAsDictionary();
		result = new GvG.BBSPostResult(dictionary);
	}
}
