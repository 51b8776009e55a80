/*
 * Shows a banner animation under a UI parent and removes it once the animation stops. Init picks
 * one of three prefabs by TYPE. The two rival types share one prefab and rewrite its two text
 * sprites. Init then parents the banner, resets its local position and scale, and plays a sound.
 * Update polls the banner's Animation each frame and destroys the banner and this component once
 * it is no longer playing. Init must come first, because anim is null until then.
 */
using UnityEngine;

/* 赤い帯UIエフェクトの表示 */
public class BeltEffect : MonoBehaviour {
	/// <summary>
	/// MAX only marks the count; Init with MAX or any other value leaves banner null and fails.
	/// </summary>
	public enum TYPE {
		MY_CAPITAL_CRUSH = 0,	/* 自軍轟沈 */
		RIVAL_CAPITAL_CRUSH,	/* 敵軍轟沈 */
		RIVAL_SHIP_CRUSH,		/* 敵艦隊轟沈 */
		TIMEUP,					/* タイムアップ */
		MAX,
	};

	private Animation anim;

	void Awake() {
	}

	/// <summary>
	/// Looks up a child by slash-separated path and sets its UISprite name; a missing child or
	/// sprite throws.
	/// </summary>
	private void ChangeSprite(GameObject go, string node_name, string spr_name)
	{
		GameObject bak_obj = go.transform.Find(node_name).gameObject;
		UISprite sprite = bak_obj.GetComponent<UISprite>();
		sprite.spriteName = spr_name;
	}

	public void Init(TYPE type, GameObject parent)
	{
		GameObject prefab = null;
		GameObject banner = null;
		switch(type) {
		case TYPE.MY_CAPITAL_CRUSH:
			prefab = ResourceLoader.Load<GameObject>("Prefabs/SpriteAnimation/gvg_effect_ne00");
			banner = Instantiate (prefab) as GameObject;
			break;
		case TYPE.RIVAL_CAPITAL_CRUSH:
			prefab = ResourceLoader.Load<GameObject>("Prefabs/SpriteAnimation/gvg_effect_ac00");
			banner = Instantiate (prefab) as GameObject;
			ChangeSprite(banner, "text_flash_s/text_flash", "text_gekiha");
			ChangeSprite(banner, "text_shootdown", "text_gekiha");
			break;
		case TYPE.RIVAL_SHIP_CRUSH:
			prefab = ResourceLoader.Load<GameObject>("Prefabs/SpriteAnimation/gvg_effect_ac00");
			banner = Instantiate (prefab) as GameObject;
			ChangeSprite(banner, "text_flash_s/text_flash", "text_gekitsui");
			ChangeSprite(banner, "text_shootdown", "text_gekitsui");
			break;
		case TYPE.TIMEUP:
			prefab = ResourceLoader.Load<GameObject>("Prefabs/SpriteAnimation/gvg_timeup_effect00");
			banner = Instantiate (prefab) as GameObject;
			break;
		}
		anim = banner.GetComponent<Animation>();
		prefab = null;
		// Parenting comes first, so the zero position and unit scale below are relative to the
		// parent.
		banner.transform.parent = parent.transform;
		banner.transform.localPosition = Vector3.zero;
		banner.transform.localScale = Vector3.one;
		SoundManager.PlaySound("se_1033", true);
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if (false == anim.isPlaying) {
			Destroy(anim.gameObject);
			Destroy(this);
		}
	}
}
