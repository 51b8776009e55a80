/*
 * Turns a received socket message into event data, building GvG.SkillExeResult from its first
 * argument as a dictionary.
 */
using System;
using System.Collections.Generic;
using SocketIOClient;

public class SkillExeResultEventArgs : EventArgs
{
	public GvG.SkillExeResult result;

	public SkillExeResultEventArgs(MessageEventArgs e)
	{
		Dictionary<string, object> json = e.Message.Json.GetFirstArgAsDictionary();

		result = new GvG.SkillExeResult(json);
	}
}
