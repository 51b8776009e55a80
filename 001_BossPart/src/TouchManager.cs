/*
 * Turns a single-pointer drag across on-screen target markers into a chain of same-colored markers
 * from one group, draws that chain with pooled ball and line sprites, and resolves it into an
 * attack. Update drives the state: while link_color is MAX it waits for a first hit through
 * CheckLinkStart, while the pointer is held it extends the chain through CheckTouch and Link, and
 * on release it checks the minimum length and calls Unlink. Unlink sends the collected colors to
 * the attack step manager, updates enemy marker rank, skill and fever points, closes the markers
 * and resets link_color, link_group and obj_list. Hit tests use the segment from the pointer
 * position stored in the previous frame to the current one. check_rankup_ship maps a group to its
 * ship object and is pruned every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TouchManager : MonoBehaviour
{
    // static instance
    private static TouchManager instance;
    /// <summary>
    /// Assigned in Awake; reads null until this component has woken.
    /// </summary>
    public static TouchManager Instance { get { return instance; } }

    // members
    private TargetMark.COLOR link_color;
    /// <summary>
    /// -1 means no group is linked; SetEnableTouchMarker(-1, ...) then reaches every marker.
    /// </summary>
    private int link_group;
    private GameObject prf_link_ball;
    private GameObject prf_link_line;
    /// <summary>
    /// Minimum chain length kept on release; a shorter chain is dropped without an attack. Stays 0
    /// until SetLowestLinkNum is called.
    /// </summary>
    private int lowest_link_num;
    /// <summary>
    /// Unlink calls AttackEnemy only when the chain length is at least this value; stays 0 until
    /// SetLowestDamageLinkNum is called.
    /// </summary>
    private int lowest_damage_link_num;

    /// <summary>
    /// Gates both starting a link in CheckLinkStart and extending one in Update.
    /// </summary>
    private bool is_touch_enable;
    /// <summary>
    /// When false, touching a marker of another color that has a ship clears the chain in
    /// CheckTouch without Unlink, so no attack or scoring happens.
    /// </summary>
    private bool is_touch_unLink;

    // instance

    private List<GameObject> obj_list = new List<GameObject>();
    /// <summary>
    /// Returns the live list itself, so callers see and can change the current chain.
    /// </summary>
    public List<GameObject> ObjList { get { return obj_list; } }

    // 敵ごとにライン状況を動的変数にしとく
    private Hashtable check_rankup_ship = new Hashtable();

    // for event
    TargetMarkManager m_pTargetMargMng;
    FeverGauge m_pFeverGauge;
    QuestBattleManager m_pBattleMng;
    SoundManager m_pSoundMng;
    EffectManager m_pEffectMng;
    QuestCameraManager m_pQuestCameraMng;
    HudManager m_pHudMng;
    QuestBattleWork m_pBattleWork;
    PlayerAttackStepManager m_pPlayerAtkStepMng;
    PartsSkillManager m_pPartsSkillMng;

    // memory
    List<GameObject> link_ball_list = new List<GameObject>();
    /// <summary>
    /// Each pool holds 20 objects built in Start; ball i marks chain entry i, and line i joins
    /// balls i and i+1.
    /// </summary>
    List<GameObject> link_line_list = new List<GameObject>();

    // mouse_prev
    Vector3 prev_mouse_pos;

    // ----------------------------------------------------

    //  取得
    public int LinkGroup
    {
        get { return link_group; }
    }
    public bool IsTouchEnable
    {
        get { return this.is_touch_enable; }
        set { this.is_touch_enable = value; }
    }
    public bool IsTouchUnLInk
    {
        get { return this.is_touch_unLink; }
        set { this.is_touch_unLink = value; }
    }

    // 初期設定
    void Awake()
    {
        instance = this;

        // Start in the no-link state.
        this.link_color = TargetMark.COLOR.MAX;
        this.link_group = -1;

        // プレハブ取得
        this.prf_link_ball = ResourceLoader.Load<GameObject>("Prefabs/Quest/LinkBall", false, false);
        // Both prefabs are loaded here because Start instantiates the pools from them.
        this.prf_link_line = ResourceLoader.Load<GameObject>("Prefabs/Quest/LinkLine", false, false);
        
        this.is_touch_enable = true;
        this.is_touch_unLink = true;
    }
    void Start()
    {
        // managerの取得
        this.m_pTargetMargMng = BaseSingleton<TargetMarkManager>.Instance;
        this.m_pFeverGauge = FeverGauge.Instance;
        this.m_pBattleMng = QuestBattleManager.Instance;
        this.m_pEffectMng = EffectManager.Instance;
        this.m_pQuestCameraMng = QuestCameraManager.Instance;
        this.m_pHudMng = HudManager.Instance;
        this.m_pBattleWork = BaseSingleton<GameWork>.Instance.quest_battle_work;
        this.m_pPlayerAtkStepMng = BaseSingleton<PlayerAttackStepManager>.Instance;
        this.m_pPartsSkillMng = PartsSkillManager.Instance;

        // Fever end is routed to OnFinishFever, which clears all target marks.
        if (m_pFeverGauge != null)
        {
            // フィーバー終了時に呼ばれる
            m_pFeverGauge.fever_finish_func = OnFinishFever;
        }

        // GameObject LinkParts
        GameObject parent_parts_obj = m_pTargetMargMng.target_mark_panel;

        // The container sits under the target mark panel with zero offset and unit scale, so ball
        // and line localPositions share the markers' local coordinate space.
        GameObject link_parts = new GameObject("LinkParts");
        link_parts.transform.parent = parent_parts_obj.transform;
        link_parts.transform.localPosition = Vector3.zero;
        link_parts.transform.localScale = Vector3.one;

        // リンクボール半径
        const int kLinkBallSize = 54;

        // Pools are created once and hidden; Update activates and positions them, and
        // SetNonActiveLinkObject hides them again.
        for (int i = 0; i < 20; ++i)
        {
            // リンクボール初期設定
            GameObject link_ball = (GameObject)GameObject.Instantiate(this.prf_link_ball);
            link_ball.transform.parent = link_parts.transform;
            link_ball.transform.localPosition = Vector3.zero;
            link_ball.transform.localScale = Vector3.one;
            UISprite rect = link_ball.GetComponent<UISprite>();
            // 54 is the base sprite size; Update divides the line length by the same 54 to get the
            // line's x scale.
            rect.width = kLinkBallSize;
            rect.height = kLinkBallSize;
            link_ball.SetActive(false);
            this.link_ball_list.Add(link_ball);

            // リンクボールライン初期設定
            GameObject link_line = (GameObject)GameObject.Instantiate(this.prf_link_line);
            link_line.transform.parent = link_parts.transform;
            link_line.transform.localScale = Vector3.one;
            rect = link_line.GetComponent<UISprite>();
            rect.width = kLinkBallSize;
            rect.height = kLinkBallSize;
            link_line.transform.localPosition = Vector3.zero;
            link_line.SetActive(false);
            this.link_line_list.Add(link_line);
        }
    }

    void OnFinishFever()
    {
        if (DebugUtils.IsDebug)
        {
            DebugUtils.Log("OnFinishFever");
        }
        // Called with no group, unlike the per-group call in Unlink.
        m_pTargetMargMng.DestroyTargetMark();
    }

    /// <summary>
    /// Returns the first pooled ball whose active state equals flag, or null if none matches.
    /// </summary>
    GameObject GetLinkBall(bool flag)
    {
        foreach (GameObject go in link_ball_list)
        {
            if (go.activeSelf == flag)
            {
                return go;
            }
        }

        return null;
    }

    /// <summary>
    /// Same search as GetLinkBall, over the line pool.
    /// </summary>
    GameObject GetLinkLine(bool flag)
    {
        foreach (GameObject go in link_line_list)
        {
            if (go.activeSelf == flag)
            {
                return go;
            }
        }

        return null;
    }

    // Linkボールの上にボールマーカーでてるかどうか
    public bool CheckActiveLink(Vector3 localPosition)
    {
        // Compares x and y exactly, so a match needs a ball placed at the very same localPosition
        // as the marker.
        foreach (GameObject go in link_ball_list)
        {
            if (go.activeSelf == true &&
                go.transform.localPosition.x == localPosition.x &&
                go.transform.localPosition.y == localPosition.y)
            {
                return true;
            }
        }

        return false;
    }
    /// <summary>
    /// Hides every pooled ball and line; used whenever a chain is reset or resolved.
    /// </summary>
    public void SetNonActiveLinkObject()
    {
        foreach (GameObject go in link_ball_list)
        {
            go.SetActive(false);
        }
        foreach (GameObject go in link_line_list)
        {
            go.SetActive(false);
        }
    }

    // リンク開始呼び出し
    void CheckLinkStart()
    {
        // Only a pressed primary button with at most one touch can start a link.
        if ((Input.GetMouseButton(0) == true) &&
            Input.touchCount <= 1 &&
            this.is_touch_enable == true)
        {
            Vector3 currentPos = Input.mousePosition;

            // タッチしている座標を、最新の状態にする
            if (Input.touches.Length > 0)
            {
                // On touch devices the first touch replaces the mouse position.
                currentPos = Input.touches[0].position;
            }

            // 初期化で最低値が与えてあったら、出したいところにあてはめる
            if (this.prev_mouse_pos.z == float.MinValue)
            {
                // prev_mouse_pos holds MinValue after a frame with the button up, so the first
                // pressed frame tests a zero-length segment at the current point.
                this.prev_mouse_pos = currentPos;
            }

            // Markers crossed by the segment swept since the last frame.
            List<GameObject> hit_list = this.m_pTargetMargMng.CheckHitLine(this.prev_mouse_pos, currentPos);
            if (hit_list.Count > 0)
            {
                TargetMark mark = hit_list[0].GetComponent<TargetMark>();
                // The first hit becomes the chain start; Link sets link_color only if that marker
                // is alive.
                this.Link(mark.target_mark, mark.marker_color);
                // Group is taken after Link, so the later group checks compare against this
                // marker's group.
                link_group = mark.group;

                // During fever the start marker is resolved at once through Unlink, so each
                // touched marker attacks on its own.
                if (this.m_pFeverGauge.IsFever() == true)
                {
                    this.Unlink(null);
                }
                else
                {
                    // 始点が取れれば、初期はHitしたラインをすべて含めるように修正
                    // ライン交差などなどするため、始点取れたら、あとは周りにリンクしない様にする
                    for (int k = 1, num_hit = hit_list.Count; k < num_hit; k++)
                    {
                        // For each further hit in the same group, CheckTouch is called, which
                        // links a same-colored marker or breaks the chain on another color; the &&
                        // skips it for other groups.
                        TargetMark mark_2 = hit_list[k].GetComponent<TargetMark>();
                        if (this.link_group == mark_2.group &&
                            this.CheckTouch(mark_2) == false)
                        {
                        }
                    }
                }
            }
        }
    }

    // グループで指定色以外の残りマーカー数を数える
    int GetMarkerNum(int group, TargetMark.COLOR color)
    {
        // Counts over the direct children of the stage's ShipMarkers object; returns 0 when that
        // object is missing.
        Transform ship_markers_trans = this.m_pBattleMng.stage.transform.FindChild("ShipMarkers");
        if (ship_markers_trans == null)
        {
            return 0;
        }

        int ret = 0;
        GameObject ship_markers_panel = ship_markers_trans.gameObject;

        for (int i = 0, max = ship_markers_panel.transform.childCount; i < max; ++i)
        {
            // .transform.FindChild("TargetMarkSmall")を通すと、真っ白になってズレる
            Transform marker_trans = ship_markers_panel.transform.GetChild(i);
            GameObject mark_obj = marker_trans.gameObject;

            TargetMark mark = mark_obj.GetComponent<TargetMark>();
            // Example: group 3 with markers RED, BLACK, BLACK gives GetMarkerNum(3, BLACK) = 1.
            if (mark.group == group && mark.marker_color != color)
            {
                ret++;
            }
        }
        return ret;
    }

    // タッチの有効無効切り替え
    public void SetEnableTouchMarker(int group, bool flag)
    {
        // シーンにあるマーカーの取得
        List<GameObject> marker_list = this.m_pTargetMargMng.GetTargetMarkerList();

        // Markers in the given group keep their current tap state; all others get flag. With group
        // -1 no marker matches, so every marker is set.
        foreach (GameObject marker in marker_list)
        {
            // 空の場合があるみたい
            if (marker == null)
            {
                continue;
            }

            // targetマーカから情報をとる	
            TargetMark target_mark = marker.GetComponent<TargetMark>();

            // もしmarkが取れなかったら
            if (target_mark == null)
            {
                continue;
            }

            // linkしているグループはタッチできないようにする
            if (target_mark.group != group)
            {
                target_mark.SetTapEnable(flag);
            }
        }
    }

    /*
     *  黒以外のマーカーが残っているグループを集める
     */
    void DestroyObstacleTarget()
    {
        // ShipMarkersの子の取得
        Transform ship_markers_trans = this.m_pBattleMng.stage.transform.FindChild("ShipMarkers");
        if (ship_markers_trans == null)
        {
            return;
        }

        GameObject ship_markers_panel = ship_markers_trans.gameObject;

        // Collects, in a local table, each group that still has a marker other than BLACK, adding
        // each group once.
        Hashtable exist_hash = new Hashtable();

        // 黒以外が残っているグループを探し出す
        for (int i = 0, max = ship_markers_panel.transform.childCount; i < max; ++i)
        {
            // .transform.FindChild("TargetMarkSmall")を通すと、真っ白になってズレる
            Transform marker_trans = ship_markers_panel.transform.GetChild(i);
            GameObject mark_obj = marker_trans.gameObject;
            TargetMark mark = mark_obj.GetComponent<TargetMark>();

            if (mark.marker_color == TargetMark.COLOR.BLACK)
            {
                continue;
            }

            if (exist_hash.Contains(mark.group))
            {
                continue;
            }

            exist_hash.Add(mark.group, true);
        }
    }

    // マーカーにタッチしたときの処理
    bool CheckTouch(TargetMark tm)
    {
        // Same color outside fever extends the chain and reports success to the caller.
        if (tm.marker_color == this.link_color &&
            this.m_pFeverGauge.IsFever() == false)
        {
            // 同じ色ならリンクをつなげる
            this.Link(tm.target_mark, tm.marker_color);
            return true;
        }
        else if (tm.ship_obj != null)
        {
            // クイックターン打ち切りのための分岐を追加
            if (this.is_touch_unLink == false)
            {
                // Quick-turn cutoff: the chain is cleared here without Unlink, so no attack,
                // effects or points are given.
                this.link_color = TargetMark.COLOR.MAX;
                this.link_group = -1;

                this.SetEnableTouchMarker(-1, true);

                this.obj_list.Clear();
                SetNonActiveLinkObject();

                return false;
            }

            // ミスったら、ラインを削除しちゃうので、
            // グループのラインの状況いれてたのを消しちゃう
            if (this.check_rankup_ship.Contains(this.link_group) == true)
            {
                this.check_rankup_ship.Remove(this.link_group);
            }
        }

        // タッチされたのが違う色なら今までつなげた線は消す
        this.Unlink(null);
        // Every outcome other than a link returns false; callers stop scanning hits on false.
        return false;
    }

    // 毎フレームごと
    void Update()
    {
        // カウント停止
        if (this.m_pBattleMng.IsPause == true)
        {
            // While paused nothing runs, including the prev_mouse_pos update at the end.
            return;
        }

        // マーカー数
        int num = this.obj_list.Count;

        // リンク開始時とそれ以降で分岐
        // リンク開始していないとき
        if (this.link_color == TargetMark.COLOR.MAX)
        {
            // No chain yet: try to start one.
            this.CheckLinkStart();
        }
        // リンク開始したとき
        else if ((Input.GetMouseButton(0) == true) &&
            Input.touchCount <= 1 &&
            this.is_touch_enable == true)
        {
            // markerにあたっているか確認する
            List<GameObject> GOs = this.m_pTargetMargMng.CheckHitLine(this.prev_mouse_pos, Input.mousePosition);

            // 赤ゲージ時にHitしているSpriteが空パネルだったら、存在していたmakerにLinkする
            int num_hit = GOs.Count;
            // Only hits in the linked group are checked; markers from other groups are passed
            // over.
            if (num_hit > 0)
            {
                for (int i = 0; i < num_hit; i++)
                {
                    TargetMark mark = GOs[i].GetComponent<TargetMark>();
                    // On a miss CheckTouch has already resolved or cleared the chain, so remaining
                    // hits are not checked.
                    if (this.link_group == mark.group &&
                        this.CheckTouch(mark) == false)
                    {
                        //  ミスの時　
                        break;
                    }
                }
            }

            // Recount, since the loop above may have added markers or cleared the list.
            num = this.obj_list.Count;
            // Balls and lines are drawn only once two or more markers are linked.
            if (num >= 2)
            {
                List<Vector3> link_pos_list = new List<Vector3>();
                for (int i = 0; i < num; i++)
                {
                    if (this.obj_list[i] == null)
                    {
                        continue;
                    }
                    TargetMark link_target_mark = this.obj_list[i].GetComponent<TargetMark>();

                    if (link_target_mark == false)
                    {
                        continue;
                    }

                    // タッチしたところの座標を保存
                    Vector3 pos = link_target_mark.target_mark.transform.localPosition;
                    // Positions are collected in chain order, skipping destroyed entries and
                    // objects without TargetMark.
                    link_pos_list.Add(pos);
                }

                num = link_pos_list.Count;

                // リンクボールの座標セット
                for (int i = 0; i < num; i++)
                {
                    // Ball i is placed on chain entry i.
                    GameObject ball = this.link_ball_list[i];
                    ball.SetActive(true);
                    ball.transform.localPosition = link_pos_list[i];
                }

                // n positions need n - 1 connecting lines.
                num--;

                int index = 0;

                // ラインの座標・サイズ・角度のセット
                // 子に入れてないので親の位置で動かす
                for (int i = 0; i < num; i++)
                {
                    index = i + 1;

                    GameObject line = this.link_line_list[i];
                    line.SetActive(true);
                    // The line is centered on the midpoint of its two balls.
                    line.transform.localPosition = (link_pos_list[index] + link_pos_list[i]) * 0.5f;

                    // 2点間の距離からラインの長さを算出
                    float width = (link_pos_list[index] - link_pos_list[i]).magnitude;

                    // Example: balls at (0,0) and (108,0) give width 108 and x scale 2, stretching
                    // the 54-unit sprite across the gap.
                    Vector3 scale = new Vector3((width / 54), 1);
                    line.transform.localScale = scale;

                    // 2点間の角度から、傾きを算出
                    Vector3 fromVec = new Vector3(1, 0, 0);
                    Vector3 toVec = new Vector3((link_pos_list[index].x - link_pos_list[i].x), (link_pos_list[index].y - link_pos_list[i].y), 0);
                    // Rotates the sprite's +x axis onto the segment; from (0,0) to (0,50) this is
                    // a 90 degree turn.
                    Quaternion rot = Quaternion.FromToRotation(fromVec, toVec);
                    line.transform.localRotation = rot;
                }
            }
        }
        // リンク終わったのかはなしたとき
        else
        {
            // 実際に繋げられたら加算
            if (num > 0)
            {
                // 最低リンク数に満たなければリンクを破棄する
                if (num < this.lowest_link_num)
                {
                    // Example: with lowest_link_num 3 and two markers linked, the chain is dropped
                    // here and Unlink is not reached.
                    this.link_color = TargetMark.COLOR.MAX;
                    this.link_group = -1;

                    this.SetEnableTouchMarker(-1, true);

                    this.obj_list.Clear();
                    SetNonActiveLinkObject();

                    return;
                }

                // Records the ship of the first valid marker for this group, once per group,
                // before Unlink resolves the chain.
                for (int i = 0; i < num; i++)
                {
                    if (this.obj_list[i] == null)
                    {
                        continue;
                    }

                    TargetMark marker = this.obj_list[i].GetComponent<TargetMark>();
                    if (this.check_rankup_ship.Contains(this.link_group) == false && marker)
                    {
                        this.check_rankup_ship.Add(this.link_group, marker.ship_obj);
                    }
                }
            }

            // Resolves the chain, or only plays its sound and resets when nothing is linked.
            this.Unlink(null);
        }

        // タッチしてないのはタッチクリック可能
        if (this.link_group < 0)
        {
            // With no chain every marker becomes tappable again.
            this.SetEnableTouchMarker(-1, true);
        }
        else
        {
            // During a chain, markers in other groups are disabled; markers in the linked group
            // keep their state.
            this.SetEnableTouchMarker(this.link_group, false);
        }

        // 敵選択に失敗し、出遅れて、リンク中に倒されていた障害物をすべて破棄	
        DestroyObstacleTarget();

        // まだ存在する敵たち
        // ゲージで破壊できない障害物だけ残っているなら、
        // 処理からはずす
        List<int> delete_index = new List<int>();

        // Groups whose ship object is gone are skipped and keep their entry.
        foreach (int key in this.check_rankup_ship.Keys)
        {
            GameObject enemy = this.check_rankup_ship[key] as GameObject;
            //  敵が死んでいたらスキップ
            if (enemy == null)
            {
                continue;
            }

            // Counts non-BLACK markers left in the group.
            int mov_num = GetMarkerNum(key, TargetMark.COLOR.BLACK);

            // 障害物だけ残っているならば、処理から除外する
            if (mov_num == 0)
            {
                // Only BLACK markers remain, so the group is dropped from tracking.
                delete_index.Add(key);
            }
        }

        // 一度に消すと、テーブルが変更されましたってエラーでる
        foreach (int key in delete_index)
        {
            this.check_rankup_ship.Remove(key);
        }

        // マウスボタンを押していない時にマウス座標情報をクリア
        if (!Input.GetMouseButton(0))
        {
            // MinValue marks "released" so CheckLinkStart restarts from the current point on the
            // next press.
            prev_mouse_pos.x = float.MinValue;
            prev_mouse_pos.y = float.MinValue;
            prev_mouse_pos.z = float.MinValue;
        }
        else
        {
            // Stored so the next frame's hit test covers the path swept between frames.
            prev_mouse_pos = Input.mousePosition;
        }
    }



    /*
     *  Link・・・リンク　　circle.cs → this → marker.cs
     */
    public void Link(GameObject go, TargetMark.COLOR target_color)
    {
        // もし、GameObject が2回連続でリストに登録されることがあったら、無視するようにして。
        for (int i = 0, max = this.obj_list.Count; i < max; ++i)
        {
            // Re-linking a marker already in the chain does nothing.
            if (this.obj_list[i] == go)
            {
                return;
            }
        }

        // 色付け
        TargetMark target_mark = go.GetComponent<TargetMark>();

        // 死んでいたらリンクを開始させない(移動すると死ぬことがある)
        if (target_mark.IsAlive())
        {
            // link_color is overwritten for any live marker, so the connection decision below in
            // both branches comes down to IsAlive.
            this.link_color = target_color;
            SoundManager.PlaySound("se_1027", true);
        }

        // フィーバータイムのときは赤かどうかは関係なくLinkできるように
        bool is_connect = false;
        if (this.m_pFeverGauge.IsFever() == true)
        {
            // マーカーが生きていたら
            if (target_mark.IsAlive())
            {
                is_connect = true;
            }
        }
        else
        {
            // 現在つながっている色と同じだったら	リンクさせる
            if ((this.link_color == target_color) &&
                target_mark.IsAlive())
            {
                is_connect = true;
            }
        }

        // 位置と色3つで判定
        if (is_connect == true)
        {
            // Linked markers are locked and cannot be tapped again while the chain exists.
            this.obj_list.Add(go);
            target_mark.SetLock(true);
            target_mark.SetTapEnable(false);
        }
        else
        {
            // ミスったら、ラインを削除しちゃうので、
            // グループのラインの状況いれてたのを消しちゃう
            if (this.check_rankup_ship.Contains(this.link_group) == true)
            {
                this.check_rankup_ship.Remove(this.link_group);
            }

            this.Unlink(go);
        }
    }

    /*
     *  Unlink・・・敵に与えるダメージ実行　　main.cs → this
     */
    public void Unlink(GameObject go)
    {
        // Length is captured before the list is cleared at the end; the loops below use it.
        int link_num = this.obj_list.Count;
        // With a marker given, resolution happens only if that marker is in the chain; null
        // resolves unconditionally.
        if (go != null)
        {
            bool is_exist = false;
            for (int i = 0; i < link_num; i++)
            {
                if (this.obj_list[i] == go)
                {
                    is_exist = true;
                    break;
                }
            }
            if (is_exist == false)
            {
                return;
            }
        }

        GameObject enemy = null;
        // The sound plays even when the chain is empty.
        SoundManager.PlaySound("se_chain_shot", true);

        int group = -1;
        // enemy becomes the ship of the first valid marker; group ends as the group of the last
        // valid marker.
        for (int i = 0; i < link_num; i++)
        {
            if (this.obj_list[i] == null)
            {
                continue;
            }

            // 加算したマーカに対して、マーカーが消えるエフェクトを出す
            GameObject effect = this.m_pEffectMng.CreateTouchEffect();
            Vector3 pos = this.m_pQuestCameraMng.ScreenToWorldPoint(this.obj_list[i].transform.localPosition);
            effect.transform.position = pos;

            TargetMark link_obj = this.obj_list[i].GetComponent<TargetMark>();
            if (link_obj)
            {
                group = link_obj.group;
                if (enemy == null)
                {
                    enemy = link_obj.ship_obj;
                }
            }
        }

        if (enemy != null)
        {
            // 一つの時はチェーン処理をすると殺す
            if (link_num >= this.lowest_damage_link_num)
            {
                // Colors are gathered in chain order and passed with their count.
                List<TargetMark.COLOR> colorList = new List<TargetMark.COLOR>();
                for (int i = 0; i < link_num; i++)
                {
                    if (this.obj_list[i] == null)
                    {
                        continue;
                    }
                    TargetMark mark = this.obj_list[i].GetComponent<TargetMark>();
                    if (mark)
                    {
	                    colorList.Add(mark.marker_color);
                    }
                }

                m_pPlayerAtkStepMng.AttackEnemy(enemy, colorList.Count, colorList.ToArray());
            }

            // フィーバーのときは別で求める　
            EnemyShipAiBase enemy_ai = enemy.GetComponent<EnemyShipAiBase>();
            // Outside fever the ship's marker rank follows the chain length and its swipe count
            // drops by one.
            if (this.m_pFeverGauge.IsFever() == false)
            {
                // 描けたラインに応じたマーカーをだす
                enemy_ai.UpdateMarkerRank(this.obj_list.Count);

                // 船をスワイプした場合スワイプ回数を減らす
                enemy_ai.DecreaseSwipeCount(1);
            }
        }

        bool IsZero = false;
        if (enemy != null)
        {
            //  chain数のゼロ判定回数
            EnemyShipAiBase enmAi = enemy.GetComponent<EnemyShipAiBase>();

            if (enmAi.ship_marker != null)
            {
                // vanish_count accumulates across chains; once it reaches the mark list size, the
                // chain counter is updated with IsZero true.
                enmAi.ship_marker.vanish_count += this.obj_list.Count;

                if ((enmAi.ship_marker.mark_list.Count <= enmAi.ship_marker.vanish_count))
                {
                    IsZero = true;

                    m_pPlayerAtkStepMng.CalcChainNum(IsZero);
                }
            }
        }
        

        if (link_num > 0)
        {
            // FeverGauge加算
            int add_point = (this.obj_list.Count - 1) * 2 + 1;

            // skill_pointの加算
            // チェイン伸びていない場合
            if (m_pBattleWork.tutorial_type == QuestBattleWork.TUTORIAL_TYPE.SCENE_2)
            {
                // In tutorial scene 2 points are tripled, and a single-marker chain also adds 2
                // fever points.
                m_pHudMng.AddSkillPoint(this.link_color, (add_point * 3));
                if (link_num == 1)
                {
                    this.m_pFeverGauge.AddFeverPoint(2);
                }
            }
            else if (m_pPlayerAtkStepMng.ChainNum <= 0)
            {
                m_pHudMng.AddSkillPoint(this.link_color, add_point);
            }
            else
            {
                // チェイン伸びている時の処理
                int plus_chain = (int)(Mathf.Floor(m_pPlayerAtkStepMng.ChainNum / 3)) + 1;
                // Chain bonus is ChainNum / 3 + 1, capped at 3; ChainNum 4 gives 2, so 3 markers
                // earn 5 + 2 = 7 for each color.
                add_point += Mathf.Clamp(plus_chain, 0, 3);

                // With a chain running, every color gets the points instead of only link_color.
                m_pHudMng.AddSkillPoint(TargetMark.COLOR.RED, add_point);
                m_pHudMng.AddSkillPoint(TargetMark.COLOR.BLUE, add_point);
                m_pHudMng.AddSkillPoint(TargetMark.COLOR.GREEN, add_point);
            }

            if (link_num > 1 && enemy != null)
            {
                EnemyShipControl control = enemy.GetComponent<EnemyShipControl>();
                if ((control != null) &&
                    (control.IsDead() == false) &&
                    (m_pPlayerAtkStepMng.PlayerAttackTime >= 0.1f))
                {
                    // Example: 3 markers with ChainNum 2 add 3 * 3 + 2 = 11; this needs a live
                    // ship and PlayerAttackTime of at least 0.1.
                    m_pFeverGauge.AddFeverPoint((link_num * link_num) + m_pPlayerAtkStepMng.ChainNum);
                }
            }

            // スキル301でランク3以上のLINEを引いたら10ロックオンできる
            this.m_pPartsSkillMng.Category301(this.obj_list.Count);
        }

        // TargetMarkの破棄はDestroyTargetMarkで行わないと
        // クイックやスキルOFFしたときに無敵のりなくなっちゃうバグが起きる

        for (int i = 0; i < link_num; i++)
        {
            // CloseTarget tolerates destroyed entries.
            this.CloseTarget(this.obj_list[i]);
        }

        this.obj_list.Clear();
        // From here the manager is back in the no-link state, and Update will call CheckLinkStart
        // next frame.
        this.link_color = TargetMark.COLOR.MAX;

        this.link_group = -1;
        this.SetEnableTouchMarker(-1, true);

        SetNonActiveLinkObject();

        if (enemy != null)
        {
            // 倒されていれば消す
            EnemyShipAiBase enemy_ai = enemy.GetComponent<EnemyShipAiBase>();
            if ((enemy_ai.ship_marker == null) || 
                (enemy_ai.ship_marker.swipe_count == 0))
            {
                // The group's marks are removed when the ship has no marker or no swipes left;
                // CalcChainNum(false) is skipped when it already ran with true above.
                this.m_pTargetMargMng.DestroyTargetMark(group);
                if (!IsZero)
                    this.m_pPlayerAtkStepMng.CalcChainNum(IsZero);
            }
        }
    }

    /*
     *  linkしてるマーカーの数
     */
    public int GetLinkNum()
    {
        return this.obj_list.Count;
    }

    // ターン切り替わるときのリセット（消さないとバグるのよ
    public void ResetLink()
    {
        // Clears the chain without an attack, effects or points, closing each linked marker.
        this.link_color = TargetMark.COLOR.MAX;

        this.link_group = -1;
        this.SetEnableTouchMarker(-1, true);

        int num = this.obj_list.Count;
        for (int i = 0; i < num; i++)
        {
            this.CloseTarget(this.obj_list[i]);
        }

        this.obj_list.Clear();
        SetNonActiveLinkObject();
    }

    void CloseTarget(GameObject go)
    {
        // Null entries and objects without TargetMark are skipped.
        TargetMark mark = go != null ? go.GetComponent<TargetMark>() : null;
        if (mark)
        {
            mark.Close(TargetMark.CLOSE_TYPE.TOUCH);
        }
    }

    // チュートリアルでしかつかひんわ
    public void SetLowestLinkNum(int num)
    {
        // Read by Update when a chain is released.
        lowest_link_num = num;
    }

    public void SetLowestDamageLinkNum(int num)
    {
        // Read by Unlink before calling AttackEnemy.
        lowest_damage_link_num = num;
    }
}
