/*
 * Builds a pool of 100 target mark UI objects at startup and hands them out and takes them back
 * through the shared PoolManager. It also keeps a list of marks that callers register with Add.
 * Every frame that list is cut down to marks that still exist and are active, so the group counts,
 * group closing and swipe hit tests only see live marks. CheckHitLine converts two mouse positions
 * into NGUI panel coordinates, tests the swipe between them against each alive mark's collider
 * rectangle, and returns the hits ordered farthest-from-swipe-start first. Spawn, Despawn and
 * CheckHitLine rely on Start having cached the pool and camera managers.
 */
using UnityEngine;
using System.Collections.Generic;

public class TargetMarkManager : BaseSingleton<TargetMarkManager>
{
    public GameObject target_mark_panel;

    private PoolManager m_pPoolManager;
    private QuestCameraManager m_pQuestCameraManager;
    private Vector3 ngui_st;
    private List<GameObject> target_mark_list = new List<GameObject>();
    private readonly string target_pool_name = "TargetMark";

    protected override void Awake()
    {
        // Without an object named "Initialize" in the scene, Awake returns early, so no pool is
        // registered under the TargetMark name.
        if (GameObject.Find("Initialize") == null)
        {
            return;
        }

        // The atlas material texture is checked once on the prefab's first UISprite, before any
        // copies are made.
        GameObject prefab = ResourceLoader.Load<GameObject>("Prefabs/Quest/TargetMark", false, false);
        UISprite[] sprites = prefab.GetComponentsInChildren<UISprite>(true);
        if (sprites.Length != 0)
        {
            UIAtlas atlas = sprites[0].atlas;
            if (atlas != null)
            {
                AtlasUtil.CheckAndSetMaterialTexture(atlas.spriteMaterial);
            }
        }

        target_mark_panel = GameObject.Find(UIManager.UIFRAME_PATH + "TargetMarkPanel");
        GameObject marks_root = target_mark_panel.transform.FindChild("TargetMarks").gameObject;

        List<GameObject> pool_objects = new List<GameObject>();
        // 100 marks are created up front; the "d3" format names them TargetMark000 to
        // TargetMark099.
        for (int i = 0; i < 100; i++)
        {
            GameObject mark = Object.Instantiate<GameObject>(prefab);
            mark.name = "TargetMark" + i.ToString("d3");
            // Setting transform.parent keeps world scale, so the local scale is saved first and
            // restored after reparenting under the marks root.
            Vector3 scale = mark.transform.localScale;
            mark.transform.parent = marks_root.transform;
            mark.transform.localPosition = Vector3.zero;
            mark.transform.localScale = scale;
            pool_objects.Add(mark);
            // Pooled marks start hidden; Spawn activates them.
            mark.SetActive(false);
        }
        BaseSingleton<PoolManager>.Instance.RegistObject(target_pool_name, pool_objects);
    }

    private void Start()
    {
        m_pPoolManager = BaseSingleton<PoolManager>.Instance;
        m_pQuestCameraManager = QuestCameraManager.Instance;
    }

    public GameObject Spawn()
    {
        // Spawn does not add the mark to target_mark_list; callers register it with Add.
        GameObject mark = m_pPoolManager.Spawn(target_pool_name, false);
        mark.SetActive(true);
        return mark;
    }

    public void Despawn(GameObject go)
    {
        go.SetActive(false);
        m_pPoolManager.Despawn(target_pool_name, go);
    }

    public void UpdateTargetMarkList()
    {
        // The list is rebuilt rather than edited in place. Unity's bool test on a destroyed object
        // is false, so both destroyed and inactive marks are dropped, and a despawned mark leaves
        // the list on the next frame.
        List<GameObject> active_list = new List<GameObject>();
        foreach (GameObject mark in target_mark_list)
        {
            if (mark && mark.activeSelf)
            {
                active_list.Add(mark);
            }
        }
        target_mark_list = active_list;
    }

    private void Update()
    {
        UpdateTargetMarkList();
    }

    public void Add(GameObject tm)
    {
        // Duplicates are not checked; a mark added twice is counted twice and can appear twice in
        // CheckHitLine's result.
        target_mark_list.Add(tm);
    }

