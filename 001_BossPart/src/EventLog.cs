/*
 * Writes a Debug.Log line for each Unity lifecycle callback on this object, with a serialized flag
 * to turn each callback off. Update logging is on by default and writes once per frame.
 */
using UnityEngine;

public class EventLog : MonoBehaviour 
{
	[SerializeField]
	private string key = string.Empty;

	[SerializeField]
	private bool isOnEnable = true;

	[SerializeField]
	private bool isOnDisable = true;

	[SerializeField]
	private bool isOnAwake = true;

	[SerializeField]
	private bool isOnStart = true;

	[SerializeField]
	private bool isOnUpdate = true;

	[SerializeField]
	private bool isOnDestroy = true;

	private void Log(string log)
	{
		// An object named Ship with key A logs "Ship A Awake" in Awake.
		Debug.Log ( this.gameObject.name +" "+ key + " " + log);
	}
	
	private void OnDestroy()
	{
		if (!isOnDestroy)		return;
		Log ( "OnDestroy");
	}
	
	private void OnDisable()
	{
		if (!isOnDisable)		return;
		Log( "OnDisable");
	}

	private void OnEnable()
	{
		if (!isOnEnable)		return;
		Log( "OnEnable");
	}

	private void Awake()
	{
		if (!isOnAwake)			return;
		Log ("Awake");

	}

	private void Start()
	{
		if (!isOnStart)			return;
		Log ("Start");
	}

	private void Update()
	{
		if (!isOnUpdate)		return;
		Log ("Update");
	}

}
