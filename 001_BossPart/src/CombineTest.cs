/*
 * Sets up a test scene for viewing a ship model and test-firing from its shot points. Start fills
 * the shared GameWork ship info and loads that ship at x=10. It copies the ship into a
 * BattleShipInfo and places the copy at x=-10, then loads a capital at z=-40, turning gravity off
 * on every one. SetViewMode hides the capital and the object named shipName + "(Clone)", puts
 * cameraRoot under the object named shipName and collects its ShotPoint children. From then on
 * OnGUI and Update turn keys and sliders into camera zoom, rotation and shot spawning, and every 3
 * seconds the copy's animation times are written to the debug log.
 */
using System.Collections.Generic;
using UnityEngine;

public class CombineTest : MonoBehaviour
{

	/// <summary>
	/// Assigned in Start before SetViewMode runs, because SetViewMode deactivates it and would
	/// throw if it were still null.
	/// </summary>
	private GameObject capitalObject;

	// Viewモード
	public GameObject cameraRoot;
	private bool isViewMode;
	private bool isAutoScroll;

	// ショットテスト
	public GameObject shotTestEffect;

	// ここから、「1」「2」ショットポイントを設定可能
	private List<GameObject> shotPointList = new List<GameObject>();
	private List<GameObject> shotList = new List<GameObject>();


	public string shipName = "ship001";
	/// <summary>
	/// Holds the copy made in Start; Test and the 3-second debug log read the animations under its
	/// obj_ship.
	/// </summary>
	private BattleShipInfo bsi;

	private float timer;
	private float anim_timer;
	/// <summary>
	/// Degrees per frame for auto-scroll and the plain arrow keys; the slider keeps it between 0.01
	/// and 1.
	/// </summary>
	private float autoScrollSpeed = 0.8f;
	private bool isShowGUI = true;


	/// <summary>
	/// 自分で初期化を行う必要がある場合に呼び出す
	/// </summary>
	private void Awake()
	{
		Initialize.Check();
	}

    private void Start()
    {
        // Needs an active object named "Initialize" in the scene, because GameObject.Find returns
        // null for inactive or missing objects and SetActive would then throw.
        GameObject.Find("Initialize").SetActive(false);

        // ユーザー情報を決定、ここから編成船情報を初期化
        var work = GameWork.Get();
        work.my_ship_info.now_hp = 1000;
        work.my_ship_info.max_hp = 1000;
        // Must run before LoadPrefab so the prefab is built from the part names of shipName.
        work.my_ship_info.SetStandardPartsName(shipName);

        GameObject obj_ship = work.my_ship_info.LoadPrefab(AttackObject.PLAYER_SHIP_LAYER);
        obj_ship.transform.position = new Vector3(10, 0, 0);
        var rb = obj_ship.GetComponent<Rigidbody>();
        rb.useGravity = false;

        bsi = gameObject.AddComponent<BattleShipInfo>();
        // Clone sets bsi.obj_ship, which the next line reads back.
        bsi.Clone(work.my_ship_info); //プレハブを複製
        obj_ship = bsi.obj_ship;
        obj_ship.transform.position = new Vector3(-10, 0, 0);
        rb = obj_ship.GetComponent<Rigidbody>();
        rb.useGravity = false;

		// 拠点情報を生成
		var capital_info = gameObject.AddComponent<CapitalInfo>();
		capital_info.SetStandardPartsName("capital000");
		capital_info.LoadPrefab(AttackObject.PLAYER_SHIP_LAYER);
		capitalObject = capital_info.obj_ship;
		rb = capital_info.obj_ship.GetComponent<Rigidbody>();
		rb.useGravity = false;
		
		obj_ship = capital_info.obj_ship;
		obj_ship.transform.position = new Vector3(0, 0, -40);

		SetViewMode();
    }

	void Test ()
	{
		var anims = bsi.obj_ship.GetComponentsInChildren<Animation>(true);

		foreach(Animation anim in anims){
			// Indexing by the clip's own name gets its AnimationState, and setting time to 0
			// rewinds that clip.
			anim[anim.clip.name].time = 0;
		}
	}

	/// <summary>
	/// ビューモードセット
	/// </summary>
	private void SetViewMode()
	{
		isViewMode = true;
		capitalObject.SetActive(false);
		// 本体船off
		GameObject.Find (shipName + "(Clone)").SetActive (false);

		//　カメラルート付け替えでモデル回転
		cameraRoot.transform.SetParent(GameObject.Find(shipName).transform);
		// Zeroing the local position puts the camera pivot on the ship's origin, so rotating
		// cameraRoot orbits the model.
		cameraRoot.transform.localPosition = new Vector3(0, 0, 0);

		// ここから、「1」「2」ショットポイントを設定可能
		Transform shotPointPanent = GameObject.Find(shipName).transform.Find("ShotPoint").transform;
		int childCount = shotPointPanent.childCount;
		shotPointList.Clear();
		for (int i = 0; i < childCount; i++) {
			shotPointList.Add(shotPointPanent.GetChild(i).gameObject);
		}
    }

	void OnGUI()
	{
		if (!isShowGUI) {
			return;
		}

		if (!isViewMode) {
			if (GUI.Button (new Rect (0, 0, 100, 20), "ShipView")) {
				// ビューモードセット
				SetViewMode();
			}
        } else {
			if (GUI.Button (new Rect (0, 0, 100, 20), "AutoScroll")) {
				isAutoScroll = !isAutoScroll;
			}

			GUI.Label(new Rect(50, 20, 50, 20), "Zoom");
			// The slider shows the camera's current local z and writes the new value straight
			// back, between 1 and 100.
			var cur = GUI.HorizontalSlider(new Rect(110, 20, 400, 20), Camera.main.transform.localPosition.z, 1f, 100f);
			Camera.main.transform.localPosition = new Vector3(Camera.main.transform.localPosition.x, Camera.main.transform.localPosition.y, cur);

			GUI.Label(new Rect(50, 50, 40, 20), "ScrollSpd");
			autoScrollSpeed = GUI.HorizontalSlider(new Rect(110, 40, 400, 20), autoScrollSpeed, 0.01f, 1f);
		}
    }

