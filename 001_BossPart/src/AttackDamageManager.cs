/*
 * Keeps a registry of damage records, each keyed by an integer id that only ever increases, and
 * exposes it through a static instance that Awake sets. Adding a record stamps it with the next
 * id, then copies it into the first slot marked deleted (id -1) or appends it. Deleting only marks
 * a slot with -1, so list positions never shift. Searching scans the list in order and returns
 * null when no record has the id. OnDestroy empties the list and clears the static reference.
 */
using UnityEngine;
using System.Collections.Generic;

public class AttackDamageManager : MonoBehaviour
{
	//==============================
	// static変数
	//==============================
	static AttackDamageManager instance;

	//==============================
	// public変数
	//==============================
	public static AttackDamageManager Instance { get { return instance; } }		// ADO_Controlのインスタンス取得

	//==============================
	// private変数
	//==============================
	int ado_id;																	// ADO_ID
	/// <summary>
	/// Slots are never removed while the manager lives; a deleted slot keeps its object with id -1
	/// until the next add reuses it.
	/// </summary>
	List<AttackDamageObject> ado_list = new List<AttackDamageObject> ();		// ADO_リスト


	//==============================
	// 初期化処理
	//==============================
	void Awake ()
	{
		instance = this;
	}

	//--------------------
	// 初回フレーム更新前の初期化処理
	//--------------------
	void Start ()
	{
	}

	// Update is called once per frame
	void Update ()
	{
	}

	//==============================
	// ADO_管理処理
	//==============================
	// ADO_リスト追加
	public int AddAttackDamageObject (AttackDamageObject ado)
	{
		// The id returned is the counter before it is incremented, so the first add returns 0 and
		// the next returns 1; a reused slot still gets a new id, so ids never repeat.
		int ret_id = ado_id;

		// ADO_の設定
		ado.id = ado_id;

		// ADO_リストにADO_IDが「-1」の削除済みADO_が存在したら該当部分に上書きして終了
		foreach (AttackDamageObject checl_ado in ado_list) {
			// A reused slot receives copies of the fields, so the ado passed in is not stored and
			// later searches return the slot object. Example: with ids 0, 1 and 2 stored and 1
			// deleted, the next add writes id 3 into the second slot.
			if (checl_ado.id == -1) {
				checl_ado.id = ado.id;
				checl_ado.damage = ado.damage;
				checl_ado.src = ado.src;
				checl_ado.dst = ado.dst;

				ado_id++;

				return ret_id;
			}
		}

		// 削除済のADO_が存在しない場合は、新たにADO_を追加する
		ado_list.Add (ado);

		// 次回のADO_IDが被ることのないようにIDのカウントを増やしておく
		ado_id++;

		return ret_id;
	}

	// ADO_リスト検索
	public AttackDamageObject SearchAttackDamageObject (int ado_id)
	{
		// Linear scan in list order; falls through to null when no slot carries the id.
		foreach (AttackDamageObject ado in ado_list) {
			if (ado.id == ado_id) {
				return ado;
			}
		}

		return null;
	}

	// ADO_リスト削除
	//   一度削除したADO_を消すとリストの順番がかわるので取得した情報がおかしくなる。
	//   「-1」に設定し、追加した時上書きする。
	public void DeleteAttackDamageObject (int ado_id)
	{
		foreach (AttackDamageObject ado in ado_list) {
			if (ado.id == ado_id) {
				// The object stays in the list so the indices of the other slots remain valid.
				ado.id = -1;
			}
		}
	}

	//==============================
	// 破棄処理
	//==============================
	void OnDestroy ()
	{
		// ADO_リストの場所を開放
		ado_list.Clear ();
		ado_list = null;

		// static変数をクリア
		instance = null;
	}
}
