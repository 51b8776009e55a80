/*
 * Lays out colored target marks around an enemy ship's on-screen collision center from a grid of
 * color codes, and works out how many one-stroke swipes that layout needs. Init must run before
 * Start, because Start reads the ship's EnemyShipControl and the stored pattern. Start looks up
 * the manager singletons, builds the marks, then advances a group counter shared by all instances.
 * Each frame, Update closes the marks once the ship is dead, and removes this component when no
 * mark object is left active. Every spawned mark is tracked twice: by its GameObject in mark_list
 * and by its TargetMark component in m_pTargetMarkList.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShipMarker : MonoBehaviour {
	/// <summary>
	/// Base spacing in screen units. Pattern cells sit half of this apart, which is 37.5 units.
	/// </summary>
	const float marker_size = 75;
	GameObject ship_obj;
	/// <summary>
	/// Rows of color codes. -1 leaves a cell empty, 0 to 2 pick RED, GREEN or BLUE, 3 to 6 pick at
	/// random from a color pair or from all three, and any other value gives BLACK.
	/// </summary>
	int[][] m_pPattern;

	[HideInInspector]
	public float wait_for_destroy = 0;

	public int vanish_count = 0;
	/// <summary>
	/// Holds the target_mark GameObject of each spawned TargetMark, in the same order as
	/// m_pTargetMarkList.
	/// </summary>
	public List<GameObject> mark_list = new List<GameObject>();
	private List<TargetMark> m_pTargetMarkList = new List<TargetMark>();
    /// <summary>
    /// Replaced in Start by the value CreateMarkerPattern computes; isUseSwipe reports true once it
    /// is zero or below.
    /// </summary>
    public int swipe_count = 2;
	/// <summary>
	/// Static, so the value is shared by every ShipMarker. Marks take the value current during
	/// their owner's Start, and Start then increments it, so each later ship's marks get a new
	/// group.
	/// </summary>
	static int marker_group = 0;
	/// <summary>
	/// Static, so only the first instance to reach Start creates this object under the stage.
	/// </summary>
	static GameObject ship_markers = null;
    private EnemyShipControl m_pEnemyShipCtrl;
    private TouchManager m_pTouchMng;
    private TargetMarkManager m_pTargetMarkMng;
    private QuestCameraManager m_pQuestCameraMng;
    private QuestSkillManager m_pQuestSkillMng;

	void Awake()
	{
	}

	/// <summary>
	/// The swipe_count argument is not stored here. Start recomputes the field from the pattern.
	/// </summary>
	public void Init(GameObject ship_obj, int[][] pattern, int swipe_count)
	{
		this.ship_obj = ship_obj;
		m_pPattern = pattern;
	}

	void Start () {
        m_pTouchMng = TouchManager.Instance;
        m_pTargetMarkMng = TargetMarkManager.Instance;
        m_pQuestCameraMng = QuestCameraManager.Instance;
        m_pQuestSkillMng = QuestSkillManager.Instance;
		if (ship_markers == null) {
			GameObject map_obj = QuestBattleManager.Instance.stage;
			ship_markers = new GameObject ("ShipMarkers");		
			ship_markers.transform.parent = map_obj.transform;
			ship_markers.transform.position = Vector3.zero;
		}
        m_pEnemyShipCtrl = ship_obj.GetComponent<EnemyShipControl>();
        // Marks are built before marker_group is incremented, so all marks of this ship share one
        // group value.
        int swipe_count = CreateMarkerPattern(m_pPattern);
		marker_group++;
        this.swipe_count = swipe_count;
    }
	
	void Update () {
        
        // While the ship is dead, every mark is closed each frame. If any mark's local position
        // has an active link in TouchManager, that link is cleared after the loop.
        if (m_pEnemyShipCtrl.IsDead())
        {
            bool is_excist_active_target = false;
            foreach (var element in m_pTargetMarkList)
            {
                if (m_pTouchMng.CheckActiveLink(element.target_mark.transform.localPosition))
                    is_excist_active_target = true;
                element.Close(TargetMark.CLOSE_TYPE.NORMAL);
            }
            if (is_excist_active_target)
                m_pTouchMng.SetNonActiveLinkObject();
        }

        // is_deleted stays true when mark_list is empty or when every entry is destroyed or
        // inactive. Destroy(this) then removes only this component, not its GameObject.
        bool is_deleted = true;
		foreach (GameObject element in mark_list) {
			if (element && element.activeSelf) {
				is_deleted = false;
				break;
			}
		}
		if (is_deleted) {
			foreach (TargetMark element in m_pTargetMarkList){
				element.Close(TargetMark.CLOSE_TYPE.NORMAL);
			}
			Destroy (this,wait_for_destroy);
		}

	}

	void CreateMaker(Vector3 pos2d, TargetMark.COLOR marker_color)
	{
		// Gets a mark from the manager, initialises it with ship, screen position, group and
		// color, then records it in both lists and registers it with the manager.
		GameObject target_mark_obj = m_pTargetMarkMng.Spawn();
		TargetMark target_mark = target_mark_obj.GetComponent<TargetMark>();
		target_mark.Init(ship_obj, pos2d, marker_group, marker_color);
		mark_list.Add(target_mark.target_mark);
		m_pTargetMarkList.Add(target_mark);
		m_pTargetMarkMng.Add(target_mark_obj);
	}

	void CreateMaker()
	{
		TargetMark.COLOR[] colors = {
			TargetMark.GetRandomColor(),
			TargetMark.GetRandomColor()
		};
	}

    //  指定したパターンでマーカーを生成し、一筆書き回数を返す
    int CreateMarkerPattern(int[][] pattern)
    {
        // The collision center is turned into a screen point, so the whole pattern is laid out in
        // screen space.
        Vector3 world_center = m_pEnemyShipCtrl.GetCollisionCenter();
        Vector3 screen_center = m_pQuestCameraMng.WorldToScreenPoint( world_center, false);
        return CreateMarkerPattern(screen_center, pattern);
    }

    int CreateMarkerPattern(Vector3 pos2d, int[][] pattern)
    {
        Vector3 set_pos;

        //一筆書き回数
        var swipe_count = 0;

        float width_size = marker_size;
        float height_size = marker_size;

        Vector3 offset_pos = default(Vector3);
        Vector3 offset_max = Vector3.zero;

        //パターンに存在する色を保存
        var existColor = new int[5];
        var colorCount = new int[5];

        //パターンの数だけループ
        int pattern_num = pattern.Length;
        for (int y = 0; y < pattern_num; y++)
        {
            // Depends only on the row count. With 3 rows it is 75*1*0.25 = 18.75, so rows land at
            // y offsets +18.75, -18.75 and -56.25.
            offset_pos.y = height_size * (pattern_num - 2) * 0.25f;

            if (offset_pos.y > offset_max.y){
                offset_max.y = offset_pos.y;
            }

            //パターンの中の個数分ループ
            for (int x = 0; x < pattern[y].Length; x++)
            {
                // Depends on the current row's length. For a row of 4 it is 75*2*0.25 = 37.5,
                // which puts the cells at x offsets -37.5, 0, 37.5 and 75.
                offset_pos.x = width_size * (pattern[y].Length - 2) * 0.25f;

                if (offset_pos.x > offset_max.x){
                    offset_max.x = offset_pos.x;
                }


                // パターンの中の数値が-1なら代入中断 現状は何もないところ
                int element_color_type = pattern[y][x];
                if (element_color_type == -1){
                    continue;
                }

                set_pos = pos2d;
                set_pos.x = pos2d.x + width_size * x * 0.5f - offset_pos.x;
                set_pos.y = pos2d.y - height_size * y * 0.5f + offset_pos.y;

                TargetMark.COLOR element_color;
                switch(element_color_type)
                {
                    case 0:
                        element_color = TargetMark.COLOR.RED;
                        break;
                    case 1:
                        element_color = TargetMark.COLOR.GREEN;
                        break;
                    case 2:
                        element_color = TargetMark.COLOR.BLUE;
                        break;
                    case 3:
                        TargetMark.COLOR[] colors_rg =
                        {
                            TargetMark.COLOR.RED,
                            TargetMark.COLOR.GREEN
                        };
                        element_color = colors_rg[Random.Range(0, colors_rg.Length)];
                        break;
                    case 4:
                        TargetMark.COLOR[] colors_gb =
                        {
                            TargetMark.COLOR.GREEN,
                            TargetMark.COLOR.BLUE
                        };
                        element_color = colors_gb[Random.Range(0, colors_gb.Length)];
                        break;
                    case 5:
                        TargetMark.COLOR[] colors_rb =
                        {
                            TargetMark.COLOR.RED,
                            TargetMark.COLOR.BLUE
                        };
                        element_color = colors_rb[Random.Range(0, colors_rb.Length)];
                        break;
                    case 6:
                        TargetMark.COLOR[] colors_rgb =
                        {
                            TargetMark.COLOR.RED,
                            TargetMark.COLOR.GREEN,
                            TargetMark.COLOR.BLUE
                        };
                        element_color = colors_rgb[Random.Range(0, colors_rgb.Length)];
                        break;
                    default:
                        element_color = TargetMark.COLOR.BLACK;
                        break;

                }
                // While the change-target skill has turns left, a mark whose color matches
                // from_element is recolored to to_element. BLACK marks are never matched, and a
                // to_element other than RED, GREEN or BLUE leaves the color as it was.
                QuestSkillManager.ChangeTarget target = m_pQuestSkillMng.change_target;
                if (target.turn > 0)
                {
                    bool is_change = false;
                    switch (target.from_element)
                    {
                        case Element.ELEMENT.RED:
                            if (element_color == TargetMark.COLOR.RED)
                                is_change = true;
                            break;
                        case Element.ELEMENT.GREEN:
                            if (element_color == TargetMark.COLOR.GREEN)
                                is_change = true;
                            break;
                        case Element.ELEMENT.BLUE:
                            if (element_color == TargetMark.COLOR.BLUE)
                                is_change = true;

                            break;
                    }
                    if (is_change)
                    {
                        switch (target.to_element)
                        {
                            case Element.ELEMENT.RED:
                                element_color = TargetMark.COLOR.RED;
                                break;
                            case Element.ELEMENT.GREEN:
                                element_color = TargetMark.COLOR.GREEN;
                                break;
                            case Element.ELEMENT.BLUE:
                                element_color = TargetMark.COLOR.BLUE;
                                break;
                        }
                    }
                }
                CreateMaker(set_pos, element_color);

                // パターンの中に存在した色を保存
                int pattern_color = (int)element_color;
                existColor[pattern_color] = 1;
                colorCount[pattern_color]++;
            }
        }


        //数えた個数からスワイプ回数を計算する。
        foreach(var color in existColor)
        {
            if(color != 0)
            swipe_count++;
        }

        //1個しかない色があればスワイプ回数調整
        foreach(var colorCoutnt in colorCount)
        {
            if(colorCoutnt == 1)
            swipe_count--;
        }

        return swipe_count;

    }

    /// <summary>
    /// Places point_num marks in one horizontal row centered on pos2d, 75 units apart. For 3
    /// points, total_width is 150 and x falls at -75, 0 and +75. Each mark's color is drawn at
    /// random from the given array.
    /// </summary>
    int CreateMarkerLine(Vector3 pos2d, TargetMark.COLOR[] color, int point_num, int obst_num)
	{
		obst_num = 0;
		
		Vector3 set_pos;
		int obst_count = 0;
		float width_size = marker_size;
		float total_width = (point_num-1) * width_size;
		
		for (int i = 0; i < point_num; i++) {
			set_pos = pos2d;
			set_pos.x = pos2d.x + (-total_width * 0.5f + width_size * i);			

			TargetMark.COLOR link_color = color[Random.Range(0, color.Length)];

			if (obst_count < obst_num && Random.Range(0,3) == 0) {
				link_color = TargetMark.COLOR.BLACK;
				obst_count++;
			}

			CreateMaker(set_pos, link_color);
		}
		return obst_count;
	}

	/// <summary>
	/// Stacks height_num rows centered vertically on pos2d, 75 units apart, and builds each row
	/// with CreateMarkerLine.
	/// </summary>
	void CreateMarkerBox(Vector3 pos2d, TargetMark.COLOR[] color, int width_num, int height_num, int obst_num)
	{
		obst_num = 0;
		Vector3 set_pos;
		int obst_count = 0;
		float celss_size = marker_size;
		float total_height = (height_num-1) * celss_size;
		
		for (int i = 0; i < height_num; i++) {						
			set_pos = pos2d;			
			set_pos.y = pos2d.y + (-total_height * 0.5f + celss_size * i);
			int row_obst_num = 0;
			if (obst_count < obst_num) {
				row_obst_num = Random.Range(0, obst_num-obst_count + 1);
			}
			obst_count += CreateMarkerLine(set_pos, color, width_num, row_obst_num);
		}		
	}
	
	/// <summary>
	/// Places vert_num marks on a circle of radius 85. The first mark sits at +y and later ones
	/// move toward +x, so 4 vertices give (0,85), (85,0), (0,-85) and (-85,0). With zero vertices
	/// the loop does not run.
	/// </summary>
	void CreateMarkerPolygon(Vector3 pos2d, TargetMark.COLOR[] color, int vert_num, int obst_num)
	{
		obst_num = 0;
		Vector3 set_pos;
		int obst_count = 0;
		float round_size = 85;
		float angle = 360f / vert_num;		
		for (int i = 0; i <vert_num; i++) {			
			set_pos  = pos2d;
			float total_angle = angle * i;
			float effect_angle = total_angle * Mathf.Deg2Rad;
			set_pos.x = pos2d.x + round_size * Mathf.Sin(effect_angle);
			set_pos.y = pos2d.y + round_size * Mathf.Cos(effect_angle);
		
			TargetMark.COLOR link_color = color[Random.Range(0, color.Length)];
			if (obst_count < obst_num && Random.Range(0,3) == 0) {
				link_color = TargetMark.COLOR.BLACK;
				obst_count++;
			}
			CreateMaker(set_pos, link_color);
		}
	}

	/// <summary>
	/// Closes every mark and empties both lists. The next Update then finds mark_list empty and
	/// destroys this component.
	/// </summary>
	public void ClearAllMarker()
	{
		foreach (TargetMark element in m_pTargetMarkList){
			element.Close(TargetMark.CLOSE_TYPE.NORMAL);
		}
		m_pTargetMarkList.Clear();
		mark_list.Clear();
	}

	/// <summary>
	/// True when no swipes remain.
	/// </summary>
	public bool isUseSwipe(){ if (swipe_count <= 0) return true; return false; }

    public int getSwipeCount() { return swipe_count; }
}
