/*
 * Scene singleton that forwards guild status updates and open/close requests to the own and rival
 * detail windows. A second instance destroys its whole GameObject. Opening or closing only toggles
 * the window's GameObject.
 */
using UnityEngine;

public class GvGStatusIconManager : MonoBehaviour {

	private static GvGStatusIconManager instance = null;

    [SerializeField]
    private GvGStatusIconDetail ownIconDetail;

    [SerializeField]
    private GvGStatusIconDetail rivalIconDetail;
    
    public static GvGStatusIconManager Instance {
        get { return instance; }
    }

    public void UpdateOwnIcon(SkillEffectInfo info) {
        this.ownIconDetail.UpdateIconList(info);
    }

    public void UpdateRivalIcon(SkillEffectInfo info) {
        this.rivalIconDetail.UpdateIconList(info);
    }

    public void OpenOwnDetailWindow() {
        this.ownIconDetail.gameObject.SetActive(true);
    }

    public void OpenRivalDetailWindow() {
        this.rivalIconDetail.gameObject.SetActive(true);
    }

    public void CloseOwnDetailWindow() {
        this.ownIconDetail.gameObject.SetActive(false);
    }

    public void CloseRivalDetailWindow() {
        this.rivalIconDetail.gameObject.SetActive(false);
    }

    // Instance
    void Awake() {
        if (instance != null) {
            Destroy(this.gameObject);
            return;
        }
        instance = this;

		// やっぱり自前でもやんないと使えない。。
		this.ownIconDetail.Init();
		this.rivalIconDetail.Init();
    }
}
