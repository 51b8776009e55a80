/*
 * Path prefixes for texture folders. Passed to BundleResource.Load, the boss and FullSizeChara
 * paths match no texture bundle list and load through Resources.
 */
using UnityEngine;
public class ImagePathDefine {
	public static readonly string CHARA_FULL_SIZE = "Textures/FullSizeChara/";
	public static readonly string CHARA_ICON = "Textures/icon/";
	public static readonly string CHARA_ICON_EMPTY = "Textures/CharaIcon/";
	public static readonly string CHARA_QUEST_BTN = "Textures/quest_btn/btn_q_";
	public static readonly string RAID_BOSS = "Textures/boss/";
	public static readonly string SHIPS = "Textures/ships/";
	public static readonly string PARTS = "Textures/parts/";
}
