using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MissionBattle;

//=========================================================================================================================//
//=========================================================================================================================//

namespace BossPart
{
    public class BossTouchManager : MonoBehaviour
    {
        //----------------------------------------------------------------------------------------------------//
        //【 定数宣言や、列挙型宣言 】﻿
        //----------------------------------------------------------------------------------------------------//

        //シングルトンインスタンス
        static private BossTouchManager instance = null;

        //リンクボールとリンクラインを置くオブジェクト
        private Element.ELEMENT link_color;         //nowのリンクボール属性
        private int link_group;                     //nowのリンクオブジェクトグループ
        private List<GameObject> obj_list = new List<GameObject>();         //ボールが置いてあるリスト
        private Hashtable check_rankup_ship = new Hashtable();              //味方機リスト（ためるボスゲージ用）

        //リンクボール
        private GameObject prf_link_ball = null;
        private List<GameObject> link_ball_list = new List<GameObject>();
        private GameObject prf_link_line = null;
        private List<GameObject> link_line_list = new List<GameObject>();

        //リンクプレハブ
        private Hashtable ht = new Hashtable();
        private List<Vector3> pos2d_list = new List<Vector3>();
        private List<int> delete_key = new List<int>();
        private List<Element.ELEMENT> color_list = new List<Element.ELEMENT>();

        private int lowest_link_num = 0;
        private int lowest_damage_link_num  = 0;

        bool is_marker_pause = false;

        bool is_touch_enable        = false;
        bool is_touch_unLink        = false;

        private Vector3 prev_mouse_pos;

        //std pointer
        private BossTargetMarkManager   m_pTargetMargMng    = null;
        private BossFeverGauge          m_pFeverGauge       = null;
        private BossQuestBattleManager  m_pBattleMng        = null;
        private SoundManager            m_pSoundMng         = null;
        private BossEffectManager       m_pEffectMng        = null;
        private BossQuestCameraManager  m_pQuestCameraMng   = null;
        private BossHudManager          m_pHudMng           = null;
        private MissionBattleWork       m_pBattleWork       = null;
        private BossPlayerAttackStepManager m_pPlayerAtkStepMng = null;
        private BossPartsSkillManager       m_pPartsSkillMng    = null;
        private BossShipControl             pShipCtl    = null;

        bool isColorEnable = false;

        //----------------------------------------------------------------------------------------------------//
        //【 静的参照 】﻿
        //----------------------------------------------------------------------------------------------------//

        static public BossTouchManager Instance { get { return instance; } }
        public List<GameObject> ObjList { get { return obj_list; } }
        public int LinkGroup { get { return link_group; } }
        public bool IsMarkerPause
        {
            set
            {
                is_marker_pause = value;
                is_touch_enable = !value;
            }
            get { return is_marker_pause; }
        }
        public bool IsTouchEnable
        {
            set
            {
                is_touch_enable = value;
            }
            get { return is_touch_enable; }
        }
        public bool IsTouchUnLInk
        {
            set
            {
                is_touch_unLink = value;
            }
            get { return is_touch_unLink; }
        }

        private Vector3 TouchPoint
        {
            get
            {
                if (MissionAutoManager.IsAutoPlay)
                {
                    return MissionAutoManager.BossTouchPoint;
                }
                return Input.mousePosition;
            }
        }

        private bool IsTouch
        {
            get
            {
                if (MissionAutoManager.IsAutoPlay)
                {
                    return MissionAutoManager.IsTouchScreen;
                }
                if (Input.GetMouseButton(0))
                {
                    return true;
                }
                return false;
            }
        }



        //----------------------------------------------------------------------------------------------------//
        //【 生成・破棄 】﻿
        //----------------------------------------------------------------------------------------------------//

        void Awake()
        {
            instance = this;

            link_color = Element.ELEMENT.MAX;
            link_group = -1;

            //リンクボールロード
            prf_link_ball = ResourceLoader.Load<GameObject>("Prefabs/Quest/LinkBall", false, false);
            prf_link_line = ResourceLoader.Load<GameObject>("Prefabs/Quest/LinkLine", false, false);

            //行き来はは初期化
            is_touch_enable = true;
            is_touch_unLink = true;

        }

