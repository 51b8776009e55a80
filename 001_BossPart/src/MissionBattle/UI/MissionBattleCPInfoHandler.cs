/*
 * Shows a CP total as a six-digit label and pops a "+ N" label animation for each gain. Awake
 * resets the count to zero and fills a queue with five label instances made from the AddPtCP
 * prefab. addCountCPAnimation takes one instance from the queue, or makes a new one when the queue
 * is empty, plays its clip and adds to the total. SetCP replaces the total without any animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MissionBattle.UI
{
	public class MissionBattleCPInfoHandler : MonoBehaviour
	{
		#region プロパティ

		/// <summary>
		/// 増加数ラベル
		/// </summary>
		private GameObject prefLabel;

		/// <summary>
		/// ※ オーバーしてしまった場合はPool数を増やし直すか、インスタンス出すようにして下さい
		/// </summary>
		private Queue<GameObject> plusCountCP = new Queue<GameObject>();

		/// <summary>
		/// Pool数（想定される最大同時表示数）
		/// </summary>
		private int poolCount = 5;

		/// <summary>
		/// 現在のカウントCP数
		/// </summary>
		private long nowCountCP{get;set;}

		/// <summary>
		/// 前のカウントCPしていたCP数
		/// </summary>
		private long prevCountCP{get;set;}

		/// <summary>
		/// CP表示ラベル
		/// </summary>
		public UILabel labelCountCP;
		#endregion プロパティ

		#region プライベートメソッド

		/// <summary>
		/// 戦闘を始める前の初期化
		/// </summary>
		private void Init()
		{
			this.nowCountCP = 0;
			this.prevCountCP = 0;

			// 一旦、0に戻す
			this.labelCountCP.text = this.nowCountCP.ToString("D6");
		}
		
		/// <summary>
		/// 非エフェクト部分を作成
		/// </summary>
		private void CreatePool()
		{
			// The prefab must be loaded before CreateLabelInstance runs, since each instance is
			// cloned from it.
			this.prefLabel = ResourceLoader.Load<GameObject>("Prefabs/SpriteAnimation/AddPtCP", false, false);

			for (int i = 0; i < this.poolCount; i++)
			{
				GameObject instance = this.CreateLabelInstance();
				this.plusCountCP.Enqueue(instance);
			}
		}

		private GameObject CreateLabelInstance()
		{
			// Each clone is parented here, placed 120 units left of the total label with the
			// label's scale, and its inner label starts hidden at alpha 0 with depth 12.
			GameObject effect = UnityEngine.Object.Instantiate(prefLabel) as GameObject;
			
			// プレハブの親
			effect.transform.parent = this.gameObject.transform;
			
			// プレハブの位置
			effect.transform.localPosition = this.labelCountCP.transform.localPosition - new Vector3(120f,0f,0f);
			
			// プレハブのサイズ
			effect.transform.localScale = this.labelCountCP.transform.localScale;
			
			// 実際アニメーションさせる部分（謎おまじない
			GameObject main = effect.transform.FindChild("Main/Label_AddPtCP").gameObject;
			
			// 実際アニメーションさせる部分
			UILabel comp = main.GetComponent<UILabel>();
			comp.depth = 12;
			comp.alpha = 0.0f;
			
			return effect;
		}

		#endregion プライベートメソッド

		#region システムメソッド

		// 初期化する
		private void Awake()
		{
			this.Init();
			this.CreatePool();
		}

		#endregion システムメソッド

		#region 公開メソッド

		/// <summary>
		/// CP増加アニメ
		/// </summary>
		public void addCountCPAnimation(long addCP)
		{
			GameObject effect = null;

			// 再利用できる分
			if( this.plusCountCP.Count > 0 )
			{
				// Dequeued instances are not put back by this method, so each call shrinks the
				// queue, and once it is empty new instances are created.
				effect = this.plusCountCP.Dequeue();
			}
			else
			{
				//足りないのでプレハブから作る
				effect = CreateLabelInstance();
			}

			// 実際アニメーションさせる部分
			Animation anim = effect.GetComponent<Animation>();
			
			// 実際アニメーションさせる部分（謎おまじない
			GameObject main = effect.transform.FindChild("Main/Label_AddPtCP").gameObject;
			
			// 実際アニメーションさせる部分
			UILabel comp = main.GetComponent<UILabel>();

			// For example, addCP 250 shows "+ 250", and the total then rises by the same 250
			// through addCountCP.
			comp.text = "+ " + addCP;
			anim.Play("AddPtCP");

			this.addCountCP(addCP);
		}

		/// <summary>
		/// CPのカウント数字を増やす処理
		/// </summary>
		public void addCountCP(long addCountCP)
		{
			// No bounds are checked; a negative argument lowers the total.
			this.nowCountCP += addCountCP;
			this.labelCountCP.text = this.nowCountCP.ToString("D6");

		}

		/// <summary>
		/// 加算表示ラベルを非表示にして、プールに戻す
		/// </summary>
		private void labelFeedOut(UILabel updateLabel)
		{
			updateLabel.alpha = 0f;
			updateLabel.text = "0";
			this.plusCountCP.Enqueue(updateLabel.gameObject);
		}

		/// <summary>
		/// CP表示ラベルを直接設定する（一瞬で値が変わる）
		/// </summary>
		/// <param name="point">Point.</param>
		public void SetCP(long point)
		{
			// nowCountCP is overwritten, so later additions start from point.
			this.nowCountCP = point;
			this.labelCountCP.text = this.nowCountCP.ToString("D6");
		}

		#endregion 公開メソッド

		private void OnDestroy()
		{
			prefLabel = null;
		}
	}
}
