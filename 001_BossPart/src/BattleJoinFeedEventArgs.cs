/*
 * Turns a socket message into event data; unlike its siblings it reads the first argument as a
 * list.
 */
using System;
using System.Collections.Generic;
using GvG;
using SocketIOClient;

public class BattleJoinFeedEventArgs : EventArgs
{
	public GvG.BattleJoinFeed result;

	public BattleJoinFeedEventArgs(MessageEventArgs e)
	{
		List<object> json = e.Message.Json.GetFirstArgAs<List<object>>();
		result = new GvG.BattleJoinFeed(json);
	}
}
