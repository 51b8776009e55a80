/*
 * Builds and tracks the group of target markers shown on one enemy ship. Start reads the pattern
 * grid given to Init, spawns one marker per cell around the ship's arrival point through the
 * target mark manager, and stores how many swipes the group needs. Each frame it closes the
 * markers if the ship has died. Once no marker object is still active, it closes the rest and
 * removes itself after wait_for_destroy seconds. Each instance registers with MissionAutoManager
 * for its lifetime.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BossPart {
	public class BossShipMarker : MonoBehaviour
	{
		//敵機の出発点に配置
		public List<GameObject> mark_list = new List<GameObject>();
		private const float marker_size = 75.0f;	// 75以外でやるなら調整ボタン要追加

		public enum FORMATION_TYPE
		{
			LINE_3 = 0,		//Red(A)			1列3行
			LINE_4,		//Red(A)			1列4行
			LINE_5,		//Red(A)			1列5行
			BLOCK_3x2,		//Red(A)			3列2行
			BLOCK_4x2,		//Blue(D)			4列2行
			BLOCK_3x3,		//Blue(D)			3列3行
			BLOCK_5x2,		//Blue(D)			5列2行
			BLOCK_4x3,		//Green(S)			4列3行
			POLYGON_3,		//Green(S)			三角形
			POLYGON_4,		//Green(S)			四角形
			POLYGON_5,		//Green(S)			五角形
			POLYGON_6,		//Red(A),Blue(D)	六角形
			CIRCLE,			//					円状
			SPIRAL,			//					回転
			PATTERN_000,	//アナウス艦隊様専用
			MAX
		};

		private GameObject ship_obj;
		/// <summary>
		/// Shared by all instances: each started marker group gets the next number, which is passed
		/// to its marks.
		/// </summary>
		private static int marker_group = 0;
		/// <summary>
		/// Created once under the stage and reused by later instances.
		/// </summary>
		static GameObject ship_markers = null;

		private int[][] m_pPattern = null;

		private BossEnemyShipControl m_pEnemyShipCtrl = null;
		private BossTouchManager m_pTouchMng = null;
		private List<BossTargetMark> m_pTargetMarkList = new List<BossTargetMark>();

		private BossTargetMarkManager m_pTargetMarkMng = null;
		private BossQuestSkillManager m_pQuestSkillMng = null;

		// 個数・種類はMarkerManagerが決定
		public void Init(GameObject ship_obj, int[][] pattern, int swipe_count) {
			// Init must run before Start, which reads both fields to build the markers.
			this.ship_obj = ship_obj;
			m_pPattern = pattern;
		}


		private Vector3 firstPos2d;
		public int vanish_count = 0;
		[HideInInspector] public float wait_for_destroy = 0.0f;

		GameObject swipe_count_obj;
		UISprite swipe_count_spr;
		public int swipe_count = 2;


		// Use this for initialization
		void Start( ) {
			m_pTouchMng = BossTouchManager.Instance;
			m_pTargetMarkMng = BaseSingleton<BossTargetMarkManager>.Instance;
			m_pQuestSkillMng = BossQuestSkillManager.Instance;

			if(ship_markers == null) {
				GameObject stage = BossQuestBattleManager.Instance.stage;

				ship_markers = new GameObject("ShipMarkers");
				ship_markers.transform.parent = stage.transform;
				// 基準位置は原点に戻す
				ship_markers.transform.position = Vector3.zero;
			}

			m_pEnemyShipCtrl = ship_obj.GetComponent<BossEnemyShipControl>();
			// Markers are laid out around the ship's Arrival_point as it is when Start runs.
			int required_count = CreateMarkerPattern(m_pPattern);

			marker_group++;

			// 必要な個数（スワイプの回数）
			swipe_count = required_count;
		}

		// Update is called once per frame
		void Update( ) {
			// A dead ship closes every mark and flags it dead. If the finger's active link was on
			// one of them, the link is dropped too.
			if( m_pEnemyShipCtrl.IsDead() ) {
				bool isFingure = false;
				foreach(BossTargetMark mark in m_pTargetMarkList) {
					if( m_pTouchMng.CheckActiveLink( mark.target_mark.transform.localPosition ) ){
						isFingure = true;
					}
					mark.Close( BossTargetMark.CLOSE_TYPE.NORMAL );
					mark.isDead = true;
				}
				if( isFingure ){
					m_pTouchMng.SetNonActiveLinkObject();
				}
			}

			// 全部撃破したら消滅する
			bool all_destroyed = true;
			// Destroyed or inactive entries count as cleared, and an empty list counts as all
			// cleared, so ClearAllMarker also leads to this component being removed.
			foreach(GameObject o in mark_list){
				if( o && o.activeSelf ) {
					all_destroyed = false;
					break;
				}
			}
			if(all_destroyed) {
				foreach(BossTargetMark mark in m_pTargetMarkList) {
					mark.Close( BossTargetMark.CLOSE_TYPE.NORMAL );
				}
				// Destroy(this, ...) removes only this component after the delay, not the ship's
				// GameObject.
				Destroy(this, wait_for_destroy);
			}
		}

		private void CreateMaker(Vector3 pos2d, Element.ELEMENT marker_color) {
			GameObject mark_obj = m_pTargetMarkMng.Spawn( );
			if( mark_obj == null ) {
				return;
			}
			BossTargetMark mark = mark_obj.GetComponent<BossTargetMark>();
			mark.Init(this.ship_obj, pos2d, marker_group, marker_color);
			// リストに登録
			mark_list.Add(mark.target_mark);
			m_pTargetMarkList.Add( mark );
			m_pTargetMarkMng.Add( mark_obj );
		}

		private int CreateMarkerPattern(int[][] pattern) {
			return CreateMarkerPattern( m_pEnemyShipCtrl.Arrival_point, pattern );
		}

		//  [0][1][2][3][4][5]
		//3[3]░[D][A][D]░[3]
		//2[S][S][D][D][S][S]
		//1░[S][S][D][S][S]░
		//0░░[D][D][S]░░
		private int CreateMarkerPattern(Vector3 pos2d, int[][] pattern) {
			Vector3 pos;

			float marker_width = marker_size;
			float marker_height = marker_size;
			Vector3 offset = new Vector3();
			Vector3 all = Vector3.zero;

			int[] c_cnt = new int[7];
			int[] c_cnt2 = new int[7];
			// Rows run down the screen and columns to the right, each half a marker apart. With
			// four rows of six and marker_size 75, offset.y is 75*2*0.25 = 37.5 and offset.x is
			// 75*4*0.25 = 75. Rows land at +37.5, 0, -37.5 and -75, and columns run from -75 to
			// +112.5 in 37.5 steps.
			for(int cnt = 0, n = pattern.Length; cnt < n; cnt++) {
				offset.y = marker_height * (n-2) * 0.25f;
				if(offset.y > all.y) {
					all.y = offset.y;
				}
				for(int cnt2 = 0; cnt2 < pattern[cnt].Length; cnt2++) {
					offset.x = marker_width * (pattern[cnt].Length-2) * 0.25f;
					if(offset.x > all.x) {
						all.x = offset.x;
					}
					int cnt3 = pattern[cnt][cnt2];
					if(cnt3 == -1) {
						continue;
					}
					pos = pos2d;
					pos.x = pos2d.x + marker_width * cnt2 * 0.5f - offset.x;
					pos.y = pos2d.y - marker_height * cnt * 0.5f + offset.y;

					Element.ELEMENT element;
					// Codes 0 to 2 give a fixed color, 3 to 6 a random pick from the listed pair
					// or trio, and any other code a black marker.
					switch(cnt3) {
						case 0:
							element = Element.ELEMENT.RED;
							break;
						case 1:
							element = Element.ELEMENT.GREEN;
							break;
						case 2:
							element = Element.ELEMENT.BLUE;
							break;
						case 3:
						{
							Element.ELEMENT[] ee = {Element.ELEMENT.RED, Element.ELEMENT.GREEN};
							element = ee[Random.Range(0, ee.Length)];
							break;
						}
						case 4:
						{
							Element.ELEMENT[] ee = {Element.ELEMENT.GREEN, Element.ELEMENT.BLUE};
							element = ee[Random.Range(0, ee.Length)];
							break;
						}
						case 5:
						{
							Element.ELEMENT[] ee = {Element.ELEMENT.RED, Element.ELEMENT.BLUE};
							element = ee[Random.Range(0, ee.Length)];
							break;
						}
						case 6:
						{
							Element.ELEMENT[] ee = {Element.ELEMENT.RED, Element.ELEMENT.GREEN, Element.ELEMENT.BLUE};
							element = ee[Random.Range(0, ee.Length)];
							break;
						}
						default:
							element = Element.ELEMENT.BLACK;
							break;
					}

					BossQuestSkillManager.ChangeTarget ct = m_pQuestSkillMng.change_target;
					// While the change-target skill has time left, a red, green or blue marker
					// matching from_element takes to_element instead, as long as to_element is
					// also red, green or blue.
					if(ct.time > 0.0f) {
						bool should_change = false;
						switch(ct.from_element) {
							case Element.ELEMENT.RED:
								if(element == Element.ELEMENT.RED) {
									should_change = true;
								}
								break;
							case Element.ELEMENT.GREEN:
								if(element == Element.ELEMENT.GREEN) {
									should_change = true;
								}
								break;
							case Element.ELEMENT.BLUE:
								if(element == Element.ELEMENT.BLUE) {
									should_change = true;
								}
								break;
						}
						if(should_change) {
							switch(ct.to_element) {
								case Element.ELEMENT.RED:
									element = Element.ELEMENT.RED;
									break;
								case Element.ELEMENT.GREEN:
									element = Element.ELEMENT.GREEN;
									break;
								case Element.ELEMENT.BLUE:
									element = Element.ELEMENT.BLUE;
									break;
							}
						}
					}

					CreateMaker(pos, element);
					int element_index = (int)element;
					// c_cnt flags which colors were used and c_cnt2 counts each color's markers,
					// both indexed by the element's integer value.
					c_cnt[element_index] = 1;
					c_cnt2[element_index]++;
				}
			}

			// Distinct colors minus colors seen exactly once equals the number of colors with two
			// or more markers. For example, red, red, green, blue gives 3 - 2 = 1.
			int required_count = 0;
			foreach(int i in c_cnt) {
				if(i != 0) {
					required_count++;
				}
			}
			foreach(int i in c_cnt2) {
				if(i == 1) {
					required_count--;
				}
			}
			return required_count;
		}

		//　　 [0][1][2][3][4][5]
		//3[3]░[D][A][D]░[3]
		//2[S][S][D][D][S][S]
		//1░[S][S][D][S][S]░
		//0░░[D][D][S]░░

		#region FIGURE

		//①
		//三凸（ロータス）
		//Red(A)
		private int CreateMarkerLine(Vector3 pos2d, Element.ELEMENT[] color, int point_num, int obst_num) {
			obst_num = 0;
			Vector3 pos;
			int use_obst_num = 0;

			float marker_width = marker_size;
			// Centers the line on pos2d with points one marker apart: three points give all = 150
			// and x offsets of -75, 0 and 75.
			float all = (point_num - 1) * marker_width;
			for(int cnt = 0; cnt < point_num; cnt++) {
				pos = pos2d;
				pos.x = pos2d.x + (-all * 0.5f + marker_width * cnt);//0[(-)][2][2+(+)]0;
				Element.ELEMENT element = color[Random.Range(0, color.Length)];
				if(use_obst_num < obst_num && (Random.Range(0, 3) == 0)) {
					element = Element.ELEMENT.BLACK;
					use_obst_num++;
				}
				CreateMaker(pos, element);
			}
			return use_obst_num;
		}

		//②
		//長方形固定（ロータス、六芒星、アナウスのサビ）
		//左右対象なら、公式にして、部分的にコードを書くと楽
		//Red(A)
		//①を上に重ねると四角形や六芒星が作れます
		private void CreateMarkerBox(Vector3 pos2d, Element.ELEMENT[] color, int width_num, int height_num, int obst_num) {
			obst_num = 0;
			float marker_height = marker_size;
			// Rows are stacked one marker apart and centered vertically on pos2d, and each row is
			// built as a line.
			float all = (height_num - 1) * marker_height;
			int use_obst_num = 0;
			for(int cnt = 0; cnt < height_num; cnt++) {
				Vector3 pos = pos2d;
				pos.y = pos2d.y + (-all * 0.5f + marker_height * cnt);
				int line_obst_num = 0;
				if(use_obst_num < obst_num) {
					line_obst_num = Random.Range(0, (obst_num - use_obst_num) + 1);
				}
				use_obst_num += CreateMarkerLine(pos, color, width_num, line_obst_num);
			}
		}
		//ロータス
		//③
		//多角形
		//Blue(D)
		private void CreateMarkerPolygon(Vector3 pos2d, Element.ELEMENT[] color, int vert_num, int obst_num) {
			obst_num = 0;
			float distance = 85.0f;
			// Vertices sit 85 units from pos2d, the first straight above it, each next one turned
			// by 360/vert_num degrees toward +x. Four vertices land above, right, below and left.
			float radian_num = 360.0f / vert_num
			;
			int use_obst_num = 0;
			for(int cnt = 0; cnt < vert_num; cnt++) {
				Vector3 pos = pos2d;
				float d = radian_num * cnt;
				float r = d * (Mathf.PI/180.0f);
				pos.x = pos2d.x + distance * Mathf.Sin(r);
				pos.y = pos2d.y + distance * Mathf.Cos(r);
				Element.ELEMENT element = color[Random.Range(0, color.Length)];
				if(use_obst_num < obst_num && Random.Range(0, 3) == 0) {
					element = Element.ELEMENT.BLACK;
					use_obst_num++;
				}
				CreateMaker(pos, element);
			}
		}
		#endregion

		public void ClearAllMarker() {
			foreach(BossTargetMark mark in m_pTargetMarkList) {
				mark.Close( BossTargetMark.CLOSE_TYPE.NORMAL );
			}
			// Clearing mark_list lets the next Update treat the group as cleared and remove this
			// component.
			m_pTargetMarkList.Clear();
			mark_list.Clear();
		}

		/// <summary>
		/// True once no swipes are required, which includes a pattern where no color appears twice.
		/// </summary>
		public bool isUseSwipe() {
			if(swipe_count <= 0) {
				return true;
			}
			return false;
		}

		public int getSwipeCount() {
			return swipe_count;
		}

		private void Awake( )
		{
			// Registered in Awake and removed in OnDestroy, so MissionAutoManager lists a marker
			// only while it exists.
			MissionAutoManager.AddEnemyShipMarker( this );
		}

		private void OnDestroy( )
		{
			MissionAutoManager.RemoveEnemyShipMarker( this );
		}
	}
}
