/*
 * Turns a received socket message into event data, building GvG.NewNPCStatus from its first
 * argument as a dictionary.
 */
using System;
using System.Collections.Generic;
using SocketIOClient;

public class NewNPCStatusEventArgs : EventArgs
{
	public GvG.NewNPCStatus result;

	public NewNPCStatusEventArgs(MessageEventArgs e)
	{
		Dictionary<string, object> json = e.Message.Json.GetFirstArgAsDictionary();
		result = new GvG.NewNPCStatus(json);
	}
}
