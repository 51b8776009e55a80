using UnityEngine;

public class BulletTimer : MonoBehaviour {

	public float timer;

	void Awake() {
		// float.MaxValue means it never hides until a caller sets timer; at 0 or below the object
		// is deactivated, not destroyed.
		timer = float.MaxValue;
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		timer -= Time.deltaTime;
		if (timer <= 0f) {
			gameObject.SetActive(false);
		}
	}
}