        //--------------------------------------------------//
        void Start()
        {
            //ポインタの取得
            m_pTargetMargMng   = BaseSingleton<BossTargetMarkManager>.Instance;
            m_pFeverGauge      = BossFeverGauge.Instance;
            m_pBattleMng       = BossQuestBattleManager.Instance;
            m_pEffectMng       = BossEffectManager.Instance;
            m_pQuestCameraMng  = BossQuestCameraManager.Instance;
            m_pHudMng          = BossHudManager.Instance;
            m_pBattleWork      = BaseSingleton<MissionBattleWork>.Instance;
            m_pPlayerAtkStepMng= BaseSingleton<BossPlayerAttackStepManager>.Instance;
            m_pPartsSkillMng   = BossPartsSkillManager.Instance;

            if(m_pFeverGauge != null)
            {
                m_pFeverGauge.fever_finish_func = OnFinishFever;
            }

            GameObject target_mark_panel = m_pTargetMargMng.target_mark_panel;

            //リンクボール準備
            GameObject link_parts = new GameObject("LinkParts");
            link_parts.transform.parent = target_mark_panel.transform;
            link_parts.transform.localPosition = Vector3.zero;
            link_parts.transform.localScale = Vector3.one;

            //ターゲットマークのサイズ
            int marker_size = 54;

            for (int i = 0; i < 20; i++)
            {
                GameObject go = GameObject.Instantiate(prf_link_ball) as GameObject;
                go.transform.parent        = link_parts.transform;
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale    = Vector3.one;
                UISprite sprite = go.GetComponent<UISprite>();
                sprite.width = marker_size;
                sprite.height = marker_size;
                go.SetActive(false);
                link_ball_list.Add(go);

                go = GameObject.Instantiate(prf_link_line) as GameObject;
                go.transform.parent = link_parts.transform;
                go.transform.localScale = Vector3.one;
                sprite = go.GetComponent<UISprite>();
                sprite.width  = marker_size;
                sprite.height = marker_size;
                go.transform.localPosition = Vector3.zero;
                go.SetActive(false);
                link_line_list.Add(go);
            }

            pShipCtl = m_pBattleMng.player_ship.GetComponent<BossShipControl>();
        }

        //--------------------------------------------------//
        // フィーバー終わったら、ターゲットマークを捨てる
        //--------------------------------------------------//
        void OnFinishFever()
        {
            if( DebugUtils.IsDebug ) DebugUtils.Log("OnFinishFever");
            m_pTargetMargMng.DestroyTargetMark();
        }

        //--------------------------------------------------//
        // リンクボール取得
        //--------------------------------------------------//
        GameObject GetLinkBall(bool active)
        {
            foreach (GameObject ball in link_ball_list)
            {
                if (ball.activeSelf == active)
                {
                    return ball;
                }
            }
            return null;
        }

        //--------------------------------------------------//
        // リンクライン取得
        //--------------------------------------------------//
        GameObject GetLinkLine(bool active)
        {
            foreach (GameObject line in link_line_list)
            {
                if (line.activeSelf == active)
                {
                    return line;
                }
            }
            return null;
        }

