/*
 * Turns a received socket message into event data, building GvG.BattleFieldStatusGetResult from
 * its first argument read as a dictionary.
 */
using System;
using System.Collections.Generic;
using SocketIOClient;

public class BattleFieldStatusGetResultEventArgs : EventArgs
{
	public GvG.BattleFieldStatusGetResult result;

	public BattleFieldStatusGetResultEventArgs(MessageEventArgs e)
	{
		Dictionary<string, object> json = e.Message.Json.GetFirstArgAsDictionary();
		result = new GvG.BattleFieldStatusGetResult(json);
	}
}
