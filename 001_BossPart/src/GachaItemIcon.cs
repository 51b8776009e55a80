/*
 * Builds a gacha item icon from a prefab. CreateIcon instantiates it under a parent at the
 * parent's origin and unit scale, then fills the texture and count label and gives both the same
 * draw depth. The two properties expose those widgets to callers.
 */
using UnityEngine;

public class GachaItemIcon : MonoBehaviour {
	
	[SerializeField]
	private UITexture iconTexture;
	[SerializeField]
	private UILabel countLabel;

	public UITexture IconTexture {
		get {
			return iconTexture;
		}
	}

	public UILabel CountLabel {
		get {
			return countLabel;
		}
	}

	public static GachaItemIcon CreateIcon(GameObject parent, ItemCategory itemCategory, int itemId, int itemCount, int depth, string name) {
		GameObject _prefab = ResourceLoader.Load<GameObject>("Prefabs/Gacha/GachaItemIcon", false, false);

		GachaItemIcon _icon = Instantiate(_prefab).GetComponent<GachaItemIcon>();
		_icon.name = name;
		_icon.transform.SetParent(parent.transform);
		_icon.transform.localScale = Vector3.one;
		_icon.transform.localPosition = Vector3.zero;

		// A negative itemId clears the texture instead of looking one up, so the icon shows only
		// the count.
		if (itemId >= 0) {
			_icon.iconTexture.mainTexture = ItemUtility.GetTexture (itemCategory, itemId);
		} else {
			_icon.iconTexture.mainTexture = null;
		}
		_icon.CountLabel.text = itemCount.ToString();
		_icon.iconTexture.depth = depth;
		_icon.CountLabel.depth = depth;

		return _icon;
	}
}
