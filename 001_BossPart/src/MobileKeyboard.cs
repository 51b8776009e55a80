/*
 * Opens the platform touch-screen keyboard when OnPress reports a release, and forwards the
 * finished text by SendMessage to a configured method on a target object. Serialized fields hold
 * the keyboard options and a maximum length. Update trims overlong text every frame and, once the
 * keyboard reports done, drops it after sending the text. A static InitKeyboard creates a hidden
 * keyboard that the next Update of any instance deactivates and releases.
 */
using System;
using UnityEngine;

public class MobileKeyboard : MonoBehaviour
{
	public TouchScreenKeyboardType KeyboardType
	{
		get { return keyboardType; }
		set { keyboardType = value; }
	}
	
	public bool AutoCorrenction
	{
		get { return autoCorrenction; }
		set { autoCorrenction = value; }
	}
	
	public bool MultiLine
	{
		get { return multiLine; }
		set { multiLine = value; }
	}
	
	public bool Secure
	{
		get { return secure; }
		set { secure = value; }
	}

	public bool Alert
	{
		get { return alert; }
		set { alert = value; }
	}

	public int MaxLength
	{
		get { return maxLength; }
		set { maxLength = value; }
	}

	public GameObject SendTargetObject
	{
		get { return sendTargetObject; }
		set { sendTargetObject = value; }
	}

	public String FunctionName
	{
		get { return functionName; }
		set { functionName = value; }
	}

	public bool ActiveTest
	{
		get { return activeTest; }
		set { activeTest = value; }
	}

	[SerializeField]
	private TouchScreenKeyboardType keyboardType;

	[SerializeField]
	private bool autoCorrenction = true;

	[SerializeField]
	private bool multiLine = false;

	[SerializeField]
	private bool secure = false;

	[SerializeField]
	private bool alert = false;

	[SerializeField]
	private int maxLength = 30;

	[SerializeField]
	private GameObject sendTargetObject = null;

	[SerializeField]
	private string functionName = string.Empty;

	[SerializeField]
	private bool activeTest = true;

	private string inputText = String.Empty;
	private TouchScreenKeyboard keyboard = null;
	/// <summary>
	/// Static, so one pending init keyboard is shared by all instances.
	/// </summary>
	private static TouchScreenKeyboard initKeyboard = null;

	public static void InitKeyboard()
	{
		initKeyboard = new TouchScreenKeyboard(
			String.Empty, TouchScreenKeyboardType.Default,
			true, false, false, false,
			String.Empty);
		initKeyboard.active = false;
	}

	private void Start()
	{
		System.GC.Collect();
	}

	private void Update()
	{
		// The first Update of any instance after InitKeyboard hides and releases it, so this runs
		// once per InitKeyboard call.
		if (initKeyboard != null) {
			initKeyboard.active = false;
			initKeyboard = null;
		}
		
		// 以下キーボード確認
		if (keyboard == null)
		{
			return;
		}
		
		// Trims from the start: with maxLength 30, a 32-character entry keeps its first 30
		// characters.
		if (keyboard.text.Length > maxLength)
		{
			keyboard.text = keyboard.text.Substring(0, maxLength);
		}

		// The keyboard is dropped after done whether or not anything is sent, so each entry is
		// delivered at most once; empty text, a missing target or an empty method name sends
		// nothing.
		if (keyboard.done)
		{
			inputText = keyboard.text;
			if(sendTargetObject != null && inputText.Length>0 && functionName.Length>0)
				sendTargetObject.SendMessage(functionName,inputText);
			keyboard = null;
		}
	}

	private void OnPress(bool isPressed)
	{
		// Opens on release, when isPressed is false, not on press; each opening starts from empty text.
		if (!isPressed) {
			Debug.Log ( "OpenKeyboard");
			keyboard = TouchScreenKeyboard.Open(
				String.Empty, keyboardType, AutoCorrenction, MultiLine, Secure, Alert);
		}
	}
}
