/*
 * Swaps an enemy HP gauge sprite to the one matching the selected element, both in play and in the
 * editor. Update applies a choice only when it differs from the last one applied. Because that
 * value starts as DEFAULT, choosing DEFAULT leaves the authored sprite alone.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DefineEnemyHpGaugeColor : MonoBehaviour {

	public enum ElementColor {
		DEFAULT,
		RED,
		GREEN,
		BLUE
	}
	public UISprite target_sprite;
	public ElementColor switch_color;
	private ElementColor switched_color;

	// Use this for initialization
	void Start () {
		// Falls back to a UISprite on the same object when none is assigned.
		if (target_sprite == null) {
			UISprite my_UISprite = GetComponent<UISprite>();
			if (my_UISprite != null) {
				target_sprite = my_UISprite;
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (switch_color != switched_color) {
			switch (switch_color) {
			case ElementColor.DEFAULT:
                    target_sprite.spriteName = "gauge_skill"; // ElementNoneGauge
                    break;
			case ElementColor.RED:
				target_sprite.spriteName = "gauge_skill_red"; // ElementRedGauge
				break;
			case ElementColor.GREEN:
				target_sprite.spriteName = "gauge_skill_green"; // ElementGreenGauge
				break;
			case ElementColor.BLUE:
				target_sprite.spriteName = "gauge_skill_blue"; // ElementBlueGauge
				break;
			}
			switched_color = switch_color;
		}
	}
}
