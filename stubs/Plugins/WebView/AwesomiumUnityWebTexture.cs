// Stand-in for the Awesomium web texture: a component whose web view loads nothing.
using UnityEngine;

public class AwesomiumUnityWebTexture : MonoBehaviour
{
	public class View
	{
		public int BackCount { get; private set; }
		public int ReloadCount { get; private set; }
		public void GoBack() => BackCount++;
		public void Reload() => ReloadCount++;
	}

	public View WebView { get; } = new View();
}