    private void Update()
    {
        var work = GameWork.Get();

        if (isViewMode)
        {
			// カメラ回転

			// 自動スクロールモード変更
			if (isAutoScroll) {
				// Runs once per frame, so the turn rate depends on frame rate: 0.8 at 60 fps is 48
				// degrees per second.
				cameraRoot.transform.Rotate(new Vector3(0, autoScrollSpeed, 0));
			}
			
			// GUI非表示
			if (Input.GetKeyUp(KeyCode.G))
				isShowGUI = !isShowGUI;
			
			// 初期位置に戻す
			if (Input.GetKeyDown(KeyCode.R)) {
	            cameraRoot.transform.rotation = new Quaternion(0,0,0,0);
	            // Puts the camera 40 units out on local z, which lies inside the zoom slider's
	            // range of 1 to 100.
	            Camera.main.transform.localPosition = new Vector3(0f, 0, 40f);
			}

			if (Input.GetKey(KeyCode.LeftArrow)) {
				cameraRoot.transform.Rotate(new Vector3(0, -autoScrollSpeed, 0));
			}
			if (Input.GetKey(KeyCode.RightArrow)) {
				cameraRoot.transform.Rotate(new Vector3(0, autoScrollSpeed, 0));
			}

			// ショットテスト
			if (Input.GetKeyDown(KeyCode.S)) {

				for (int i = 0; i < shotPointList.Count; i++) {
					// Uses the shot point's local rotation, not its world rotation, so the shot's
					// facing ignores any rotation of the parents.
					var shot = (GameObject)Instantiate(shotTestEffect, shotPointList[i].transform.position, shotPointList[i].transform.localRotation);
					// 動かない
					var shotRb = shot.GetComponent<Rigidbody>();
					shotRb.isKinematic = true;
					// 3秒で撃っているショットを全消し
					shotList.Add(shot);
					Destroy(shot, 3f);
				}
			}

			// カメラ操縦
			if (Input.GetKey(KeyCode.C)) {
				// C takes priority over LeftShift. Left and Right here also rotate cameraRoot
				// through the checks above, because those run on every frame with no modifier
				// check.
				if (Input.GetKey(KeyCode.UpArrow)) {
	                Camera.main.transform.localPosition = new Vector3(Camera.main.transform.localPosition.x, Camera.main.transform.localPosition.y + 0.05f, Camera.main.transform.localPosition.z);
				}
				if (Input.GetKey(KeyCode.DownArrow)) {
	                Camera.main.transform.localPosition = new Vector3(Camera.main.transform.localPosition.x, Camera.main.transform.localPosition.y - 0.05f, Camera.main.transform.localPosition.z);
				}
				if (Input.GetKey(KeyCode.LeftArrow)) {
	                Camera.main.transform.localPosition = new Vector3(Camera.main.transform.localPosition.x + 0.05f, Camera.main.transform.localPosition.y, Camera.main.transform.localPosition.z);
				}
				if (Input.GetKey(KeyCode.RightArrow)) {
	                Camera.main.transform.localPosition = new Vector3(Camera.main.transform.localPosition.x - 0.05f, Camera.main.transform.localPosition.y, Camera.main.transform.localPosition.z);
				}
			} else if (Input.GetKey(KeyCode.LeftShift)) {
				// モデル回転
				if (Input.GetKey(KeyCode.UpArrow)) {
	                // Rotate reads the local position as Euler angles. Since SetViewMode zeroed
	                // it, each frame turns cameraRoot by -0.1 degrees about x.
	                cameraRoot.transform.Rotate(new Vector3(cameraRoot.transform.localPosition.x - 0.1f, cameraRoot.transform.localPosition.y, cameraRoot.transform.localPosition.z));
				}
				if (Input.GetKey(KeyCode.DownArrow)) {
	                cameraRoot.transform.Rotate(new Vector3(cameraRoot.transform.localPosition.x + 0.1f, cameraRoot.transform.localPosition.y, cameraRoot.transform.localPosition.z));
				}
	        } else {
				// メイン画面
				if (Input.GetKey(KeyCode.UpArrow)) {
	                // With no modifier held, Up and Down move the camera 0.1 units per frame along
	                // its local z, as a zoom.
	                Camera.main.transform.localPosition = new Vector3(Camera.main.transform.localPosition.x, Camera.main.transform.localPosition.y, Camera.main.transform.localPosition.z - 0.1f);
				}
				if (Input.GetKey(KeyCode.DownArrow)) {
	                Camera.main.transform.localPosition = new Vector3(Camera.main.transform.localPosition.x, Camera.main.transform.localPosition.y, Camera.main.transform.localPosition.z + 0.1f);
				}
			}
        }

		// パーツ初期化定期
		// Debug
		timer += Time.deltaTime;
		// Every 3 seconds both timers reset and each animation's current state time is logged.
		if (timer > 3.0f) {
            timer = 0f;

			// アニメーション時間を出力
			// Debug
			var anims = bsi.obj_ship.GetComponentsInChildren<Animation>(true);
			foreach(Animation anim in anims){
				var a = anim[anim.clip.name];
                DebugUtils.Log(a.time);
			}

			anim_timer = 0;
		}

		anim_timer += Time.deltaTime;
    }
}
