/*
 * Turns a received socket message into event data, building GvG.AwakeSkillExeResult from its first
 * argument read as a dictionary.
 */
using System;
using System.Collections.Generic;
using SocketIOClient;

public class AwakeSkillExeResultEventArgs : EventArgs
{
	public GvG.AwakeSkillExeResult result;

	public AwakeSkillExeResultEventArgs(MessageEventArgs e)
	{
		Dictionary<string, object> json = e.Message.Json.GetFirstArgAsDictionary();

		result = new GvG.AwakeSkillExeResult(json);
	}
}
