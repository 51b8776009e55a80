using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Runs text assets named after lifecycle events as ';'-separated command lists, each command being
/// ','-separated words.
/// </summary>
public class AssetBundleScript
	: MonoBehaviour
{

	[SerializeField]
	List<TextAsset> textScript = new List<TextAsset>();

	List<string> sceneList = new List<string>();

	void Awake()
	{
		this.PlayScript("OnAwake");
	}

	void Start()
	{
		this.PlayScript("OnStart");
	}

	void OnEnable()
	{
		this.PlayScript("OnEnable");
	}

	void OnDisable()
	{
		this.PlayScript("OnDisable");
	}

	void OnDestroy()
	{
		this.PlayScript("OnDestroy");
	}

	void OnTransformParentChanged()
	{
		this.PlayScript("OnTransformParentChanged");
		// The parent Transform is turned into a string here, so the script name includes how Unity
		// formats the Transform.
		this.PlayScript("OnTransformParentChanged_" + gameObject.transform.parent);
	}

	public void LoadScript(string path)
	{
		TextAsset asset = Resources.Load<TextAsset>(path);
		if (asset == null)
		{
			return;
		}
		if (this.textScript.Contains(asset))
		{
			return;
		}
		this.textScript.Add(asset);
	}

	public void PlayScript(string scriptName)
	{
		TextAsset textAsset = null;
		int index1;
		for (index1 = 0; index1 < this.textScript.Count; index1++)
		{
			if (this.textScript[index1].name == scriptName)
			{
				textAsset = this.textScript[index1];
				break;
			}
		}
		if (textAsset == null)
		{
			return;
		}
		// A SetScene filter applies only within one script run; every run starts with no filter.
		this.sceneList.Clear();
		string[] strArray = textAsset.text.Split(';');
		for (int index2 = 0; index2 < strArray.Length; index2++)
		{
			this.PlayCommand(strArray[index2]);
		}
	}

	GameObject GetGameObjectFromPath(string path)
	{
		if (path == "Mine")
		{
			return base.gameObject;
		}
		// An unknown path falls back to this object itself, so a misspelled path acts on the
		// script's own object.
		Transform transform = base.gameObject.transform.Find(path);
		if (transform == null)
		{
			return base.gameObject;
		}
		return transform.gameObject;
	}

	public void PlayCommand(string command)
	{
		string[] array = command.Split(',');
		if (array == null || array.Length == 0)
		{
			return;
		}
		int index = 0;
		while (index < array.Length)
		{
			array[index] = array[index].Trim();
			index++;
		}
		// Once SetScene has listed scenes, other commands run only while the loaded level is one
		// of them. SetScene itself always runs.
		if (array[0] != "SetScene" && this.sceneList.Count > 0
			&& !this.sceneList.Contains(TFSceneManager.loadedLevelName))
		{
			return;
		}
		
		string itemValue;
		string str5;
		switch (array[0])
		{
		case "SetScene":
		{
			this.sceneList.Clear();
			// "SetScene,null" clears the filter, so the later commands run in every scene.
			if (array[1] == "null")
			{
				break;
			}
			for (int index3 = 1; index3 < array.Length; index3++)
			{
				this.sceneList.Add(array[index3]);
			}
			break;
		}
		case "SetActive":
		{
			this.GetGameObjectFromPath(array[1]).SetActive(array[2] == "true");
			break;
		}
		case "DestroyObject":
		{
			UnityEngine.Object.Destroy(this.GetGameObjectFromPath(array[1]));
			break;
		}
		case "SetShader":
		{
			this.GetGameObjectFromPath(array[1]).GetComponent<Renderer>().material.shader = Shader.Find(array[2]);
			break;
		}
		case "RemoveComponent":
		{
			UnityEngine.Object.Destroy(this.GetGameObjectFromPath(array[1]).GetComponent(array[2]));
			break;
		}
		case "SetParticleStatus":
		{
			ParticleSystem system = this.GetGameObjectFromPath(array[1]).GetComponent<ParticleSystem>();
			itemValue = array[2];
			if (itemValue != null)
			{
				if (!(itemValue == "MaxParticles"))
				{
					if (itemValue == "StartLifeTime")
					{
						system.startLifetime = float.Parse(array[3]);
					}
					else if (itemValue == "Rate")
					{
						system.emissionRate = float.Parse(array[3]);
					}
					else if (itemValue == "StartSize")
					{
						system.startSize = float.Parse(array[3]);
					}
					else if (itemValue == "StartRotation")
					{
						system.startRotation = float.Parse(array[3]);
					}
					else if (itemValue == "GravityModifier")
					{
						system.gravityModifier = float.Parse(array[3]);
					}
				}
				else
				{
					system.maxParticles = int.Parse(array[3]);
				}
			}
			break;
		}
		case "CallFunction":
		{
			object component = this.GetGameObjectFromPath(array[1]).GetComponent(array[2]);
			// Only non-public instance methods are found. GetField and SetField make no difference
			// to a method lookup.
			MethodInfo method = component.GetType().GetMethod(array[3], BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetField | BindingFlags.SetField);
			// After the first four words, arguments come as type and value pairs. For example,
			// "CallFunction,Mine,Foo,Bar,int,3,bool,true" gives 2 arguments.
			int length = (array.Length - 4) / 2;
			if (length == 0)
			{
				method.Invoke(component, null);
			}
			else
			{
				object[] parameters = new object[length];
				for (int index5 = 4; index5 < array.Length; index5 += 2)
				{
					int num3 = (index5 - 4) / 2;
					itemValue = array[index5];
					if (itemValue == "int")
					{
						parameters[num3] = int.Parse(array[index5 + 1]);
					}
					else if (itemValue == "float")
					{
						parameters[num3] = float.Parse(array[index5 + 1]);
					}
					else if (itemValue == "bool")
					{
						parameters[num3] = array[index5 + 1] == "true";
					}
					else
					{
						parameters[num3] = array[index5 + 1];
					}
				}
				method.Invoke(component, parameters);
			}
			break;
		}
		case "SendMessage":
		{
			// Type words other than int, float and bool send the raw string. RequireReceiver logs
			// an error if no receiver takes the message.
			itemValue = array[3];
			if (itemValue != null)
			{
				if (!(itemValue == "int"))
				{
					if (itemValue == "float")
					{
						this.GetGameObjectFromPath(array[1]).SendMessage(array[2], float.Parse(array[4]), SendMessageOptions.RequireReceiver);
					}
					else if (itemValue == "bool")
					{
						this.GetGameObjectFromPath(array[1]).SendMessage(array[2], array[4] == "true", SendMessageOptions.RequireReceiver);
					}
					else
					{
						this.GetGameObjectFromPath(array[1]).SendMessage(array[2], array[4], SendMessageOptions.RequireReceiver);
					}
				}
				else
				{
					this.GetGameObjectFromPath(array[1]).SendMessage(array[2], int.Parse(array[4]), SendMessageOptions.RequireReceiver);
				}
			}
			break;
		}
		case "SetVariable":
		{
			object component2 = this.GetGameObjectFromPath(array[1]).GetComponent(array[2]);
			// Only non-public instance fields are found; the value is converted by the type word
			// in the fifth word.
			FieldInfo field = component2.GetType().GetField(array[3], BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetField | BindingFlags.SetField);
			str5 = array[4];
			if (str5 != null)
			{
				if (!(str5 == "int"))
				{
					if (str5 == "float")
					{
						field.SetValue(component2, float.Parse(array[5]));
					}
					else if (str5 == "bool")
					{
						field.SetValue(component2, array[5] == "true");
					}
					else
					{
						field.SetValue(component2, array[5]);
					}
				}
				else
				{
					field.SetValue(component2, int.Parse(array[5]));
				}
			}
			break;
		}
		}
	}

}
