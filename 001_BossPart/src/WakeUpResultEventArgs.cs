/*
 * Turns a received socket message into event data, building GvG.WakeUpResult from its first
 * argument as a dictionary.
 */
using System;
using System.Collections.Generic;
using SocketIOClient;

public class WakeUpResultEventArgs : EventArgs
{
	public GvG.WakeUpResult result;

	public WakeUpResultEventArgs(MessageEventArgs e)
	{
		Dictionary<string, object> json = e.Message.Json.GetFirstArgAsDictionary();
		result = new GvG.WakeUpResult(json);
	}
}
