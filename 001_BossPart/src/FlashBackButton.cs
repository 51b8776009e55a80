using UnityEngine;
using System.Collections.Generic;

public class FlashBackButton : MonoBehaviour
{
	public UILabel buttonLabel;

	/// <summary>
	/// The pressed button's name is the story id, passed on first, then the scene and page to go
	/// back to.
	/// </summary>
	public void OnPressButton(GameObject targer)
	{
		Debug.Log("targer=" + targer.name);
		
		MyPageSceneManager.ChangeSceneAsync(
			MyPageSceneManager.SCENE_NAMES.Story.ToString(),
			MyPageSceneManager.PAGE_NAMES.Story.ToString(),
			new List<object>(){targer.name,
				MyPageSceneManager.SCENE_NAMES.FlashBackStory.ToString(),
				MyPageSceneManager.PAGE_NAMES.FlashBackStory.ToString()}
			);
	}
}
