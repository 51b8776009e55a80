/*
 * Turns a received socket message into event data, building GvG.MaintenanceFeed from its first
 * argument as a dictionary.
 */
using System;
using System.Collections.Generic;
using SocketIOClient;

public class MaintenanceFeedEventArgs : EventArgs
{
	public GvG.MaintenanceFeed feed;

	public MaintenanceFeedEventArgs(MessageEventArgs e)
	{
		Dictionary<string, object> json = e.Message.Json.GetFirstArgAsDictionary();
		feed = new GvG.MaintenanceFeed(json);
	}
}
