/*
 * Wraps the PlayMakerFSM on the same GameObject so other scripts can send it fixed event names and
 * ask which state is active.
 */
using UnityEngine;

[RequireComponent(typeof(PlayMakerFSM))]
public abstract class BaseFSMEvents : MonoBehaviour {

    public PlayMakerFSM fsm;

    protected virtual void Awake()
    {
        // An fsm assigned in the Inspector is kept; the sibling component, which RequireComponent
        // guarantees, is looked up only when the field is empty.
        if (fsm == null)
        {
            this.fsm = this.GetComponent<PlayMakerFSM>();
        }
    }

	///<summary>
    ///GO_NEXTを送る
    ///</summary>
    public void GoNext()
    {
        this.fsm.SendEvent("GO_NEXT");        
    }

	///<summary>
	///NEXTを送る
	///</summary>
	public void Next()
	{
		this.fsm.SendEvent("NEXT");        
	}

    ///<summary>
    ///POSITIVEを送る
    ///</summary>
    public void Positive()
    {
        this.fsm.SendEvent("POSITIVE");
    }

    ///<summary>
    ///NEGATIVEを送る
    ///</summary>
    public void Negative()
    {
        this.fsm.SendEvent("NEGATIVE");
    }

    /// <summary>
    /// 現在のステートが指定したステートかどうか
    /// </summary>
    /// <param name="state_name"></param>
    /// <returns></returns>
    public bool IsState(string state_name)
    {
        // Exact, case-sensitive comparison against the name of the state that is running now.
        return this.fsm.ActiveStateName.Equals(state_name);
    }
}
