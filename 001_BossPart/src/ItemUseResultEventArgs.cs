/*
 * Event data for item-use replies: ItemUseResultEventArgs builds ItemUseResult from the message's
 * first argument, and SNSUseResultEventArgs also parses that same argument into SNSUseResult.
 */
using System;
using System.Collections.Generic;
using GvG;
using SocketIOClient;

public class ItemUseResultEventArgs :EventArgs
{
	public GvG.ItemUseResult result;

	public ItemUseResultEventArgs(MessageEventArgs e)
	{
		result = new GvG.ItemUseResult(e.Message.Json.GetFirstArgAsDictionary());
	}
}

public class SNSUseResultEventArgs : ItemUseResultEventArgs
{
	public GvG.SNSUseResult snsResult;

	public SNSUseResultEventArgs(MessageEventArgs e) : base(e)
	{
		snsResult = new GvG.SNSUseResult(e.Message.Json.GetFirstArgAsDictionary());
	}
}
