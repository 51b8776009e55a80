/*
 * Swaps the battle HUD from the follower part to the boss part. The follower's right-side panel
 * plays its out animation, a coroutine polls each frame until that animation stops, and then the
 * boss panel is activated and animated in. The bottom arrows switch between the attack set and the
 * skill set, and Start shows the attack set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MissionBattle.Follower
{
	public class ChangePart : BaseSingleton<ChangePart>
	{
		//Start is called before the first frame update
		void Start()
		{
			// 攻撃アロー表示
			ChangeBottomAnchorUI(true);
		}

		#region RightAnchor
		[Header("RightAnchor")]

		[SerializeField]
		//フォロワー側UIコンポーネント
		private Animation followerRightAnchorAnim;

		[SerializeField]
		//ボス側UIコンポーネント
		private Animation bossRightAnchorAnim;

		//FollowerとBossの右側UI遷移アニメーション
		public void ChangeRightAnchorUI()
		{
			//フォロワー側のUIを消す
			followerRightAnchorAnim.Play("ChangePart_Out");
			// The coroutine runs on this component, so deactivating or destroying this object
			// before the follower animation ends leaves the boss panel hidden.
			StartCoroutine(RightAnchorAnimComplete());

		}

		//フォロワーのUI消去後、遅延をかけてボス側UIを表示する
		private IEnumerator RightAnchorAnimComplete()
		{
			//フォロワーのアニメーションが終わるまで待機
			while (followerRightAnchorAnim.isPlaying)
			{
				yield return null;
			}

			//ボス側UIを表示
			bossRightAnchorAnim.gameObject.SetActive(true);
			bossRightAnchorAnim.Play("ChangePart_In");

		}
		#endregion

		#region BottomAnchor
		[Header("BottomAnchor")]

		[SerializeField]
		//攻撃ゲージ下に表示される矢印
		private List<GameObject> attackArrows = new List<GameObject>();

		[SerializeField]
		//スキルゲージ下に表示される矢印
		private List<GameObject> skillArrows = new List<GameObject>();

		// 攻撃アロー/スキルアロー表示
		public void ChangeBottomAnchorUI(bool flag)
		{
			// Skill arrows always get the opposite state to attack arrows, so true shows the
			// attack set and hides the skill set.
			foreach(GameObject go in attackArrows)
			{
				go.SetActive(flag);
			}

			foreach(GameObject go in skillArrows)
			{
				go.SetActive(!flag);
			}
		}
		#endregion

		private void OnDestroy()
		{
			// Clears the inherited instance reference once this component is destroyed.
			instance = null;
		}

	}
}
