/*
 * Shows a G counter as a six-digit zero-padded label and can show a "+ n" popup when points are
 * added. Awake zeroes the count, loads the popup prefab and pre-builds a queue of popup instances.
 * Each instance is parented here, placed 120 units left of the counter, given the counter's scale
 * and made invisible. addCountGAnimation writes the added amount into a popup, plays its
 * animation, then adds to the count. addCountG adds without a popup, and SetG overwrites the
 * count.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace MissionBattle.UI
{
	public class MissionBattleGInfoHandler : MonoBehaviour
	{
		[SerializeField] private UILabel labelCountG;

		private GameObject prefLabel;                           //プレハブを格納
		private Queue<GameObject> plusCountG = new Queue<GameObject>();
		private int poolCount = 5;

		private long nowCountG {
			get;
			set;
		}

		private long prevCountG {
			get;
			set;
		}

		private void Init() {
			nowCountG = 0;
			prevCountG = 0;
			// "D6" pads to six digits, e.g. 42 shows as 000042; values above 999999 print all
			// their digits.
			labelCountG.text = nowCountG.ToString("D6");
		}

		private void CreatePool()
		{
			prefLabel = ResourceLoader.Load<GameObject>("Prefabs/SpriteAnimation/AddPtG");
			for(int idx=0; idx < poolCount; idx ++) {
				GameObject popup = CreateLabelInstance();
				plusCountG.Enqueue(popup);
			}
		}

		private GameObject CreateLabelInstance() {

			GameObject instobj = Instantiate(prefLabel) as GameObject;
			instobj.transform.parent = gameObject.transform;
			// Puts each popup 120 units to the left of the counter label, in this object's local
			// space.
			instobj.transform.localPosition = labelCountG.transform.localPosition - new Vector3(120.0f, 0.0f, 0);
			instobj.transform.localScale = labelCountG.transform.localScale;
			GameObject labelObj = instobj.transform.FindChild( "Main/Label_AddPtG").gameObject;
			UILabel label = labelObj.GetComponent<UILabel>();
			label.depth = 12;
			// Popups start at alpha 0, so they stay invisible until their animation changes that.
			label.alpha = 0.0f;
			return instobj;
		}

		private void Awake() {
			Init();
			CreatePool();
		}

		public void addCountGAnimation(long addG) {

			GameObject popup = null;

			if(plusCountG.Count > 0) {
				popup = plusCountG.Dequeue();
			}
			popup = CreateLabelInstance();
			Animation anim = popup.GetComponent<Animation>();

			GameObject labelObj = popup.transform.FindChild( "Main/Label_AddPtG").gameObject;
			UILabel addCountGLabel = labelObj.GetComponent<UILabel>();
			addCountGLabel.text = "+ " + addG;
			anim.Play("AddPtG");
			// The count is updated after the popup starts, so the label and the popup change in
			// the same call.
			addCountG(addG);
		}

		public void addCountG(long addCountG) {
			nowCountG += addCountG;
			labelCountG.text = nowCountG.ToString("D6");
		}

		private void labelFeedOut(UILabel updateLabel) {
			updateLabel.alpha = 0.0f;
			updateLabel.text = "0";
			plusCountG.Enqueue(updateLabel.gameObject);
		}

		public void SetG(long point) {
			// Replaces the count outright with no popup, e.g. to restore a known total.
			nowCountG = point;
			labelCountG.text = nowCountG.ToString("D6");
		}

		void OnDestroy() {
			prefLabel = null;
		}
	}
}
