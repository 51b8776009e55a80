// The test's stand-in for the scene's PlayMaker state machine of GameApiManager (scene data, not
// here): it moves on the events the code sends and calls the state's method, as the code's comments
// describe: Ready -GO_NEXT-> Send (SendRequest) -POSITIVE-> Success (Success()) -GO_NEXT-> Ready;
// Send -NEGATIVE-> Error (Error()) -NEGATIVE-> Ready; Send -TimeOut-> TimeOut (TimeOut());
// Send -Ready-> Ready; Error/TimeOut -POSITIVE-> Send (a retry).
using System.Collections;
using System.Reflection;
using UnityEngine;

static class ApiStateMachine
{
    public static void Attach() { Detach(); PlayMakerFSM.EventSent += On; Engine.BeforeFrame += ReadyAll; }
    public static void Detach() { PlayMakerFSM.EventSent -= On; Engine.BeforeFrame -= ReadyAll; }

    // A state machine starts in Ready.
    static void ReadyAll()
    {
        foreach (GameApiManager api in Object.FindObjectsOfType<GameApiManager>())
            if (api.fsm != null && api.fsm.ActiveStateName == "") api.fsm.ActiveStateName = "Ready";
    }

    static void On(PlayMakerFSM fsm, string ev)
    {
        GameApiManager api = fsm.GetComponentInParent<GameApiManager>();
        if (api == null || api.fsm != fsm) return;
        switch (fsm.ActiveStateName + " " + ev)
        {
            case "Ready GO_NEXT": case "Error POSITIVE": case "TimeOut POSITIVE":
                fsm.ActiveStateName = "Send";
                api.StartCoroutine((IEnumerator)Call(api, "SendRequest"));
                break;
            case "Send POSITIVE": fsm.ActiveStateName = "Success"; Call(api, "Success"); break;
            case "Send NEGATIVE": fsm.ActiveStateName = "Error"; Call(api, "Error"); break;
            case "Send TimeOut": fsm.ActiveStateName = "TimeOut"; Call(api, "TimeOut"); break;
            case "Send Ready": case "Success GO_NEXT": case "Error NEGATIVE":
                fsm.ActiveStateName = "Ready";
                break;
        }
    }

    static object Call(GameApiManager api, string method) =>
        typeof(GameApiManager).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(api, null);
}
