// Stand-in for PlayMaker: a state machine graph in the plain form a scene file gives it (states, their
// entry actions, transitions on events), and the few stock actions the scenes use.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
	/// <summary>
	/// States by name, each with its entry actions and its transitions (event to state); global
	/// transitions apply in every state. Built as:
	/// new FsmGraph("Ready").State("Ready").On("GO_NEXT", "Send").State("Send", FsmAction.SendMessage("SendRequest", "Obj"))...
	/// </summary>
	public class FsmGraph
	{
		public readonly string StartState;
		readonly Dictionary<string, FsmAction[]> actions = new Dictionary<string, FsmAction[]>();
		readonly Dictionary<(string, string), string> transitions = new Dictionary<(string, string), string>();
		readonly Dictionary<string, string> global = new Dictionary<string, string>();
		string last;

		public FsmGraph(string startState) { StartState = startState; }

		/// <summary>Adds a state with its entry actions; On() after it adds that state's transitions.</summary>
		public FsmGraph State(string name, params FsmAction[] entry)
		{
			actions[name] = entry;
			last = name;
			return this;
		}

		/// <summary>A transition from the state added last.</summary>
		public FsmGraph On(string eventName, string to)
		{
			transitions[(last, eventName)] = to;
			return this;
		}

		/// <summary>A global transition: the event leads to the state from any state.</summary>
		public FsmGraph Global(string eventName, string to)
		{
			global[eventName] = to;
			return this;
		}

		public IEnumerable<string> States => actions.Keys;
		internal FsmAction[] Actions(string state) => actions.TryGetValue(state, out var a) ? a : Array.Empty<FsmAction>();

		internal string Target(string state, string eventName)
		{
			if (transitions.TryGetValue((state, eventName), out string to)) return to;
			return global.TryGetValue(eventName, out to) ? to : null;
		}
	}

	/// <summary>A state's entry action. Each of these finishes at once, but Wait (and a delayed SendEvent).</summary>
	public abstract class FsmAction
	{
		/// <summary>An action still running after entry: done when Done() says so; then Finish runs.</summary>
		public class Running
		{
			public Func<bool> Done;
			public Action Finish;
		}

		/// <summary>Runs the action on entry; a Running when it has not finished yet.</summary>
		public abstract Running Run(PlayMakerFSM fsm);

		/// <summary>An object named by path (active or not, as the scene's reference to it), or the FSM's own with no path.</summary>
		protected static GameObject Target(PlayMakerFSM fsm, string path)
		{
			if (string.IsNullOrEmpty(path)) return fsm.gameObject;
			GameObject go = GameObject.Find(path);
			int slash = path.IndexOf('/');
			if (go == null && slash > 0)
				foreach (GameObject root in Engine.Roots())
					if (root.name == path.Substring(0, slash) && (go = root.transform.Find(path.Substring(slash + 1))?.gameObject) != null) break;
			if (go == null) Debug.LogError("PlayMaker " + fsm.FsmName + "/" + fsm.ActiveStateName + ": no object " + path);
			return go;
		}

		/// <summary>Send Message: the method on the components of the object at path (the FSM's own with none).</summary>
		public static FsmAction SendMessage(string method, string path = null, object argument = null) =>
			new Do((fsm, self) =>
			{
				GameObject go = Target(fsm, path);
				if (go == null) return;
				if (argument == null) go.SendMessage(method, SendMessageOptions.RequireReceiver);
				else go.SendMessage(method, argument, SendMessageOptions.RequireReceiver);
			});

		/// <summary>Send Message to the object held in one of this FSM's GameObject variables (the action's
		/// game object given as that variable).</summary>
		public static FsmAction SendMessageToVariable(string method, string variable) =>
			new Do((fsm, self) =>
			{
				GameObject go = fsm.FsmVariables.GetFsmGameObject(variable).Value;
				if (go == null) Debug.LogError("PlayMaker " + fsm.FsmName + "/" + fsm.ActiveStateName + ": no object in " + variable);
				else go.SendMessage(method, SendMessageOptions.RequireReceiver);
			});

		/// <summary>Send Event: to this FSM, or to the FSM at path (by name when given), after delay seconds.</summary>
		public static FsmAction SendEvent(string eventName, string path = null, string fsmName = null, float delay = 0f) =>
			new SendEventAction { eventName = eventName, path = path, fsmName = fsmName, delay = delay };

		/// <summary>Load Level: the scene by name.</summary>
		public static FsmAction LoadScene(string scene) => new Do((fsm, self) => Application.LoadLevel(scene));

		/// <summary>Wait: finishes after the given seconds.</summary>
		public static FsmAction Wait(float seconds) => new WaitAction { seconds = seconds };

		/// <summary>Set Bool Value on one of this FSM's variables.</summary>
		public static FsmAction SetBool(string variable, bool value) =>
			new Do((fsm, self) => fsm.FsmVariables.GetFsmBool(variable).Value = value);

		/// <summary>Bool Test: sends isTrue or isFalse by one of this FSM's bool variables.</summary>
		public static FsmAction BoolTest(string variable, string isTrue, string isFalse) =>
			new Do((fsm, self) => fsm.SendEvent(fsm.FsmVariables.GetFsmBool(variable).Value ? isTrue : isFalse));

		/// <summary>Set Property: a string property of the component of the given type at path, to one of this
		/// FSM's string variables.</summary>
		public static FsmAction SetProperty(string path, Type type, string property, string variable) =>
			new Do((fsm, self) =>
			{
				Component c = Any(fsm, path)?.GetComponent(type);
				if (c != null) type.GetProperty(property).SetValue(c, fsm.FsmVariables.GetFsmString(variable).Value);
			});

		/// <summary>Activate Game Object: sets the object at path active or not (the action holds the object
		/// itself, so an inactive one is found too).</summary>
		public static FsmAction Activate(string path, bool active) =>
			new Do((fsm, self) => { GameObject go = Any(fsm, path); if (go != null) go.SetActive(active); });

		/// <summary>The object at path active or not (the action holds its object, whatever its state).</summary>
		static GameObject Any(PlayMakerFSM fsm, string path)
		{
			GameObject go = string.IsNullOrEmpty(path) ? fsm.gameObject : GameObject.Find(path);
			for (int cut = path == null ? -1 : path.LastIndexOf('/'); go == null && cut > 0; cut = path.LastIndexOf('/', cut - 1))
			{
				GameObject parent = GameObject.Find(path.Substring(0, cut));
				if (parent != null) go = parent.transform.Find(path.Substring(cut + 1))?.gameObject;
			}
			if (go == null) Debug.LogError("PlayMaker " + fsm.FsmName + "/" + fsm.ActiveStateName + ": no object " + path);
			return go;
		}

		sealed class Do : FsmAction
		{
			readonly Action<PlayMakerFSM, Do> body;
			public Do(Action<PlayMakerFSM, Do> body) { this.body = body; }
			public override Running Run(PlayMakerFSM fsm) { body(fsm, this); return null; }
		}

		sealed class WaitAction : FsmAction
		{
			public float seconds;
			public override Running Run(PlayMakerFSM fsm)
			{
				float end = Time.time + seconds;
				return new Running { Done = () => Time.time >= end };
			}
		}

		sealed class SendEventAction : FsmAction
		{
			public string eventName, path, fsmName;
			public float delay;

			public override Running Run(PlayMakerFSM fsm)
			{
				if (delay <= 0f) { Send(fsm); return null; }
				float end = Time.time + delay;
				return new Running { Done = () => Time.time >= end, Finish = () => Send(fsm) };
			}

			void Send(PlayMakerFSM fsm)
			{
				PlayMakerFSM to = fsm;
				if (!string.IsNullOrEmpty(path))
				{
					to = null;
					GameObject go = Target(fsm, path);
					if (go != null)
						foreach (PlayMakerFSM f in go.GetComponents<PlayMakerFSM>())
							if (fsmName == null || f.FsmName == fsmName) { to = f; break; }
				}
				if (to != null) to.SendEvent(eventName);
			}
		}
	}
}
