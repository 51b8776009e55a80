/*
 * Restores asset references on the GameObjects named in its lists at play time. Awake calls
 * Reattach, which walks seven serialized lists of AssetData in a fixed order: UISprite,
 * UI2DSprite, UITexture, material, shader, animation and audio. Each handler skips entries with an
 * empty path and passes a message to ErrorLog when the target or its component is missing.
 * Otherwise it loads the asset through ResourceLoader with BundleAndLocal, or through Shader.Find
 * for shaders. Atlases, textures, materials and shaders are filled in only when the slot is empty,
 * while audio clips, animation clips and 2D sprites are reassigned.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class AssetReattacher : MonoBehaviour
{
	[System.Serializable]
	public class AssetData
	{
		/// <summary>
		/// Object whose component receives the loaded asset; a null target is reported and its
		/// entry skipped.
		/// </summary>
		public GameObject targetObject;
		/// <summary>
		/// Path handed to ResourceLoader, or the shader name given to Shader.Find; an empty string
		/// turns the entry into a no-op.
		/// </summary>
		public string assetPath;
		/// <summary>
		/// Only index 0 is read: it is a texture path for material entries and the sprite name for
		/// UI2DSprite entries.
		/// </summary>
		public List<string> subPath = new List<string>();
	}


	/// <summary>
	/// When true, Reattach returns at once, so none of the lists are loaded.
	/// </summary>
	[SerializeField]
	private bool editorOnly;

	[SerializeField]
	private bool childCheck;

	[SerializeField]
	private bool isCheckUISprite;

	[SerializeField]
	private bool isCheckUI2DSprite;

	[SerializeField]
	private bool isCheckUITexture;

	[SerializeField]
	private bool isCheckMaterial;

	[SerializeField]
	private bool isCheckShader;

	[SerializeField]
	private bool isCheckAnimation;

	[SerializeField]
	private bool isCheckAudio;

	[SerializeField]
	private List<AssetData> 	uispriteData = new List<AssetData>();

	[SerializeField]
	private List<AssetData> 	uitextureData = new List<AssetData>();

	[SerializeField]
	private List<AssetData> 	materialData = new List<AssetData>();

	[SerializeField]
	private List<AssetData> 	shaderData = new List<AssetData>();

	[SerializeField]
	private List<AssetData> 	animationData = new List<AssetData>();

	[SerializeField]
	private List<AssetData> 	ui2DSpriteData = new List<AssetData>();

	[SerializeField]
	private List<AssetData> 	audioData = new List<AssetData>();

	public	bool	EditorOnly { get{ return editorOnly; 	} set{ editorOnly		= value; } }
	public	bool	ChildCheck { get{ return childCheck; 	} set{ childCheck	= value; } }
	public	bool	IsCheckUISprite { get{ return isCheckUISprite; 	} set{ isCheckUISprite	= value; } }
	public	bool	IsCheckUI2DSprite { get{ return isCheckUI2DSprite; 	} set{ isCheckUI2DSprite	= value; } }
	public	bool	IsCheckUITexture { get{ return isCheckUITexture; 	} set{ isCheckUITexture	= value; } }
	public	bool	IsCheckMaterial { get{ return isCheckMaterial; 	} set{ isCheckMaterial	= value; } }
	public	bool	IsCheckShader { get{ return isCheckShader; 	} set{ isCheckShader	= value; } }
	public	bool	IsCheckAnimation { get{ return isCheckAnimation; 	} set{ isCheckAnimation	= value; } }
	public	bool	IsCheckAudio { get{ return isCheckAudio; 	} set{ isCheckAudio	= value; } }
	public List<AssetData> UISpriteData	{ get{ return uispriteData;		} }
	public List<AssetData> UITextureData	{ get{ return uitextureData;	} }
	public List<AssetData> MaterialData	{ get{ return materialData;	} }
	public List<AssetData> ShaderData	{ get{ return shaderData;		} }
	public List<AssetData> AnimationData	{ get{ return animationData;	} }
	public List<AssetData> UI2DSpriteData	{ get{ return ui2DSpriteData;	} }
	public List<AssetData> AudioData		{ get{ return audioData;		} }

	private void ErrorLog(string log)
	{
	}

	private void ErrorException()
	{
	}

	// ----------------------------------------------------
	// Function

	public void Reattach()
	{
		if (editorOnly) return;

		// Each handler works on its own list, and a failing entry only skips itself, so the others
		// still run.
		ReattachUISprite();
		ReattachUI2DSprite();
		ReattachUITexture();

		ReattachMaterial();

		ReattachShader();

		ReattachAnimation();

		ReattachAudio();

		ErrorException();
	}

	void ReattachAudio()
	{
		for (int i = 0; i < audioData.Count; ++i) {
			var ad = audioData[i];
			if (ad.assetPath.Length == 0) {
				continue;
			}
				
			if (ad.targetObject == null) {
				ErrorLog("Audio : target GameObject is null : " + ad.assetPath);
				continue;
			}

			var ac = ad.targetObject.GetComponent<AudioSource>();
			if (ac == null) {
				ErrorLog("Audio : AudioSource is null.(" + ad.targetObject.name + ")");
				continue;
			}

			// The clip is replaced even if the AudioSource already has one, and a failed load
			// leaves it null.
			ac.clip = ResourceLoader.Load<AudioClip>(ad.assetPath, ResourceLoader.LoadType.BundleAndLocal);
			if (ac.clip == null) {
				ErrorLog("Audio : Cant Reattach resource.(" + ad.assetPath + ")");
				continue;
			}
		}
	}

	void ReattachAnimation()
	{
		for (int i = 0; i < animationData.Count; ++i) {
			var ad = animationData[i];
			if (ad.assetPath.Length == 0) {
				continue;
			}
			if (ad.targetObject == null) {
				ErrorLog("Animation : target GameObject is null : " + ad.assetPath);
				continue;
			}

			Animation ani = ad.targetObject.GetComponent<Animation>();
			if (ani == null) {
				ErrorLog("Animation : Animation is null.(" + ad.targetObject.name + ")");
				continue;
			}

			// The loaded clip replaces the current one and plays straight away; after a failed
			// load the clip is null and Play is not reached.
			ani.clip = ResourceLoader.Load<AnimationClip>(ad.assetPath , ResourceLoader.LoadType.BundleAndLocal);
			if (ani.clip == null) {
				ErrorLog("Animation : Cant Reattach resource.(" + ad.assetPath + ")");
				continue;
			}

			if (ani != null) {
				ani.Play();
			}
		}
	}

	void ReattachShader()
	{
		for (int i = 0; i < shaderData.Count; ++i) {
			var ad = shaderData[i];
			if (ad.assetPath.Length == 0) {
				continue;
			}
			if (ad.targetObject == null) {
				ErrorLog("Shader : target GameObject is null : " + ad.assetPath);
				continue;
			}

			// A UITexture takes precedence: when one is present, the Renderer is never looked at.
			var uitex = ad.targetObject.GetComponent<UITexture>();
			if (uitex == null) {
				var rend = ad.targetObject.GetComponent<Renderer>();
				if (rend == null) {
					ErrorLog("Shader : renderer or UITexture is null.(" + ad.targetObject.name + ")");
					continue;
				}
				if (rend.material == null) {
					ErrorLog("Shader : Renderer::material is null.(" + ad.targetObject.name + ")");
					continue;
				}
				// A material that still has a shader is left alone; only a missing shader is
				// looked up by name.
				if (rend.material.shader != null) continue;

				var sd = Shader.Find(ad.assetPath);
				if (sd == null) {
					ErrorLog("Shader : Cant Reattach resource.(" + ad.assetPath + ")");
					continue;
				}

				rend.material.shader = sd;
			} else {
				// As with renderers, an existing shader is kept and only a null one is looked up.
				if (uitex.shader != null) continue;

				uitex.shader = Shader.Find(ad.assetPath);
				if (uitex.shader == null) {
					ErrorLog("Shader (Sprite) : Cant Reattach resource.(" + ad.assetPath + ")");
					continue;
				}
			}
		}
	}

	void ReattachMaterial()
	{
		for (int i = 0; i < materialData.Count; ++i) {
			var ad = materialData[i];
			if (ad.assetPath.Length == 0) {
				continue;
			}
			if (ad.targetObject == null) {
				ErrorLog("Material : target GameObject is null : " + ad.assetPath);
				continue;
			}

			var rend = ad.targetObject.GetComponent<Renderer>();
			if (rend == null) {
				ErrorLog("Material : Renderer is null.(" + ad.targetObject + ")");
				continue;
			}

			// The material is loaded only when the renderer has none, so one that is still
			// attached keeps its settings.
			if (rend.material == null && ad.assetPath.Length > 0 ) {
				rend.material =  ResourceLoader.Load<Material>(ad.assetPath , ResourceLoader.LoadType.BundleAndLocal);
				if (rend.material == null) {
					ErrorLog("Material : Cant Reattach material.(" + ad.assetPath + ")");
					continue;
				}
			}

			// A non-empty subPath[0] is loaded as the main texture only if that slot is empty; for
			// example, subPath {""} changes nothing.
			if (ad.subPath.Count > 0) {
				if (ad.subPath[0].Length > 0 && rend.material.mainTexture == null) {
					rend.material.mainTexture = ResourceLoader.Load<Texture>(ad.subPath[0] , ResourceLoader.LoadType.BundleAndLocal);
					if (rend.material.mainTexture == null) {
						ErrorLog("Material : Cant Reattach texture.(" + ad.subPath[0] + ")");
						continue;
					}
				}
			}
		}
	}

	void ReattachUITexture()
	{
		for (int i = 0; i < uitextureData.Count; ++i) {
			var ad = uitextureData[i];
			if (ad.assetPath.Length == 0) {
				continue;
			}
			if (ad.targetObject == null) {
				ErrorLog("UITexture : target GameObject is null : " + ad.assetPath);
				continue;
			}

			var ui_texture = ad.targetObject.GetComponent<UITexture>();
			if (ui_texture == null) {
				ErrorLog("UITexture : UITexture is null.(" + ad.targetObject.name + ")");
				continue;
			}
			// A UITexture that still has a texture is skipped.
			if (ui_texture.mainTexture != null) continue;

			ui_texture.mainTexture = ResourceLoader.Load<Texture>(ad.assetPath , ResourceLoader.LoadType.BundleAndLocal);
			if (ui_texture.mainTexture == null) {
				ErrorLog("UITexture : Cant Reattach resource.(" + ad.assetPath + ")");
				continue;
			}
		}
	}

	void ReattachUI2DSprite()
	{
		for (int i = 0; i < ui2DSpriteData.Count; ++i) {
			var ad = ui2DSpriteData[i];
			if (ad.assetPath.Length == 0) {
				continue;
			}
			if (ad.targetObject == null) {
				ErrorLog("UISprite : target GameObject is null : " + ad.assetPath);
				continue;
			}

			var ui_sp2D = ad.targetObject.GetComponent<UI2DSprite>();
			if (ui_sp2D == null) {
				ErrorLog("UI2DSprite : UISprite or sprite.texture is null.(" + ad.targetObject.name + ")");
				continue;
			}

			// Without subPath[0] there is no sprite name to pick, so the entry is dropped before
			// anything is loaded.
			if (ad.subPath.Count <= 0) {
				ErrorLog("UI2DSprite : UISprite subPath is zero.");
				continue;
			}

			// All sprites at assetPath are loaded, and the first whose name equals subPath[0] is
			// assigned; with no match, sprite2D stays as it was.
			var sps =  ResourceLoader.LoadAll<Sprite>(ad.assetPath , ResourceLoader.LoadType.BundleAndLocal);
			for (int j = 0 ; j < sps.Length; ++j) {
				if (sps[j].name == ad.subPath[0]) {
					ui_sp2D.sprite2D = sps[j];
					break;
				}
			}
		}
	}

	void ReattachUISprite()
	{
		for (int i = 0; i < uispriteData.Count; ++i) {
			var ad = uispriteData[i];
			if (ad.assetPath.Length == 0) {
				continue;
			}
			if (ad.targetObject == null) {
				ErrorLog("UISprite : target GameObject is null : " + ad.assetPath);
				continue;
			}

			var ui_sp = ad.targetObject.GetComponent<UISprite>();
			if (ui_sp == null) {
				ErrorLog("UISprite : UISprite or sprite.atlas is null.(" + ad.targetObject.name + ")");
				continue;
			}

			// Only sprites that have lost their atlas are handled.
			if (ui_sp.atlas != null) continue;

			// The sprite name is held aside and cleared while the atlas is assigned, then written
			// back only after the atlas loads. If the load fails, the sprite is left with a null
			// name.
			var spn = ui_sp.spriteName;
			ui_sp.spriteName = null;
			var atlasObj = ResourceLoader.Load<GameObject>(ad.assetPath , ResourceLoader.LoadType.BundleAndLocal);
			ui_sp.atlas = (atlasObj != null) ? atlasObj.GetComponent<UIAtlas>() : null;
			if (ui_sp.atlas == null) {
				ErrorLog("UISprite : Cant Reattach resource.(" + ad.assetPath + ")");
				continue;
			}

			ui_sp.spriteName = spn;
		}
	}

	// ----------------------------------------------------
	// Mono

	void Awake()
	{
		// ExecuteInEditMode makes Awake run in the editor too, and this guard keeps the loading to
		// play mode.
		if (Application.isPlaying)
			Reattach();
	}
}
