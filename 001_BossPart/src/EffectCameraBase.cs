/*
 * Base for effect cameras. Awake sets is_finish to false, subclasses set it to true, and
 * CameraManager polls IsFinish to end the effect.
 */
using System.Security.Cryptography;
using UnityEngine;


public class EffectCameraBase : MonoBehaviour
{
	#region VARIABLE
	protected bool is_finish;

	#endregion

	#region PROPERTY


	#endregion

	#region DELEGATE


	#endregion

	#region EVENT
	virtual public void Awake()
	{
		is_finish = false;
	}

	virtual public void Start()
	{

	}

	virtual public void Update()
	{

	}

	public bool IsFinish()
	{
		return is_finish;
	}

	#endregion

	#region PRIVATE_METHOD


	#endregion
}
