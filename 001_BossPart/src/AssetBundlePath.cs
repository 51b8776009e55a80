/*
 * Builds resource paths and one image URL for character, ship, ship-part and stamp textures from
 * an id. Most character kinds live in a per-character folder whose file name repeats the id, e.g.
 * Icon with id 12 gives "Textures/Character/12/icon_12"; the int overloads turn the id into text
 * and defer to the string versions.
 */
using UnityEngine;

public static class AssetBundlePath
{
	public enum CharacterTextureType {
		GvgChat,
		GvgSkill,
		Icon,
		QuestButton,
        FullSize,
        RaidBoss,
        Empty,
        AssetEmpty
	}

	public static readonly string CharacterFolderPath = "Textures/Character";
	public static readonly string ShipFolderPath = "Textures/ships";
	public static readonly string ShipPartsFolderPath = "Textures/parts";
	public static readonly string StampFolderPath = "Textures/Stamp";

	public static string GetCharacterTexturePath(CharacterTextureType type, int charId)
	{
		return GetCharacterTexturePath(type, "" + charId);
	}

	public static string GetCharacterTexturePath(CharacterTextureType type, string charId)
	{
		switch (type)
		{
		// Ignores charId and always points at the shared empty texture.
		case CharacterTextureType.AssetEmpty:
			return CharacterFolderPath + "/Empty/empty";
		case CharacterTextureType.GvgChat:
			return CharacterFolderPath + "/" + charId + "/gvg_chat_" + charId;
		case CharacterTextureType.GvgSkill:
			return CharacterFolderPath + "/" + charId + "/gvg_skill_" + charId;
		case CharacterTextureType.Icon:
			return CharacterFolderPath + "/" + charId + "/icon_" + charId;
		case CharacterTextureType.QuestButton:
			return CharacterFolderPath + "/" + charId + "/quest_btn_" + charId;
        case CharacterTextureType.RaidBoss:
                return "Textures/boss/" + charId;
        case CharacterTextureType.Empty:
            return "Textures/CharaIcon/" + charId;
        case CharacterTextureType.FullSize:
            // Unlike the other cases this is a full URL under EnvironmentConfig.ImageHostURL, not
            // a resource path.
            return EnvironmentConfig.ImageHostURL + "/character/fullsize/" + charId + ".png";
		default:
			// Only reached for a value cast to the enum outside its eight members.
			return null;
		}
	}

	public static string GetShipTexturePath(int shipId)
	{
		return ShipFolderPath + "/" + shipId;
	}

	public static string GetShipPartsTexturePath(string parts)
	{
		return ShipPartsFolderPath + "/" + parts;
	}
	public static string GetShipPartsTexturePath(int parts)
	{
		return GetShipPartsTexturePath("" + parts);
	}

	public static string GetStampTexturePath(int stampId)
	{
		return StampFolderPath + "/" + stampId + "/stamp_" + stampId;
	}
}
