/*
 * Adds a click handler to the logs panel's window frame and moves or resizes that frame on
 * request. Awake finds and caches the frame, so RePosition and ReSize work only after Awake has
 * run.
 */
using UnityEngine;

public class LogWindow : MonoBehaviour {

	GameObject parentObject;


	void Awake(){
		parentObject = GameObject.Find(UIManager.UIFRAME_PATH+"LogsPanel/Anchor Bottom Right/Logs/LogsView/WindowFrame");

		// Clicks on the frame send OnClickChangeWide to this GameObject.
		UIButtonMessage btn = parentObject.AddComponent<UIButtonMessage>();
		btn.target=gameObject;
		btn.functionName="OnClickChangeWide";

	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void RePosition(Vector2 position){
		parentObject.transform.localPosition = new Vector3(position.x, position.y, parentObject.transform.localPosition.z);
	}

	/// <summary>
	/// Sets the sprite and its BoxCollider to the same size, with the sprite size cut to whole
	/// pixels, so the clickable area follows the drawn frame.
	/// </summary>
	public void ReSize(Vector2 size){
		UISprite sprite = parentObject.GetComponent<UISprite>();
		sprite.width = (int)size.x;
		sprite.height= (int)size.y;

		BoxCollider bc = parentObject.GetComponent<BoxCollider>();
		bc.size = new Vector3(size.x, size.y, 0);

	}
}
