/*
 * A stateless component that sets its object's scale once, on Awake, from
 * NguiSetting.GetAdjustScreen.
 */
using UnityEngine;

namespace MissionBattle.Tutorial
{
    public class MissionBattleTutorialFrameViewController : MonoBehaviour
    {
	    void Awake()
	    {
		    //自身のスケールを画面に合わせて調整
		    this.gameObject.transform.localScale = NguiSetting.GetAdjustScreen();
	    }
    }
}
