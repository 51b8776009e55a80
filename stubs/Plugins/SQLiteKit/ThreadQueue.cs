// Stand-in for the SQLite kit: ThreadQueue, the worker that runs SQLiteAsync's jobs (here one batch per frame on the main thread).
using System;
using System.Collections.Generic;
using UnityEngine;

public class ThreadQueue : MonoBehaviour
{
	readonly Queue<Action> jobs = new Queue<Action>();

	internal static ThreadQueue Create()
	{
		var go = new GameObject("ThreadQueue");
		DontDestroyOnLoad(go);
		return go.AddComponent<ThreadQueue>();
	}

	internal void Add(Action job) { jobs.Enqueue(job); }

	void Update()
	{
		// Jobs added by this frame's callbacks wait for the next frame.
		for (int n = jobs.Count; n > 0; n--)
		{
			try { jobs.Dequeue()(); }
			catch (Exception e) { Debug.LogException(e); }
		}
	}
}
