/*
 * Turns a received socket message into event data, building GvG.BBSGetResult from its first
 * argument as a dictionary.
 */
using System;
using System.Collections.Generic;
using SocketIOClient;

public class BBSGetResultEventArgs : EventArgs
{
	public GvG.BBSGetResult result;

	public BBSGetResultEventArgs(MessageEventArgs e)
	{
		Dictionary<string, object> dictionary = e.Message.Json.GetFirstArgAsDictionary();
		result = new GvG.BBSGetResult(dictionary);
	}
}
