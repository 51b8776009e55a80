using UnityEngine;

/**
* スクリーンショット取得用クラス
* シーン中でこのクラスをAddComponentしておく
*/
public class CaptureScreen : MonoBehaviour {
	private float capture_time = 0.0f;
	private int capture_cnt = 0;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// 0.5秒ごとにスクリーンショット撮影
		capture_time += Time.deltaTime;
		// Saves one numbered screenshot about every 0.5 s. The D4 format pads to four digits, so
		// the 10000th file gets a longer name.
		if (capture_time > 0.5f) {
			string file_name = string.Format("capture/capture{0:D4}.png", capture_cnt);
			capture_cnt++;
			Application.CaptureScreenshot(file_name);
			capture_time = 0.0f;
		}
	}
}
