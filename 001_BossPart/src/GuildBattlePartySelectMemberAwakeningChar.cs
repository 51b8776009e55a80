/*
 * Shows one awakening-member slot and forwards presses on it. SetStatus stores the character,
 * shows the empty sprite for null, or shows the character's icon texture loaded from its asset
 * bundle path. Press and release on an empty slot are ignored; otherwise they are passed to the
 * GuildBattlePartySelectMemberUI found on this object or an ancestor. PositionIndex stays -1 until
 * SetPositionIndex is called.
 */
using UnityEngine;

/// <summary>
/// ギルドバトルの編成を選ぶ画面の編成キャラパネル
/// </summary>
public class GuildBattlePartySelectMemberAwakeningChar : MonoBehaviour {
    [SerializeField] private UITexture charTexture;   // キャラ画像ウィジェット
    [SerializeField] private UISprite emptySprite;    // 空の表示画像ウィジェット

    [SerializeField] private GameObject popupPosition;// ポップアップが表示される位置情報

    private TUserChar userChar = null;
    public GameObject PopupPosition { get { return popupPosition; } }
    public TUserChar UserChar { get { return userChar; } }

    private int positionIndex = -1;
    public int PositionIndex { get { return positionIndex; } }

    /// <summary>
    /// キャラ情報を設定する
    /// </summary>
    public void SetStatus(TUserChar charInfo) {
        userChar = charInfo;
        
        // Exactly one of the two widgets is active at a time, so a slot that is emptied again
        // hides the old icon.
        if (userChar == null) {
            emptySprite.gameObject.SetActive(true);
            charTexture.gameObject.SetActive(false);
        } else {
            emptySprite.gameObject.SetActive(false);
            charTexture.gameObject.SetActive(true);
            string assetBundlePath = AssetBundlePath.GetCharacterTexturePath(AssetBundlePath.CharacterTextureType.Icon, userChar.CharId);
            charTexture.mainTexture = ResourceLoader.Load<Texture2D>(assetBundlePath, true, false);
        }
    }

    /// <summary>
    /// キャラをプレスし始めた
    /// </summary>
    public void OnCharPress() {
        if (this.UserChar == null) { return; }
        // GetComponentInParent searches this GameObject first and then its ancestors, so the panel
        // must sit under a GuildBattlePartySelectMemberUI or this call throws on null.
        gameObject.GetComponentInParent<GuildBattlePartySelectMemberUI>().OnPressAwakeningChar(this); // プレス操作を移譲
    }

    /// <summary>
    /// キャラをプレスし終わった。
    /// </summary>
    public void OnCharPressRelease() {
        if (this.UserChar == null) { return; }
        gameObject.GetComponentInParent<GuildBattlePartySelectMemberUI>().OnReleaseAwakeningChar(this); // プレス操作を移譲
    }

    /// <summary>
    /// 編成位置を設定する
    /// </summary>
    public void SetPositionIndex(int position) {
        positionIndex = position;
    }

}
