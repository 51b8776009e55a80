using UnityEngine;

/// <summary>
/// Puts back the texture of an atlas material whose texture was left out of the build, loading it
/// by the material's name from the atlas folder.
/// </summary>
public static class AtlasUtil
{
	private const string ATLAS_PATH = "Atlas/";

	public static void CheckAndSetMaterialTexture(Material material)
	{
		if (material == null || material.mainTexture != null)
		{
			return;
		}
		material.mainTexture = ResourceLoader.Load<Texture>(ATLAS_PATH + material.name, true, false);
	}

	public static void CheckAndSetTargetMaterialTexture(GameObject target)
	{
		if (target == null)
		{
			return;
		}
		SetSprites(target.GetComponentsInChildren<UISprite>(true));
	}

	public static void CheckAndSetAllMaterialTexture()
	{
		SetSprites(Object.FindObjectsOfType<UISprite>());
	}

	private static void SetSprites(UISprite[] sprites)
	{
		foreach (UISprite sprite in sprites)
		{
			if (sprite.atlas != null)
			{
				CheckAndSetMaterialTexture(sprite.atlas.spriteMaterial);
			}
		}
	}
}
