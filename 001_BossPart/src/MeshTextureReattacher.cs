/*
 * Logs an error naming its GameObject every time the component becomes enabled.
 */
using UnityEngine;

public class MeshTextureReattacher : MonoBehaviour
{
	public string texturePath = string.Empty;
	public string materialPath = string.Empty;
	public string shaderName = string.Empty;

	void OnEnable()
	{
		Debug.LogError("MeshTextureReattacher : " + this.gameObject.name);
	}
	void Awake()
	{
	}
}