        //--------------------------------------------------//
        // リンクボール使用中か
        //--------------------------------------------------//
        public bool CheckActiveLink(Vector3 localPosition)
        {
            foreach (GameObject link in link_ball_list)
            {
                if (link.activeSelf == true)
                {
                    if (link.transform.localPosition.x == localPosition.x
                        && link.transform.localPosition.y == localPosition.y)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        //--------------------------------------------------//
        // リンクオブジェクトアクティブスイッチ
        //--------------------------------------------------//
        public void SetNonActiveLinkObject()
        {
            foreach (GameObject link in link_ball_list)
            {
                link.SetActive(false);
            }
            foreach (GameObject line in link_line_list)
            {
                line.SetActive(false);
            }
        }

        //--------------------------------------------------//
		// リンクが始まっているか
		//--------------------------------------------------//
        private void CheckLinkStart()
        {
            if (IsTouch == true && Input.touchCount <= 1 && is_touch_enable == true)
            {
                Vector3 tpoint = TouchPoint;
                if (prev_mouse_pos.z == float.MinValue)
                {
                    prev_mouse_pos = tpoint;
                }

                List<GameObject> hit_list = m_pTargetMargMng.CheckHitLine(prev_mouse_pos, tpoint);
                if (hit_list.Count > 0)
                {
                    BossTargetMark mark = hit_list[0].GetComponent<BossTargetMark>();
                    Link(mark.target_mark, mark.marker_color);
                    link_group = mark.group;

                    if (m_pFeverGauge.IsFever() || m_pFeverGauge.IsBurst())
                    {
                        Unlink(null);
                    }
                    else
                    {
                        int hit_num = hit_list.Count;
                        for (int i = 1; i < hit_num; ++i)
                        {
                            mark = hit_list[i].GetComponent<BossTargetMark>();

                            if (link_group != mark.group) continue;

                            CheckTouch(mark);
                        }
                    }
                }
            }
        }


        int GetMarkerNum(int group, Element.ELEMENT color)
        {
            Transform trans = m_pBattleMng.stage.transform.FindChild("ShipMarkers");
            if (trans == null)
            {
                return 0;
            }

            GameObject ship_markers = trans.gameObject;
            int marker_num = 0;
            GameObject mark;
            int count = ship_markers.transform.childCount;
            Transform ship_markers_transform = ship_markers.transform;

            for (int i = 0; i < count; ++i)
            {
                mark = ship_markers_transform.GetChild(i).gameObject;

                BossTargetMark mark_tm = mark.GetComponent<BossTargetMark>();
                if (mark_tm.group != group || mark_tm.marker_color == color)
                    continue;

                marker_num++;
            }
            return marker_num;
        }


        public void SetEnableTouchMarker(int group, bool enable)
        {
            List<GameObject> markerlist = m_pTargetMargMng.GetTargetMarkerList();
            foreach (GameObject link in markerlist)
            {
                if (link == null) continue;

                BossTargetMark mark = link.GetComponent<BossTargetMark>();
                if (null != mark)
                {
                    if (mark.group != group)
                        mark.SetTapEnable(enable);                    
                }
            }
        }

        public void SetEnableTouchMarker(Element.ELEMENT color, bool enable)
        {
            isColorEnable = !enable;

            List<GameObject> markerlist = m_pTargetMargMng.GetTargetMarkerList();
            foreach (GameObject link in markerlist)
            {
                if (link == null) continue;

                BossTargetMark mark = link.GetComponent<BossTargetMark>();
                if (null != mark)
                {
                        if (mark.marker_color == color)
                            mark.SetTapEnable(enable);
                }
            }
        }


        void DestroyObstacleTarget()
        {
            Transform trans = m_pBattleMng.stage.transform.FindChild("ShipMarkers");
            if (trans == null)
            {
                return;
            }

            GameObject ship_markers = trans.gameObject;
            GameObject mark;
            ht.Clear();

            int count = ship_markers.transform.childCount;
            Transform ship_markers_transform = ship_markers.transform;
            for (int i = 0; i < count; ++i)
            {
                mark = ship_markers_transform.GetChild(i).gameObject;

                BossTargetMark mark_tm = mark.GetComponent<BossTargetMark>();
                if (mark_tm.marker_color != Element.ELEMENT.BLACK && !ht.Contains(mark_tm.group))
                {
                    ht.Add(mark_tm.group, true);
                }
            }
        }

        bool CheckTouch(BossTargetMark tm)
        {
            // 色が同じだった場合、リンクボールを生成する
            if (tm.marker_color  == link_color 
                && !m_pFeverGauge.IsFever() && !m_pFeverGauge.IsBurst())
            {
                Link(tm.target_mark, tm.marker_color);
                return true;
            }

            // ファイナルなら
            if (tm.ship_obj != null)
            {
                // 行き来は新規の色に移れない
                if (is_touch_unLink == false)
                {
                    link_color = Element.ELEMENT.MAX;
                    link_group = -1;
                    SetEnableTouchMarker(-1, true);
                    obj_list.Clear();
                    SetNonActiveLinkObject();
                    return false;
                }

                if (check_rankup_ship.Contains(link_group))
                {
                    check_rankup_ship.Remove(link_group);
                }
            }

            // 色が違ったらリンクを終了する
            Unlink(null);
            return false;
        }

        void Update()
        {
            int num = obj_list.Count;

            // リンクボールが作られていない
            if (link_color == Element.ELEMENT.MAX)
            {
                CheckLinkStart();
            }
            // リンクボールがもう作られている
            else if (IsTouch == true && Input.touchCount <= 1 && is_touch_enable == true)
            {
                Vector3 tpoint = TouchPoint;

                if(MissionAutoManager.IsAutoPlay)
                {
                    prev_mouse_pos = tpoint;
                }

                List<GameObject> hit_list = m_pTargetMargMng.CheckHitLine(prev_mouse_pos, tpoint);
                num = hit_list.Count;
                if (num > 0)
                {
                    for (int i = 0; i < num; ++i)
                    {
                        BossTargetMark mark = hit_list[i].GetComponent<BossTargetMark>();

                        if (link_group != mark.group) continue;

                        if (CheckTouch(mark) == false)
                        {
                            break;
                        }
                    }
                }

                num = obj_list.Count;
                if (num >= 2)
                {
                    pos2d_list.Clear();
                    for (int i = 0; i < num; ++i)
                    {
                        if (obj_list[i] == null) continue;
                        BossTargetMark mark = obj_list[i].GetComponent<BossTargetMark>();
                        if (mark != null)
                        {
                            Vector3 pos = mark.target_mark.transform.localPosition;
                            pos2d_list.Add(pos);
                        }
                    }
                    num = pos2d_list.Count;
                    for (int i = 0; i < num; ++i)
                    {
                        GameObject ball = link_ball_list[i];
                        ball.SetActive(true);
                        ball.transform.localPosition = pos2d_list[i];
                    }
                    num--;
                    int j = 0;
                    for (int i = 0; i < num; ++i)
                    {
                        j = i + 1;

                        GameObject line = link_line_list[i];
                        line.SetActive(true);
                        line.transform.localPosition = (pos2d_list[j] + pos2d_list[i]) * 0.5f;

                        Vector3 dif = pos2d_list[j] - pos2d_list[i];
                        float leng = dif.magnitude;

                        Vector3 line_scale = new Vector3((leng / 54f), 1f);
                        line.transform.localScale = line_scale;

                        Vector3 from = Vector3.right;
                        Vector3 to = new Vector3(pos2d_list[j].x - pos2d_list[i].x, pos2d_list[j].y - pos2d_list[i].y, 0f);
                        Quaternion q = Quaternion.FromToRotation(from, to);
                        line.transform.localRotation = q;
                    }
                }
            }
            else
            {
                if (num > 0)
                {
                    if (num < lowest_link_num)
                    {
                        link_color = Element.ELEMENT.MAX;
                        link_group = -1;
                        SetEnableTouchMarker(-1, true);
                        obj_list.Clear();
                        SetNonActiveLinkObject();
                        return;
                    }

                    for (int i = 0; i < num; ++i)
                    {
                        if (obj_list[i] == null) continue;
                        BossTargetMark mark = obj_list[i].GetComponent<BossTargetMark>();
                        if (!check_rankup_ship.Contains(link_group)
                            && mark != null)
                        {
                            check_rankup_ship.Add(link_group, mark.ship_obj);
                        }
                    }
                }
                // タッチしなくなったらリンクを終了する
                Unlink(null);
            }

            if (!isColorEnable)
            {
                if (link_group < 0)
                {
                    if (!is_marker_pause)
                    {
                        SetEnableTouchMarker(-1, true);
                    }
                    else
                    {
                        SetEnableTouchMarker(-1, false);
                    }
                }
                else
                {
                    SetEnableTouchMarker(link_group, false);
                }
            }


            DestroyObstacleTarget();

            //　黒ターゲットがなくなっているなら、リンクできない
            delete_key.Clear();
            foreach (int group in check_rankup_ship.Keys)
            {
                GameObject ship = check_rankup_ship[group] as GameObject;
                if (ship == null) continue;

                int count = GetMarkerNum(group, Element.ELEMENT.BLACK);
                if (count == 0)
                {
                    delete_key.Add(group);
                }
            }

            foreach (int group in delete_key)
            {
                check_rankup_ship.Remove(group);
            }

            if (!IsTouch)
            {
                prev_mouse_pos.x = float.MinValue;
                prev_mouse_pos.y = float.MinValue;
                prev_mouse_pos.z = float.MinValue;
            }
            else
            {
                prev_mouse_pos = TouchPoint;
            }
        }


        //--------------------------------------------------//
        //　リンクボム作成
        //--------------------------------------------------//
        public void Link(GameObject go, Element.ELEMENT target_color)
        {
            for (int i = 0, num = obj_list.Count; i < num; ++i)
            {
                if (obj_list[i] == go)
                {
                    return;
                }
            }

            BossTargetMark mark = go.GetComponent<BossTargetMark>();

            bool is_marker_coll = mark.target_main.GetComponent<BoxCollider>().enabled;
            if (is_marker_coll == false)
            {
                return;
            }

            if (mark.IsAlive() == true)
            {
                link_color = target_color;

                // 効果音 
				SoundManager.PlaySound("se_1027" , true);
            }

            bool is_check    = false;

            // フィーバー中
            if (m_pFeverGauge.IsFever() || m_pFeverGauge.IsBurst())
            {
                if (mark.IsAlive() == true)
                {
                    is_check = true;
                }
            }
            else
            {
                if (link_color == target_color && mark.IsAlive() == true)
                {
                    is_check = true;
                }
            }

            if (is_check == true)
            {
                obj_list.Add(go);
                mark.SetLock(true);
                mark.SetTapEnable(false);
            }
            else
            {
                if (check_rankup_ship.Contains(link_group))
                {
                    check_rankup_ship.Remove(link_group);
                }

                Unlink(go);
            }
        }

        //--------------------------------------------------//
        //　リンクボムリリース
        //--------------------------------------------------//
        public void Unlink(GameObject go = null)
        {
            int count = obj_list.Count;

            // 消すターゲットが指定された場合には、そのターゲットがリンク中か確認する
            if (go != null)
            {
                bool is_count = false;
                for (int i = 0; i < count; ++i)
                {
                    if (obj_list[i] == go)
                    {
                        is_count = true;
                        break;
                    }
                }

                if (is_count == false)
                {
                    return;
                }
            }

            GameObject ship_obj = null;

            // 効果音
			SoundManager.PlaySound("se_chain_shot" , true);

            //------------------------------------------------------------//
            // マーカーを消す
            //------------------------------------------------------------//
            int group = -1;
            for (int i = 0; i < count; ++i)
            {
                if (obj_list[i] == null)
                    continue;

                // エフェクト作成
                GameObject effect = m_pEffectMng.CreateTouchEffect();
                if (effect != null)
                {
                    Vector3 pos = m_pQuestCameraMng.ScreenToWorldPoint(obj_list[i].transform.localPosition);
                    effect.transform.position = pos;
                }

                BossTargetMark mark = obj_list[i].GetComponent<BossTargetMark>();
                if (mark != null)
                {
                    group = mark.group;

                    if (ship_obj == null)
                    {
                        ship_obj = mark.ship_obj;
                    }
                }
            }

            //--------------------------------------------------//
            //　ターゲットマークのダメージ・ターゲット撃破処理
            //--------------------------------------------------//
            bool is_destroy = false;
            BossEnemyShipAiBase enemy_ai = null;
            if (!pShipCtl.IsDead())
            {
                if (ship_obj != null)
                {
                    enemy_ai = ship_obj.GetComponent<BossEnemyShipAiBase>();
                }

                if (ship_obj != null)
                {
                    // リンクボールが何個作れたか
                    if (count >= lowest_damage_link_num)
                    {
                        color_list.Clear();
                        for (int i = 0; i < count; ++i)
                        {
                            if (obj_list[i] == null) continue;
                            BossTargetMark mark = obj_list[i].GetComponent<BossTargetMark>();
                            if (mark != null)
                            {
                                color_list.Add(mark.marker_color);
                            }
                        }

                        m_pPlayerAtkStepMng.AttackEnemy(ship_obj, color_list.Count, color_list.ToArray());
                    }
                    if (!m_pFeverGauge.IsFever() && !m_pFeverGauge.IsBurst())
                    {
                        //----------------------------------------------------------//
                        // リンク終了処理
                        //----------------------------------------------------------//
                        enemy_ai.UpdateMarkerRank(obj_list.Count);

                        enemy_ai.DecreaseSwipeCount(1);
                    }
                }

                if ((ship_obj != null) && (enemy_ai != null) && (enemy_ai.ship_marker != null))
                {
                    enemy_ai.ship_marker.vanish_count += obj_list.Count;
                    
                    if (enemy_ai.ship_marker.mark_list.Count <= enemy_ai.ship_marker.vanish_count)
                    {
                        is_destroy = true;
                        m_pPlayerAtkStepMng.CalcChainNum(is_destroy);
                    }

                }

                //----------------------------------------------------------//
                // 状態異常処理
                //----------------------------------------------------------//
                if (count > 0)
                {
                    int add_num = obj_list.Count;

                    //  チュートリアル
                    if (m_pBattleWork.tutorial_type == MissionBattleWork.TUTORIAL_TYPE.SCENE_2 ||
                        m_pBattleWork.tutorial_type == MissionBattleWork.TUTORIAL_TYPE.TRIAL)
                    {
                        m_pHudMng.AddSkillPoint(link_color, add_num * 3);

                        if (count == 1 && !m_pFeverGauge.IsFever() && !m_pFeverGauge.IsBurst())
                        {
                            m_pFeverGauge.AddFeverPoint(2);
                        }
                    }

                    // 連鎖数0
                    if (MissionBattle.MissionBattleManager.Instance.ChainNum <= 0)
                    {
                        m_pHudMng.AddSkillPoint(link_color, add_num);
                    }
                    // 連鎖数が残ったままなら、ボーナス効果
                    else
                    {
                        m_pHudMng.AddSkillPoint(link_color, add_num);

                        if ((MissionBattle.MissionBattleManager.Instance.ChainNum >= 1 &&
                            BossHudManager.Instance.IsAddSkillPoint))
                        {
                            int bonus = (int)Mathf.Floor(MissionBattle.MissionBattleManager.Instance.ChainNum / 3) + 1;
                            
                            add_num += Mathf.Clamp(bonus, 0, 3);

                            MissionBattleManager.Instance.
                            mission_battle_frame_view_controller.AddSkillChainBonus(add_num);
                        }
                    }

                    // フィーバーゲージを増やす
                    if (count > 1 && ship_obj != null)
                    {
                        BossEnemyShipControl enemy_ctrl =  ship_obj.GetComponent<BossEnemyShipControl>();
                        if (enemy_ctrl != null && !enemy_ctrl.IsDead())
                        {
                            var chain_bonus = Mathf.Clamp(MissionBattle.MissionBattleManager.Instance.ChainNum, 0, 10);

                            m_pFeverGauge.AddFeverPoint(count*count + chain_bonus);
                        }
                    }

                    // パーツによる追加効果
                    m_pPartsSkillMng.Category301(obj_list.Count);
                }
            }

            for (int i = 0; i < count; ++i)
            {
                CloseTarget(obj_list[i]);
            }
            obj_list.Clear();

            //--------------------------------------------------//
            // リンク終了処理
            //--------------------------------------------------//
            link_color = Element.ELEMENT.MAX;
            link_group = -1;
            SetEnableTouchMarker(-1, true);
            SetNonActiveLinkObject();

            //--------------------------------------------------//
            if (ship_obj != null)
            {
                BossEnemyShipAiBase enemyAi = ship_obj.GetComponent<BossEnemyShipAiBase>();

                if (enemyAi.ship_marker == null || enemyAi.ship_marker.swipe_count == 0)
                {
                    m_pTargetMargMng.DestroyTargetMark(group);

                    if (is_destroy == false)
                    {
                        m_pPlayerAtkStepMng.CalcChainNum(is_destroy);
                    }
                }
            }
        }

        public int GetLinkNum()
        {
            return obj_list.Count;
        }


        /*****************/
        //  リンクのリセット (ターゲットマークは消さない)
        /*****************/
        public void ResetLink()
        {
            link_color = Element.ELEMENT.MAX;
            link_group = -1;
            SetEnableTouchMarker(-1, true);

            int count = obj_list.Count;

            for (int i = 0; i < count; ++i)
            {
                CloseTarget(obj_list[i]);
            }

            obj_list.Clear();
            SetNonActiveLinkObject();
        }

        void CloseTarget(GameObject go)
        {
            BossTargetMark target_mark = go != null ? go.GetComponent<BossTargetMark>() : null;
            if( target_mark )
            {
                target_mark.Close(BossTargetMark.CLOSE_TYPE.TOUCH);
            }
        }

        public void SetLowestLinkNum(int num)
        {
            lowest_link_num = num;
        }

        public void SetLowestDamageLinkNum(int num)
        {
            lowest_damage_link_num = num;
        }

        void OnDestroy()
        {
            prf_link_ball = null;
            prf_link_line = null;

            instance = null;

        }
    }
}
