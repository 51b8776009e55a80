/*
 * Holds one damage event: the amount, who dealt it and who received it, plus an id that the
 * manager assigns on add and sets to -1 on delete.
 */
using UnityEngine;

public class AttackDamageObject
{
	//=============================
	// public変数
	//=============================
	public int id;									// ADO_ID
	public long damage;								// ダメージ量
	public GameObject src;							// ダメージを与えた人のゲームオブジェクト
	public GameObject dst;							// ダメージを受けた人のゲームオブジェクト


	//=============================
	// コンストラクタ
	//=============================
	public AttackDamageObject (long damage, GameObject src, GameObject dst)
	{
		this.id = 0;
		this.damage = damage;
		this.src = src;
		this.dst = dst;
	}
}
