/*
 * Exposes the most recently awakened instance through a static property and holds a device token
 * string.
 */
using UnityEngine;

public class NotificationServiceManager : MonoBehaviour {
	public static NotificationServiceManager instance{private set; get;}
    public string deviceToken;
	
	void Awake()
	{
		instance = this;
	}
	
	void Start () {
	
	}
	
	void Update () {
	
	}
}