    public int GetTargetMarkCount(int group)
    {
        int count = 0;
        // A negative group always counts as 0.
        if (group < 0)
        {
            return count;
        }

        foreach (GameObject mark in target_mark_list)
        {
            if (mark == null)
            {
                continue;
            }
            TargetMark target_mark = mark.GetComponent<TargetMark>();
            if (group == target_mark.group)
            {
                count++;
            }
        }
        return count;
    }

    public void DestroyTargetMark()
    {
        // Each listed mark is closed with NORMAL, and the list itself is not changed here;
        // Update's pruning removes the marks once they are inactive.
        foreach (GameObject mark in target_mark_list)
        {
            if (mark == null)
            {
                continue;
            }
            TargetMark target_mark = mark.GetComponent<TargetMark>();
            if (target_mark != null)
            {
                target_mark.Close(TargetMark.CLOSE_TYPE.NORMAL);
            }
        }
    }

    public void DestroyTargetMark(int group)
    {
        // A negative group closes nothing.
        if (group < 0)
        {
            return;
        }

        foreach (GameObject mark in target_mark_list)
        {
            if (mark == null)
            {
                continue;
            }
            TargetMark target_mark = mark.GetComponent<TargetMark>();
            if (target_mark != null && group == target_mark.group)
            {
                target_mark.Close(TargetMark.CLOSE_TYPE.NORMAL);
            }
        }
    }

    public List<GameObject> GetTargetMarkerList()
    {
        // This returns the list object itself. The next UpdateTargetMarkList swaps in a new list,
        // so a reference held across frames stops reflecting later Add calls.
        return target_mark_list;
    }

    /// <summary>
    /// Uses the same test as the pruning, so just after Update this equals the list's Count.
    /// </summary>
    public int GetActiveMarkerCount()
    {
        int count = 0;
        foreach (GameObject mark in target_mark_list)
        {
            if (mark && mark.activeSelf)
            {
                count++;
            }
        }
        return count;
    }

    public List<GameObject> CheckHitLine(Vector3 start_mouse_pos, Vector3 end_mouse_pos)
    {
        List<GameObject> hit_list = new List<GameObject>();
        foreach (GameObject mark in target_mark_list)
        {
            if (mark == null)
            {
                continue;
            }
            TargetMark target_mark = mark.GetComponent<TargetMark>();
            if (target_mark == null || !target_mark.IsAlive())
            {
                continue;
            }

            // The size comes from target_main's collider, scaled by its parent's local scale,
            // while the position comes from target_mark. For example, a 100x50 box under a parent
            // scaled by 2 gives half sizes of 100 and 50.
            BoxCollider box = target_mark.target_main.GetComponent<BoxCollider>();
            Vector3 mark_pos = target_mark.target_mark.transform.localPosition;

            Vector3 size = box.size;
            Vector3 parent_scale = box.gameObject.transform.parent.localScale;
            size.x *= parent_scale.x;
            size.y *= parent_scale.y;
            size.z *= parent_scale.z;
            float half_width = size.x * 0.5f;
            float half_height = size.y * 0.5f;

            // corners: top-left, top-right, bottom-right, bottom-left
            Vector3 center = mark_pos + box.center;
            Vector3[] box_vert = new Vector3[4];
            box_vert[0] = center;
            box_vert[0].x -= half_width;
            box_vert[0].y += half_height;
            box_vert[1] = center;
            box_vert[1].x += half_width;
            box_vert[1].y += half_height;
            box_vert[2] = center;
            box_vert[2].x += half_width;
            box_vert[2].y -= half_height;
            box_vert[3] = center;
            box_vert[3].x -= half_width;
            box_vert[3].y -= half_height;

            Vector3 start_pos = ConvertMousePos2NguiPos(start_mouse_pos);
            Vector3 end_pos = ConvertMousePos2NguiPos(end_mouse_pos);

            // An endpoint inside the rectangle counts as a hit. This covers swipes that lie wholly
            // inside the box, which would cross no edge.
            if (IsInBox(box_vert, start_pos) || IsInBox(box_vert, end_pos))
            {
                hit_list.Add(mark);
                continue;
            }

            Line swipe_line = new Line();
            swipe_line.p0 = start_pos;
            swipe_line.p1 = end_pos;
            Line edge = new Line();
            // The modulo pairs the corners into edges 0-1, 1-2, 2-3 and 3-0; the first edge
            // crossed adds the mark once.
            for (int i = 0; i < box_vert.Length; i++)
            {
                edge.p0 = box_vert[i];
                edge.p1 = box_vert[(i + 1) % box_vert.Length];
                if (IsCrossLine(swipe_line, edge))
                {
                    hit_list.Add(mark);
                    break;
                }
            }
        }

        if (hit_list.Count > 1)
        {
            // The sort comparison cannot take an extra argument, so the swipe start is passed to
            // SortHitObj through this field.
            ngui_st = ConvertMousePos2NguiPos(start_mouse_pos);
            hit_list.Sort(SortHitObj);
        }
        return hit_list;
    }

