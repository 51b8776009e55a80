/*
 * In debug builds, counts frames and every half second shows the average rate in red on a GUIText
 * found by name.
 */
using UnityEngine;

public class DebugFps : MonoBehaviour {

	private const float INTERVAL = 0.5f;				// [s] 計測間隔
	private GUIText gui_text = null;					// 文字列表示
	private float start_sec;					// 計測開始時刻
	private int fps;							// フレームカウンタ
	private int last_fps;
	private bool is_debug;
	
	void Start ()
	{
		is_debug = UnityEngine.Debug.isDebugBuild; 
		GameObject obj = GameObject.Find("DebugFps");
		gui_text = obj.GetComponent<GUIText>();
		start_sec = Time.timeSinceLevelLoad;
		if (is_debug == false)
			gui_text.text = string.Empty;
	}
	
	void Update ()
	{
		if(is_debug == false)
			return;
		fps++;
		float nowTime = Time.timeSinceLevelLoad - start_sec;
		if(nowTime >= INTERVAL)
		{
			// Example: 31 frames over 0.52 seconds gives 59.6, truncated to 59.
			last_fps = (int)(fps / nowTime);
			start_sec = Time.timeSinceLevelLoad;
			fps = 0;
			Color color = new Color(1.0f,0.0f,0.0f);
			gui_text.material.color = color;
			gui_text.text = "FPS:" + last_fps.ToString() + "/s";
		}
	}
}
