/*
 * Tints a player HP gauge sprite with one of four configurable colours, picked by the switch_color
 * state, in play and in the editor. HpGaugeBarPlayer also reads the colour fields directly. A
 * state is applied only when it differs from the last one, which starts as FULL.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DefinePlayerHpGaugeColor : MonoBehaviour {

	public enum StateColor {
		FULL,
		NORMAL,
		WARNING,
		DANGER
	}
	public UISprite target_sprite;
	public StateColor switch_color;
	private StateColor switched_color;

	public Color color_full = Color.white;
	public Color color_normal = Color.green;
	public Color color_warning = Color.yellow;
	public Color color_danger = Color.red;

	// Use this for initialization
	void Start () {
		if (target_sprite == null) {
			UISprite my_UISprite = GetComponent<UISprite>();
			if (my_UISprite != null) {
				target_sprite = my_UISprite;
				// Only when the sprite is found this way does its current colour become
				// color_full.
				color_full = my_UISprite.color;
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (switch_color != switched_color) {
            Debug.Log("switch color : " + switch_color);
			switch (switch_color) {
			case StateColor.FULL:
				target_sprite.color = color_full;
				break;
			case StateColor.NORMAL:
				target_sprite.color = color_normal;
				break;
			case StateColor.WARNING:
				target_sprite.color = color_warning;
				break;
			case StateColor.DANGER:
				target_sprite.color = color_danger;
				break;
			}
			switched_color = switch_color;
		}
	}
}
