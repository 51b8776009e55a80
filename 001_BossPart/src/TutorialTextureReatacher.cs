using UnityEngine;

/// <summary>
/// Puts the pictures of the tutorial's fixed characters and ship back on their icons (the
/// textures are not kept in the tutorial's screens).
/// </summary>
public static class TutorialTextureReatacher
{
	// The tutorial party's characters, in the order of the screens' icon groups.
	public static readonly int[] CharId = { 13021, 11004, 12010, 12011, 31001 };
	public static readonly int[] ShipId = { 1001 };

	public static void ReattachCharIconTexture(UITexture[] icons, int charId)
	{
		Reattach(icons, AssetBundlePath.GetCharacterTexturePath(AssetBundlePath.CharacterTextureType.Icon, charId));
	}

	public static void ReattachShipTexture(UITexture[] icons, int shipId)
	{
		Reattach(icons, AssetBundlePath.GetShipTexturePath(shipId));
	}

	private static void Reattach(UITexture[] icons, string path)
	{
		if (icons == null)
		{
			return;
		}
		Texture texture = ResourceLoader.Load<Texture>(path, true, false);
		foreach (UITexture icon in icons)
		{
			if (icon != null)
			{
				icon.mainTexture = texture;
			}
		}
	}
}