    /// <summary>
    /// Sorts descending by distance from the swipe start. If dist_a is 30 and dist_b is 10, the
    /// result is -1 and a comes first.
    /// </summary>
    private int SortHitObj(GameObject a, GameObject b)
    {
        Vector3 pos_a = a.GetComponent<TargetMark>().target_mark.transform.localPosition;
        Vector3 pos_b = b.GetComponent<TargetMark>().target_mark.transform.localPosition;
        float dist_a = (pos_a - ngui_st).magnitude;
        float dist_b = (pos_b - ngui_st).magnitude;
        if (dist_a > dist_b)
        {
            return -1;
        }
        if (dist_a < dist_b)
        {
            return 1;
        }
        return 0;
    }

    private bool IsInBox(Vector3[] box_vert, Vector3 pos)
    {
        // Corner 0 gives left and top, corner 1 gives right and corner 2 gives bottom. The bounds
        // are inclusive and z is ignored.
        return box_vert[0].x <= pos.x && pos.x <= box_vert[1].x && box_vert[2].y <= pos.y && pos.y <= box_vert[0].y;
    }

    private bool IsCrossLine(Line line0, Line line1)
    {
        // Line is a class, so zeroing z here also changes the caller's swipe and edge objects.
        line0.p0.z = 0f;
        line0.p1.z = 0f;
        line1.p0.z = 0f;
        line1.p1.z = 0f;

        // Each pair of cross products tests whether one segment's endpoints lie on opposite sides
        // of the other segment, and zero counts as touching. For (0,0)-(2,2) against (0,2)-(2,0),
        // cross0.z is -4 and cross1.z is 4, so the dot product is -16 and the first test passes.
        Vector3 cross0 = Vector3.Cross(line1.p0 - line0.p0, line1.p1 - line0.p0);
        Vector3 cross1 = Vector3.Cross(line1.p0 - line0.p1, line1.p1 - line0.p1);
        Vector3 cross2 = Vector3.Cross(line0.p0 - line1.p0, line0.p1 - line1.p0);
        Vector3 cross3 = Vector3.Cross(line0.p0 - line1.p1, line0.p1 - line1.p1);
        return Vector3.Dot(cross0, cross1) <= 0f && Vector3.Dot(cross2, cross3) <= 0f;
    }

    private Vector3 ConvertMousePos2NguiPos(Vector3 mouse_pos)
    {
        Vector2 screen_size = m_pQuestCameraManager.GetScreenSize();
        Vector3 pos = mouse_pos;
        // The mouse position is normalised to -0.5..0.5 around the screen centre and then scaled.
        // With a 1280-wide screen, x 960 becomes 0.25, and with a screen_size.x of 640 that gives
        // 160. z passes through unchanged.
        pos.x = pos.x / Screen.width - 0.5f;
        pos.y = pos.y / Screen.height - 0.5f;
        pos.x = pos.x * screen_size.x;
        pos.y = pos.y * screen_size.y;
        return pos;
    }

    /// <summary>
    /// A plain pair of endpoints; CheckHitLine reuses one instance for all four edges.
    /// </summary>
    public class Line
    {
        public Vector3 p0;
        public Vector3 p1;
    }
}
