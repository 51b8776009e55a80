/*
 * Enables the box collider only while the sprite's alpha is above 0.1, and keeps the collider
 * sized to the sprite.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class BlackBGController : MonoBehaviour {
	UISprite sprite;
	BoxCollider boxCollider;

	void OnEnable() {
		sprite = GetComponent<UISprite>();
		boxCollider = GetComponent<BoxCollider>();
		sprite.autoResizeBoxCollider = true;
	}
	
	// Update is called once per frame
	void Update () {
		boxCollider.enabled = sprite.alpha > 0.1;
	}
}
