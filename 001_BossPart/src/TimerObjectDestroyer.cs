/*
 * Destroys or toggles its own GameObject after a delay. Set starts both a per-frame countdown and
 * a WaitForSeconds coroutine, and whichever ends first destroys the object; SetActivate only
 * schedules a SetActive call.
 */
using UnityEngine;
using System.Collections;

public class TimerObjectDestroyer : MonoBehaviour {

	private float	time = 0.0f;
	private bool	isCountingDown = false;

	private void Update () {
		if(isCountingDown){
			time -= Time.deltaTime;
			// A time of zero or less passed to Set destroys the object on the next Update.
			if((time <= 0.0f) && (this.gameObject != null)){
				Destroy(this.gameObject);
			}
		}
	}

	public void Set(float time){
		this.time = time;
		isCountingDown = true;
		StartCoroutine(DestroyAfterWaitForSeconds(time));
	}

	private IEnumerator DestroyAfterWaitForSeconds(float time){
		yield return new WaitForSeconds(time);
		if(this.gameObject != null){
			Destroy(this.gameObject);
		}
	}
	/// <summary>
	/// Does not set isCountingDown, so only the coroutine acts and the object is not destroyed.
	/// </summary>
	public void SetActivate(float time,bool value = false){
		StartCoroutine(SetActiveAfterWaitForSeconds(time,value));
	}
	
	private IEnumerator SetActiveAfterWaitForSeconds(float time,bool value){
		yield return new WaitForSeconds(time);
		if(this.gameObject != null){
			// Deactivating the object stops every coroutine on this component, including a pending
			// Set delay, while the Update countdown also halts until the object is active again.
			this.gameObject.SetActive(value);
		}
	}

	void OnApplicationQuit(){
	}
}
