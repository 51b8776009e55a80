/*
 * Turns a received socket message into event data, building GvG.LogGetResult from its first
 * argument as a dictionary.
 */
using System;
using System.Collections.Generic;
using SocketIOClient;

public class LogGetResultEventArgs :EventArgs
{
	public GvG.LogGetResult result;

	public LogGetResultEventArgs(MessageEventArgs e)
	{
		Dictionary<string, object> dictionary = e.Message.Json.GetFirstArgAsDictionary();
		result = new GvG.LogGetResult(dictionary);
	}
}
