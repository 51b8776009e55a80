// Stand-in for the Awesomium web texture: a component whose web view is a plain browser (WebBrowser).
using UnityEngine;

public class AwesomiumUnityWebTexture : MonoBehaviour
{
	public class View : WebBrowser { }

	public View WebView { get; } = new View();

	void Update() => WebView.Poll();
}
