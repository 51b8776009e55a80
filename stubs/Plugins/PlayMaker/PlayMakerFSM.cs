// Stand-in for PlayMaker: PlayMakerFSM and its variables; events are recorded, no state machine runs (the FSMs live in scene files).
using System.Collections.Generic;
using UnityEngine;
using HutongGames.PlayMaker;

public class PlayMakerFSM : MonoBehaviour
{
	public string FsmName = "FSM";
	Fsm fsm;
	public Fsm Fsm => fsm ??= new Fsm(this);
	public FsmVariables FsmVariables { get; } = new FsmVariables();

	/// <summary>Set by whoever stands in for the scene's state machine; empty until then.</summary>
	public string ActiveStateName { get; set; } = string.Empty;

	/// <summary>Every event sent, oldest first.</summary>
	public List<string> SentEvents { get; } = new List<string>();
	public string LastEvent => SentEvents.Count > 0 ? SentEvents[SentEvents.Count - 1] : null;

	/// <summary>Raised for each event sent, for whoever stands in for the scene's state machine.</summary>
	public static event System.Action<PlayMakerFSM, string> EventSent;

	public void SendEvent(string eventName) { SentEvents.Add(eventName); EventSent?.Invoke(this, eventName); }
}

namespace HutongGames.PlayMaker
{
	public class Fsm
	{
		readonly PlayMakerFSM owner;
		internal Fsm(PlayMakerFSM owner) { this.owner = owner; }
		public string Name => owner.FsmName;
		public void Event(string eventName) => owner.SendEvent(eventName);
	}

	/// <summary>Named variables, created on first use and kept.</summary>
	public class FsmVariables
	{
		readonly Dictionary<string, NamedVariable> vars = new Dictionary<string, NamedVariable>();

		T Get<T>(string name) where T : NamedVariable, new()
		{
			if (!vars.TryGetValue(name, out var v)) vars[name] = v = new T { Name = name };
			return (T)v;
		}

		public FsmBool GetFsmBool(string name) => Get<FsmBool>(name);
		public FsmString GetFsmString(string name) => Get<FsmString>(name);
		public FsmGameObject GetFsmGameObject(string name) => Get<FsmGameObject>(name);
	}

	public abstract class NamedVariable { public string Name { get; set; } }
	public class FsmBool : NamedVariable { public bool Value { get; set; } }
	public class FsmString : NamedVariable { public string Value { get; set; } = string.Empty; }
	public class FsmGameObject : NamedVariable { public GameObject Value { get; set; } }
}
