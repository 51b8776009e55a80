/*
 * Turns a received socket message into event data, building GvG.BattleJoinResult from its first
 * argument read as a dictionary.
 */
using System;
using System.Collections.Generic;
using SocketIOClient;

public class BattleJoinResultEventArgs : EventArgs
{
	public GvG.BattleJoinResult result;

	public BattleJoinResultEventArgs(MessageEventArgs e)
	{
		Dictionary<string, object> json = e.Message.Json.GetFirstArgAsDictionary();

		result = new GvG.BattleJoinResult(json);
	}
}
