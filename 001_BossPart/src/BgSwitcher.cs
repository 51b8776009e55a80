/*
 * Picks a background image for the scene named by the caller and loads it from asset bundles into
 * the NGUI texture bg_texture. current_img remembers the image last shown. For every scene except
 * MyPage, asking for the image already shown returns before any load. current_img starts empty, so
 * the first call always loads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BgSwitcher
{
    private const string img_base_path = "Textures/bg/";

    public UITexture bg_texture;

    private readonly string bar_room_img_name = "filter_bg_room_1";
    private readonly string dock_room_img_name = "filter_bg_hangar_1";
    private readonly string fleet_room_img_name = "bg_fleet_5";
    private readonly List<string> myPageImgList = new List<string>
    {
        "bg_fleet_1",
        "bg_fleet_2",
        "bg_fleet_4",
        "bg_sky_18"
    };

    private string current_img = string.Empty;

    static readonly string PREPARATION_TOP = "filter_bg_fleet_1";

    // 外部からscene_nameを渡して、シーン毎の背景設定
    public void SwitchBg( string scene_name )
    {
        Texture2D tex = null;
        switch( scene_name)
        {
            case "MyPage":// ランダムで指定された中のリストの背景。
                // Random.Range with int arguments excludes the upper bound, so this gives 0 to 3,
                // one index for each entry of myPageImgList. MyPage reloads even when the same
                // image is picked again.
                int organizeNum = UnityEngine.Random.Range(0, 4);
                this.current_img = this.myPageImgList[organizeNum];
                break;
            case "PreparationTop":// ゲーム開始からメインメニュー前の背景画面を設定
                // とりあえず固定で設定
                if ( this.current_img.Equals( PREPARATION_TOP ) ) return;
                this.current_img = PREPARATION_TOP;
                break;
            case "Fleet"://プレイヤーの編成
                if (this.current_img.Equals(this.fleet_room_img_name)) return;

                this.current_img = this.fleet_room_img_name;
                break;
            case "DockTop":// 造船ハンガー
                if ( this.current_img.Equals( dock_room_img_name ) ) return;

                this.current_img = dock_room_img_name;
                break;
            case "CrewManagementTop":// 酒場、配属
                if ( this.current_img.Equals( bar_room_img_name ) ) return;

                this.current_img = bar_room_img_name;
                break;
            // Any unlisted scene name shows the same image as CrewManagementTop, so moving between
            // those scenes loads nothing.
            default:
                // それ以外の画面ではとりあえず酒場の背景を表示
                if ( this.current_img.Equals( bar_room_img_name ) ) return;
                this.current_img = bar_room_img_name;
                break;
        }

        // The path is the fixed folder plus the chosen name, e.g. Textures/bg/bg_fleet_5 for
        // Fleet.
        tex = ResourceLoader.Load<Texture2D>(  img_base_path + this.current_img, ResourceLoader.LoadType.Bundle);
        bg_texture.mainTexture = tex;
    }
}
