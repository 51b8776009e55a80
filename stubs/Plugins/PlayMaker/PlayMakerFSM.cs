// Stand-in for PlayMaker: PlayMakerFSM and its variables. An FSM runs the state machine graph that its
// scene gives it (Graph, from the Player's scene table); one with no graph keeps and records its events only.
using System.Collections.Generic;
using UnityEngine;
using HutongGames.PlayMaker;

public class PlayMakerFSM : MonoBehaviour
{
	public string FsmName = "FSM";
	Fsm fsm;
	public Fsm Fsm => fsm ??= new Fsm(this);
	public FsmVariables FsmVariables { get; } = new FsmVariables();

	/// <summary>The state machine the scene gives this FSM; null when it has none.</summary>
	[System.NonSerialized] public FsmGraph Graph;

	/// <summary>The state the graph is in; empty until it starts (or always, with no graph).</summary>
	public string ActiveStateName { get; private set; } = string.Empty;

	/// <summary>Every event sent, oldest first.</summary>
	public List<string> SentEvents { get; } = new List<string>();
	public string LastEvent => SentEvents.Count > 0 ? SentEvents[SentEvents.Count - 1] : null;

	int entered;          // counts state entries: an action that sees it change knows the state was left
	readonly List<FsmAction.Running> running = new List<FsmAction.Running>();
	bool finishPending;

	void Start()
	{
		if (Graph != null && ActiveStateName.Length == 0) Enter(Graph.StartState);
	}

	public void SendEvent(string eventName)
	{
		SentEvents.Add(eventName);
		if (Graph == null || ActiveStateName.Length == 0) return;
		string to = Graph.Target(ActiveStateName, eventName);
		if (to != null) Enter(to);
	}

	/// <summary>Enters a state: its actions run in order; when all have finished, FINISHED is sent (in the next frame).</summary>
	void Enter(string state)
	{
		int entry = ++entered;
		ActiveStateName = state;
		running.Clear();
		finishPending = false;
		foreach (FsmAction action in Graph.Actions(state))
		{
			FsmAction.Running r = action.Run(this);
			if (entry != entered) return;
			if (r != null) running.Add(r);
		}
		finishPending = true;
	}

	void Update()
	{
		if (Graph == null || !finishPending) return;
		int entry = entered;
		foreach (FsmAction.Running r in running.ToArray())
		{
			if (!r.Done()) continue;
			running.Remove(r);
			r.Finish?.Invoke();
			if (entry != entered) return;
		}
		if (running.Count > 0) return;
		finishPending = false;
		SendEvent("FINISHED");
	}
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
