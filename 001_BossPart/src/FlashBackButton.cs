using UnityEngine;
using System.Collections.Generic;

public class FlashBackButton : MonoBehaviour
{
	public UILabel buttonLabel;

	/// <summary>
	/// The pressed button's name is the story id, then the scene and page to go back to, at the
	/// places the story page reads them (5, 10 and 11).
	/// </summary>
	public void OnPressButton(GameObject targer)
	{
		Debug.Log("targer=" + targer.name);
		
		MyPageSceneManager.ChangeSceneAsync(
			MyPageSceneManager.SCENE_NAMES.Story.ToString(),
			MyPageSceneManager.PAGE_NAMES.Story.ToString(),
			new List<object>(){null, null, null, null, null, targer.name, null, null, null, null,
				MyPageSceneManager.SCENE_NAMES.FlashBackStory.ToString(),
				MyPageSceneManager.PAGE_NAMES.FlashBackStory.ToString()}
			);
	}
}
