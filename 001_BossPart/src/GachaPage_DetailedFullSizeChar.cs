/*
 * Controls the large character image, its rarity stamp and the break effect on the detail screen.
 * Init hides both textures, destroys any earlier effect and resets the image position.
 * CoLoadFullSizeChar then loads the texture, LoadStampTexture picks the stamp, and CoPlayAnim
 * plays the stamp animation before spawning the effect for an IsBreak character. CreateCharEffect
 * copies the loaded character texture, so it has to run after the load.
 */
using UnityEngine;
using System.Collections;

public class GachaPage_DetailedFullSizeChar : MonoBehaviour {

	[SerializeField]
	private UITexture texFullSizeChar;
	[SerializeField]
	private UITexture texStamp;
	[SerializeField]
	private GameObject goCharEffectParent;

	/// <summary>
	/// Holds the spawned effect so Init can destroy it before the next character is shown.
	/// </summary>
	private GameObject goCharEffect;

	private static readonly string CHAR_EFFECT_PATH = "Prefabs/Gacha/CharEffect";

	public void Init() {
		SetActiveTexture(false);
		DestroyCharEffect();
		InitCharTexPosition();
	}

	public void CreateCharEffect() {
		GameObject _goCharEffect = (GameObject)Instantiate(ResourceLoader.Load<GameObject>(CHAR_EFFECT_PATH, ResourceLoader.LoadType.Bundle));
		_goCharEffect.transform.SetParent(goCharEffectParent.transform);
		goCharEffect = _goCharEffect;
		goCharEffect.transform.localPosition = Vector3.zero;
		goCharEffect.transform.localRotation = Quaternion.identity;
		goCharEffect.transform.localScale = Vector3.one;

		UITexture _myTexture = goCharEffect.transform.Find("Chara_Add").GetComponent<UITexture>();
		// The effect's Chara_Add texture reuses the loaded character texture.
		_myTexture.mainTexture = texFullSizeChar.mainTexture;
	}

	public void DestroyCharEffect() {
		if (goCharEffect == null) {
			return;
		}

		Destroy(goCharEffect);
	}

	public void SetActiveTexture(bool isActive) {
		texFullSizeChar.gameObject.SetActive(isActive);
		texStamp.gameObject.SetActive(isActive);
	}

	public IEnumerator CoLoadFullSizeChar(int charId) {
		var fullSizeChar = texFullSizeChar.GetComponent<cfFullSizeCharacter>();
		fullSizeChar.LoadTexture(charId, 0);
		// Polls once per frame; an error ends the loop just as completion does.
		while (true) {
			if (fullSizeChar.IsLoadComplete || fullSizeChar.IsLoadError) {
				break;
			}
			
			yield return null;
		}
	}

	public void LoadStampTexture(int rarity) {
		Texture2D _texture = null;

		// Rarities 3 to 6 each map to a stamp texture; any other value leaves the stamp empty.
		switch (rarity) {
		case 3:
			_texture = ResourceLoader.Load<Texture2D>("Textures/Gacha/Stamp_r", true, false);
			break;
		case 4:
			_texture = ResourceLoader.Load<Texture2D>("Textures/Gacha/Stamp_s", true, false);
			break;
		case 5:
			_texture = ResourceLoader.Load<Texture2D>("Textures/Gacha/Stamp_ss", true, false);
			break;
		case 6:
			_texture = ResourceLoader.Load<Texture2D>("Textures/Gacha/Stamp_u", true, false);
			break;
		default:
			_texture = null;
			break;
		}

		texStamp.mainTexture = _texture;
	}

	public IEnumerator CoPlayAnim(GachaPage_ResultModel.GachaChar charInfo) {
		var anim = GetComponent<Animation>();
		anim.Stop();
		anim.Play("GaCha_ResultStamp");
		// The wait uses the length of the component's default clip.
		yield return new WaitForSeconds(anim.clip.length);

		if (charInfo.IsBreak) { 
			CreateCharEffect();
		}

		yield break;
	}

	private void InitCharTexPosition() {
		var _pos = texFullSizeChar.transform.localPosition;
		// Local x is set to the texture width, so a 600-wide texture starts at x 600 on every
		// Init.
		_pos.x = texFullSizeChar.width;
		texFullSizeChar.transform.localPosition = _pos;
	}
}
