/*
 * Shows a ship built from collected plan pieces: its name, the condition message, a fixed
 * not-enough status and one icon per plan piece. Awake caches the labels, creates an empty
 * PlanIcons holder under this view and loads the icon prefab once; SetShipPlanData then refills
 * everything. Each icon is an instance of that prefab given a ShipPlanDetailIconView, which
 * switches between owned and missing artwork by count.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

/// <summary>
/// 建造艦の設計図の表示Prefabと本数とを管理するクラス
/// </summary>
public class ShipPlanDetailIconView : MonoBehaviour
{
    /// <summary>入手済みを意味するアイコン</summary>
    private UISprite getIconSprite;
    /// <summary>設計図切片情報でもあるpiece画像</summary>
    private UISprite pieceSprite;

    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
        this.getIconSprite = base.transform.FindChild("GetIconSprite").GetComponent<UISprite>();
        this.pieceSprite = base.transform.FindChild("PieceSprite").GetComponent<UISprite>();
    }
    /// <summary>
    /// 設計図の枚数を表示に反映する
    /// </summary>
    /// <param name="planData">設計図情報</param>
    /// <returns>なし</returns>
    public void SetPlanData(DockShipData.ShipPlanData planData)
    {
        // Any positive count counts as owned: the get icon shows and the sprite is "piece_" plus
        // pieceNO, e.g. piece 2 gives "piece_2". Zero or a negative count hides the icon and adds
        // "_off", giving "piece_2_off".
        if (0 < planData.count)
        {
            // 設計図所持ならば獲得済みアイコンを表示し、設計図の画像を設定する。
            NGUITools.SetActive(this.getIconSprite.gameObject, true);
            this.pieceSprite.spriteName = "piece_" + planData.pieceNO;
        }
        else
        {
            // 設計図が揃っていなければ獲得済みアイコンを表示しない処理を加え、画像の色を灰色に近くする。
            NGUITools.SetActive(this.getIconSprite.gameObject, false);
            this.pieceSprite.spriteName = "piece_" + planData.pieceNO + "_off";
        }
    }
}

/// <summary>
/// 建造艦詳細情報を表示するView
/// ミッションリストから艦を選択した際に表示
/// </summary>
public class ShipPlanDetailView : MonoBehaviour
{
    // 設計図アイコンのResourcesパス
    private readonly static string Path_ShipPlanDetailIconView = "Prefabs/Dock/UI/Detail/ShipPlanDetailIconView";
    /// <summary>艦船名</summary>
    private UILabel shipNameLabel;
    /// <summary>星スプライト</summary>
    private UISprite starSprite;
    /// <summary>達成条件ラベル</summary>
    private UILabel planConditionLabel;
    /// <summary>ステータスラベル</summary>
    private UILabel planStatusLabel;
    /// <summary>設計図アイコンを子として入れるための親オブジェクト</summary>
    private GameObject planIconsParentObject;
    /// <summary>設計図アイコンのPrefab</summary>
    private GameObject planIconPrefab;

    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
        // 表示アニメーションを自動再生しないように設定
        if (this.gameObject.GetComponent<Animation>() != null)
        {
            this.gameObject.GetComponent<Animation>().playAutomatically = false;
        }
        // 艦船名ラベル参照取得
        this.shipNameLabel = base.transform.FindChild("ShipNameLabel").GetComponent<UILabel>();
        // 星スプライト参照取得
        Transform starSpriteTransform = base.transform.FindChild("StarSprite");
        if (starSpriteTransform != null)
        {
            this.starSprite = starSpriteTransform.GetComponent<UISprite>();
        }
        // 達成条件ラベル参照取得
        this.planConditionLabel = base.transform.FindChild("PlanConditionLabel").GetComponent<UILabel>();
        // ステータスラベル参照取得
        this.planStatusLabel = base.transform.FindChild("PlanStatusLabel").GetComponent<UILabel>();
        // 設計図アイコンを子として入れるための親オブジェクトを生成
        this.planIconsParentObject = new GameObject("PlanIcons");
        // The holder sits at the view's origin with unit scale, so the icon positions set below
        // are in this view's local space.
        this.planIconsParentObject.transform.parent = base.transform;
        this.planIconsParentObject.transform.localPosition = Vector3.zero;
        this.planIconsParentObject.transform.localScale = Vector3.one;
        // 設計図アイコンのPrefab
        this.planIconPrefab = ResourceLoader.Load<GameObject>(Path_ShipPlanDetailIconView, false, false);
    }
    /// <summary>
    /// 艦船情報を表示に反映する
    /// </summary>
    /// <param name="shipData">艦船情報</param>
    public void SetShipPlanData(DockShipData shipData)
    {
        // 艦船名設定
        this.SetShipName(shipData.shipName);
        // レア度の表示を設定する
        this.SetRarity(shipData.rarity);
        // 達成条件のセット
        this.SetPlanCondition(shipData.message);
        // ステータスのラベルをセットする
        this.SetPlanStatus(DockStrings.ShipPlanNotEnough);
        // 設計図の枚数をセットする
        this.SetPlanIcons(shipData.planDataList);
    }
    /// <summary>
    /// 艦船名を表示反映する
    /// </summary>
    /// <param name="shipName">艦船名</param>
    /// <returns>なし</returns>
    private void SetShipName(string shipName)
    {
        this.shipNameLabel.text = shipName;
    }
    /// <summary>
    /// レアリティの表示を設定する
    /// </summary>
    /// <param name="rarity">レアリティ</param>
    /// <returns>なし</returns>
    private void SetRarity(int rarity)
    {
        if (this.starSprite == null){ return; }
        NGUITools.SetActive(this.starSprite.gameObject, false);
    }
    /// <summary>
    /// 達成条件をセットする
    /// </summary>
    /// <param name="condition">達成条件</param>
    private void SetPlanCondition(string condition)
    {
        this.planConditionLabel.text = condition;
    }
    /// <summary>
    /// ステータスのラベルをセットする
    /// </summary>
    /// <param name="status"> ステータスラベル</param>
    private void SetPlanStatus(string status)
    {
        this.planStatusLabel.text = status;
    }
    /// <summary>
    /// 設計図の枚数管理
    /// </summary>
    /// <param name="plans">設計図のリスト</param>
    private void SetPlanIcons(List<DockShipData.ShipPlanData> plans)
    {
        // 親オブジェクトの子を全て削除
        for (int i = this.planIconsParentObject.transform.childCount, j = 0; j < i; ++j)
        {
            // The child count is read once before the loop. Destroy takes effect only at the end
            // of the frame, so indexes stay valid while destroying.
            Transform child = this.planIconsParentObject.transform.GetChild(j);

            UnityEngine.Object.Destroy(child.gameObject);
        }
        // Detaching at once empties the holder's child list this frame, so the icons added below
        // are not mixed with the ones still waiting to be destroyed.
        this.planIconsParentObject.transform.DetachChildren();
        // 最初の設計図アイコンの座標（X）
        float posX = -475.0f;
        // plans must not be null; an empty list leaves no icons.
        foreach (var p in plans)
        {
            var planIcon = UnityEngine.Object.Instantiate(this.planIconPrefab) as GameObject;
            planIcon.transform.parent = this.planIconsParentObject.transform;
            // Icons form one row at y 82, starting at x -475 and stepping 78 each; the third icon
            // sits at -475 + 2 × 78 = -319.
            planIcon.transform.localPosition = new Vector3(posX, 82.0f, 0.0f);
            planIcon.transform.localScale = Vector3.one;
            // SetPlanData relies on the component's Awake having found its sprites, which
            // AddComponent triggers at once on an active object.
            var iconView = planIcon.AddComponent<ShipPlanDetailIconView>();
            iconView.SetPlanData(p);
            posX += 78.0f;
        }
    }
}
