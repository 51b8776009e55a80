/*
 * Base MonoBehaviour for windows. CreateFrameParts instantiates a frame prefab chosen by FrameType
 * under a parent and records its border padding. DispWindowFrame then centers and sizes that
 * frame's sprite, so CreateFrameParts must run first.
 */
using UnityEngine;


/// <summary>
/// ニューウィンドウシステム
/// ウィンドウの土台となるクラス
/// </summary>
public class WindowFrame : MonoBehaviour
{
	//ウィンドウ枠のタイプ
	public enum FrameType
	{
		NORMAL,
		TUTORIAL,
	}

	//ウィンドウ
	GameObject	window_parts;		///< ウインドウパーツ
	Vector3		window_parts_size;	///< パーツサイズ

	void Awake(){}

	/// 初期化.
	void Start(){}
	
	/// 更新.
	void Update(){}

	/// windowパーツの生成.
	protected void CreateFrameParts(GameObject parent, FrameType frame_type)
	{
		string window_parts_path = "Prefabs/System/WindowParts";
		GameObject prefab_parts = null;

		// NORMAL uses the WindowParts prefab with 16 units of padding; any other type, such as
		// TUTORIAL, uses TutorialWindowParts with 12.
		if(frame_type == FrameType.NORMAL)
		{
			prefab_parts = ResourceLoader.Load<GameObject>(window_parts_path + "/WindowParts");
			window_parts_size = new Vector3( 16, 16, 1);
		}
		else
		{
			prefab_parts = ResourceLoader.Load<GameObject>(window_parts_path + "/TutorialWindowParts");
			window_parts_size = new Vector3( 12, 12, 1);
		}

		window_parts = Instantiate(prefab_parts) as GameObject;
		window_parts.transform.parent = parent.transform;
		prefab_parts = null;
	}

	protected void SetDispWindowFrame(bool flag)
	{
		window_parts.SetActive(flag);
	}

	/// windowフレームの表示
	protected void DispWindowFrame(Vector3 size, bool is_add_parts_size = true)
	{
		Vector3 disp_pos = new Vector3();

		window_parts.transform.localPosition = disp_pos;

		// Example: size 200×100 with the NORMAL frame gives a sprite of 216×116; passing false
		// gives exactly 200×100.
		if(is_add_parts_size) {
			window_parts.GetComponent<UISprite>().width = (int)(size.x + window_parts_size.x);
			window_parts.GetComponent<UISprite>().height = (int)(size.y + window_parts_size.y);
		} else {
			window_parts.GetComponent<UISprite>().width = (int)(size.x);
			window_parts.GetComponent<UISprite>().height = (int)(size.y);
		}
	}
}
