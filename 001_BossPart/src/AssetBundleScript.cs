/*
 * Runs small text scripts stored as TextAssets against its own GameObject and children, one script
 * per Unity lifecycle event, chosen by the asset's name. A script is a list of commands split by
 * semicolons, each a comma-separated word list whose first word names the action, such as
 * SetActive, SendMessage or SetVariable. SetScene limits the commands after it to the listed
 * scenes, and each PlayScript call starts with no limit. Reflection commands reach only non-public
 * instance members, and a command with too few words throws out of the rest of the script.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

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
		// Also runs a script named after the string form of the new parent Transform; with no
		// parent the name is just "OnTransformParentChanged_".
		this.PlayScript("OnTransformParentChanged_" + gameObject.transform.parent);
	}

	/// <summary>
	/// Loads from Resources; a missing asset or one already in the list is ignored, so each asset
	/// is held once.
	/// </summary>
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
			// The first asset whose name matches wins if several share a name.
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
		// Cleared so a SetScene from an earlier script does not filter this one.
		this.sceneList.Clear();
		string[] commands = textAsset.text.Split(';');
		for (int index2 = 0; index2 < commands.Length; index2++)
		{
			this.PlayCommand(commands[index2]);
		}
	}

	GameObject GetGameObjectFromPath(string path)
	{
		// "Mine" or a path Transform.Find cannot resolve both fall back to this GameObject, so a
		// misspelt path acts on the script's owner.
		if (path == "Mine")
		{
			return base.gameObject;
		}
		Transform child = base.gameObject.transform.Find(path);
		if (child == null)
		{
			return base.gameObject;
		}
		return child.gameObject;
	}

	public void PlayCommand(string command)
	{
		string[] words = command.Split(',');
		if (words == null || words.Length == 0)
		{
			return;
		}
		int index = 0;
		while (index < words.Length)
		{
			words[index] = words[index].Trim();
			index++;
		}
		// While a scene list is set, every command other than SetScene is skipped unless
		// TFSceneManager.loadedLevelName is in it.
		if (words[0] != "SetScene" && this.sceneList.Count > 0
			&& !this.sceneList.Contains(TFSceneManager.loadedLevelName))
		{
			return;
		}
		
		string itemValue;
		string typeWord;
		switch (words[0])
		{
		case "SetScene":
		{
			this.sceneList.Clear();
			// "SetScene,null" only clears the list, turning the filter off.
			if (words[1] == "null")
			{
				break;
			}
			for (int index3 = 1; index3 < words.Length; index3++)
			{
				this.sceneList.Add(words[index3]);
			}
			break;
		}
		case "SetActive":
		{
			this.GetGameObjectFromPath(words[1]).SetActive(words[2] == "true");
			break;
		}
		case "DestroyObject":
		{
			UnityEngine.Object.Destroy(this.GetGameObjectFromPath(words[1]));
			break;
		}
		case "SetShader":
		{
			this.GetGameObjectFromPath(words[1]).GetComponent<Renderer>().material.shader = Shader.Find(words[2]);
			break;
		}
		case "RemoveComponent":
		{
			UnityEngine.Object.Destroy(this.GetGameObjectFromPath(words[1]).GetComponent(words[2]));
			break;
		}
		case "SetParticleStatus":
		{
			ParticleSystem system = this.GetGameObjectFromPath(words[1]).GetComponent<ParticleSystem>();
			itemValue = words[2];
			if (itemValue != null)
			{
				if (!(itemValue == "MaxParticles"))
				{
					if (itemValue == "StartLifeTime")
					{
						system.startLifetime = float.Parse(words[3]);
					}
					else if (itemValue == "Rate")
					{
						system.emissionRate = float.Parse(words[3]);
					}
					else if (itemValue == "StartSize")
					{
						system.startSize = float.Parse(words[3]);
					}
					else if (itemValue == "StartRotation")
					{
						system.startRotation = float.Parse(words[3]);
					}
					else if (itemValue == "GravityModifier")
					{
						system.gravityModifier = float.Parse(words[3]);
					}
				}
				else
				{
					system.maxParticles = int.Parse(words[3]);
				}
			}
			break;
		}
		case "CallFunction":
		{
			object component = this.GetGameObjectFromPath(words[1]).GetComponent(words[2]);
			// The flags include NonPublic but not Public, so public methods are not found.
			MethodInfo method = component.GetType().GetMethod(words[3], BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetField | BindingFlags.SetField);
			// Arguments follow as type,value pairs from word 4;
			// "CallFunction,Mine,Comp,Run,int,3,bool,true" has 8 words, so 2 arguments, 3 and
			// true. A type other than int, float or bool passes the value as a string.
			int length = (words.Length - 4) / 2;
			if (length == 0)
			{
				method.Invoke(component, null);
			}
			else
			{
				object[] parameters = new object[length];
				for (int index5 = 4; index5 < words.Length; index5 += 2)
				{
					int argIndex = (index5 - 4) / 2;
					itemValue = words[index5];
					if (itemValue == "int")
					{
						parameters[argIndex] = int.Parse(words[index5 + 1]);
					}
					else if (itemValue == "float")
					{
						parameters[argIndex] = float.Parse(words[index5 + 1]);
					}
					else if (itemValue == "bool")
					{
						parameters[argIndex] = words[index5 + 1] == "true";
					}
					else
					{
						parameters[argIndex] = words[index5 + 1];
					}
				}
				method.Invoke(component, parameters);
			}
			break;
		}
		case "SendMessage":
		{
			itemValue = words[3];
			if (itemValue != null)
			{
				if (!(itemValue == "int"))
				{
					if (itemValue == "float")
					{
						// RequireReceiver makes Unity log an error when no component handles the
						// message.
						this.GetGameObjectFromPath(words[1]).SendMessage(words[2], float.Parse(words[4]), SendMessageOptions.RequireReceiver);
					}
					else if (itemValue == "bool")
					{
						this.GetGameObjectFromPath(words[1]).SendMessage(words[2], words[4] == "true", SendMessageOptions.RequireReceiver);
					}
					else
					{
						this.GetGameObjectFromPath(words[1]).SendMessage(words[2], words[4], SendMessageOptions.RequireReceiver);
					}
				}
				else
				{
					this.GetGameObjectFromPath(words[1]).SendMessage(words[2], int.Parse(words[4]), SendMessageOptions.RequireReceiver);
				}
			}
			break;
		}
		case "SetVariable":
		{
			object component = this.GetGameObjectFromPath(words[1]).GetComponent(words[2]);
			// As with CallFunction, only non-public instance fields match, and the value is word 5
			// typed by word 4.
			FieldInfo field = component.GetType().GetField(words[3], BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetField | BindingFlags.SetField);
			typeWord = words[4];
			if (typeWord != null)
			{
				if (!(typeWord == "int"))
				{
					if (typeWord == "float")
					{
						field.SetValue(component, float.Parse(words[5]));
					}
					else if (typeWord == "bool")
					{
						field.SetValue(component, words[5] == "true");
					}
					else
					{
						field.SetValue(component, words[5]);
					}
				}
				else
				{
					field.SetValue(component, int.Parse(words[5]));
				}
			}
			break;
		}
		}
	}

}
