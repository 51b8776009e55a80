/*
 * Runs delayed callbacks through one lazily created GameObject that persists across scene loads.
 * WaitFrame and WaitEndOfFrame start coroutines on it. CallNextLateUpdate adds actions to a static
 * list that LateUpdate runs and then empties.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CoroutineManager : MonoBehaviour
{
	static List<System.Action> lateUpdateCallList = new List<System.Action>();
	static CoroutineManager _instance = null;
	static CoroutineManager Instance
	{
		get
		{
			if (_instance == null)
			{
				// The object is created on first access and marked to survive scene loads, so
				// later calls reuse the same one.
				_instance = new GameObject("CoroutineManager").AddComponent<CoroutineManager>();
				DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}
	public static IEnumerator WaitFrameCor(int frameCount, System.Action callback)
	{
		int currentTime = 0;
		while (true)
		{
			// With frameCount 2, the coroutine yields twice and calls back on the third resume. A
			// count of 0 or less calls back immediately.
			if (currentTime >= frameCount)
			{
				break;
			}
			currentTime++;
			yield return null;
		}
		if (callback != null)
		{
			callback();
		}
		yield return null;
	}
	
	//一定フレーム数経過後にコールバック
	public static void WaitFrame(int frameCount, System.Action callback)
	{
		Instance.StartCoroutine(WaitFrameCor(frameCount, callback));
	}

	//フレーム描画終了後にコールバック
	public static IEnumerator WaitEndOfFrameCor(System.Action callback)
	{
		yield return new WaitForEndOfFrame();
		if (callback != null)
		{
			callback();
		}
	}
	
	//フレーム描画終了後にコールバック
	public static void WaitEndOfFrame(System.Action callback)
	{
		Instance.StartCoroutine(WaitEndOfFrameCor(callback));
	}

	//次のLateUpdateでコールバック
	public static void CallNextLateUpdate(System.Action callback)
	{
		// This does not touch Instance, so queued actions run only once another call has created
		// the manager.
		lateUpdateCallList.Add(callback);
	}
		
	void LateUpdate()
	{
		if(lateUpdateCallList.Count > 0)
		{
			// Count is read on every pass, so actions queued by a callback during the loop also
			// run this frame before Clear.
			for (int i = 0; i < lateUpdateCallList.Count; i++)
			{
				lateUpdateCallList[i]();
			}
			lateUpdateCallList.Clear();	
		}
	}
}
