using System.Collections;
using UnityEngine;

/// <summary>
/// Fades the screen to black and back with a full-screen sprite under the given UI parent, then
/// sets isFinished and removes the sprite.
/// </summary>
public class BlackoutAnimation : MonoBehaviour
{
	private const float FADE_TIME = 0.5f;
	private const int SPRITE_DEPTH = 1000;

	public bool isFinished = false;

	public void Init(GameObject parent, float z)
	{
		GameObject blackout = new GameObject("Blackout");
		blackout.transform.parent = parent.transform;
		blackout.transform.localPosition = new Vector3(0f, 0f, z);
		blackout.transform.localScale = Vector3.one;
		UISprite sprite = blackout.AddComponent<UISprite>();
		sprite.color = new Color(0f, 0f, 0f, 0f);
		sprite.width = Screen.width * 2;
		sprite.height = Screen.height * 2;
		sprite.depth = SPRITE_DEPTH;
		isFinished = false;
		StartCoroutine(Play(sprite));
	}

	private IEnumerator Play(UISprite sprite)
	{
		for (float t = 0f; t < FADE_TIME; t += Time.deltaTime)
		{
			sprite.alpha = t / FADE_TIME;
			yield return null;
		}
		sprite.alpha = 1f;
		for (float t = 0f; t < FADE_TIME; t += Time.deltaTime)
		{
			sprite.alpha = 1f - t / FADE_TIME;
			yield return null;
		}
		Destroy(sprite.gameObject);
		isFinished = true;
	}
}
