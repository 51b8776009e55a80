/*
 * Holds reusable copies of one prefab. CreateInstance only records the prefab and parent, and
 * copies are made on demand. Pull returns the first inactive copy, or instantiates a new one with
 * playOnAwake off, under the parent and with a TimerObjectDestroyer set to its particle lifetime.
 * Push just deactivates a copy so Pull can hand it out again, and nothing is ever removed from the
 * list. Destroyed copies compare equal to null in Unity and are skipped.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class InstanceList
{
	GameObject prefab;
	Transform parentTransform;

	List<GameObject> instance_list = new List<GameObject>();

	/// <summary>
	/// 生成に使うプレハブと親を設定する
	/// </summary>
	/// <param name="prefab">Prefab.</param>
	/// <param name="num">Number.</param>
	/// <param name="parent">Parent.</param>
	public void CreateInstance(GameObject prefab, int num, GameObject parent)
	{
		this.prefab = prefab;
		// parent must not be null, because its transform is read here.
		parentTransform = parent.transform;
	}

	/// <summary>
	/// 今activeになっているオブジェクトを配列で返す
	/// </summary>
	/// <returns>The active object.</returns>
	public GameObject[] GetActiveObject()
	{
		List<GameObject> list = new List<GameObject> ();
		foreach (GameObject obj in instance_list) {
			if (obj != null && obj.activeSelf) {
				list.Add (obj);
			}
		}
		return list.ToArray ();
	}
		
	/// <summary>
	/// プールから生成済みで返却済みの使われてないのがあれば取り出す
	/// </summary>
	public GameObject Pull(){
		GameObject go = instance_list.Where (go_ => go_ != null && go_.activeSelf == false).FirstOrDefault ();
		if (go == null) {
			go = GameObject.Instantiate (prefab);
			var pss = go.GetComponentsInChildren<ParticleSystem> (true);
			for (var i = 0; i < pss.Length; i++) {
				pss [i].playOnAwake = false;
			}
			go.transform.parent = parentTransform;
			TimerObjectDestroyer destroyer = go.AddComponent<TimerObjectDestroyer> ();
			// Requires EffectManager.Instance to exist, since the lifetime comes from it.
			destroyer.SetActivate (EffectManager.Instance.GetParticleLifeTime (go));

			instance_list.Add (go);
		}

		return go;
	}

	/// <summary>
	/// Bosspart用、再生時間はBossEffectManagerから取得する
	/// </summary>
	public GameObject BossPartPull(){
		GameObject go = instance_list.Where (go_ => go_ != null && go_.activeSelf == false).FirstOrDefault ();
		if (go == null) {
			go = GameObject.Instantiate (prefab);
			var pss = go.GetComponentsInChildren<ParticleSystem> (true);
			for (var i = 0; i < pss.Length; i++) {
				pss [i].playOnAwake = false;
			}
			go.transform.parent = parentTransform;
			TimerObjectDestroyer destroyer = go.AddComponent<TimerObjectDestroyer> ();
			// Same as Pull, except the lifetime comes from BossEffectManager, which must exist
			// when this is called.
			destroyer.SetActivate (BossPart.BossEffectManager.Instance.GetParticleLifeTime (go));

			instance_list.Add (go);
		}

		return go;
	}

	/// <summary>
	/// 非activeにして返す
	/// </summary>
	public void Push(GameObject obj){
		obj.SetActive (false);
	}
}
