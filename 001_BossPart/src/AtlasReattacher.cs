/*
 * Logs an error naming its GameObject each time it is enabled.
 */
using UnityEngine;

public class AtlasReattacher : MonoBehaviour
{
	void OnEnable()
	{
		Debug.LogError ("AtlasReattacher : " + gameObject.name);
	}

	void Awake()
	{
	}

}
