using UnityEngine;

public class SceneCallback : MonoBehaviour {

	private float waitTime;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {

		// Once past one second the scene change is called on every frame until this object is
		// gone.
		waitTime += Time.deltaTime;
		if (waitTime > 1.0f)
		{
			TFSceneManager.ChangeScene("Communication", false);
		}
	}
}
