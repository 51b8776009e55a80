using System.Collections;
using UnityEngine;

/// <summary>
/// Leaves the web view for a scene: shows the loading indicator and loads the scene in the next
/// frame, once the web view is gone.
/// </summary>
public class LoadingManager : MonoBehaviour
{
	public void SetSceneName(string sceneName)
	{
		StartCoroutine(Load(sceneName));
	}

	private IEnumerator Load(string sceneName)
	{
		if (BaseSingleton<Loading>.Instance != null)
		{
			BaseSingleton<Loading>.Instance.SetActive(true);
		}
		yield return null;
		TFSceneManager.ChangeSceneAsync(sceneName);
	}
}
