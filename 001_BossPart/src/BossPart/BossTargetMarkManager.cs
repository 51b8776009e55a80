/*
 * Owns a pool of 100 target marker objects created at startup and tracks the markers in play.
 * Callers take a marker with Spawn and register it with Add, and markers return themselves through
 * Despawn after Close. Each frame the tracking list is rebuilt to drop inactive or destroyed
 * objects. CheckHitLine tests a swiped screen segment against each live, collider-enabled marker's
 * rectangle in panel-local coordinates and returns the hits ordered farthest from the swipe start
 * first. Group counts and closes act on the tracked list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BossPart
{
public class BossTargetMarkManager : BaseSingleton<BossTargetMarkManager> {
	public GameObject target_mark_panel = null;
	
	private readonly string target_pool_name = "TargetMark";
	private List<GameObject> target_mark_list = new List<GameObject>();
	private PoolManager				m_pPoolManager = null;
	private BossQuestCameraManager	m_pQuestCameraManager = null;
	
	public class Line
	{
		public Vector3 p0;
		public Vector3 p1;
	}
		
	protected override void Awake()
	{
		// 爆撃の時はBossplefabがロードされないので、ここで確認
		GameObject boss_check = GameObject.Find("Initialize");
		
		if (boss_check == null)	return;
		
		var prefab = ResourceLoader.Load<GameObject>("Prefabs/Quest/" + "TargetMark", false, false);
		// The first sprite's atlas material is checked so the pooled copies get their texture set.
		UISprite[] sprites =  prefab.GetComponentsInChildren<UISprite>(true);
		if(sprites.Length > 0) {
			UIAtlas atlas = sprites[0].atlas;
			if(atlas != null) {
				AtlasUtil.CheckAndSetMaterialTexture( atlas.spriteMaterial );
			}
		}
		target_mark_panel = GameObject.Find( UIManager.UIFRAME_PATH + "TargetMarkPanel");
		var effect_root = target_mark_panel.transform.FindChild("TargetMarks").gameObject;
		var list = new List<GameObject>();
		// Markers are pre-instantiated under TargetMarkPanel/TargetMarks as TargetMark000 to
		// TargetMark099, left inactive and registered with the pool under target_pool_name.
		for (int i = 0; i < 100; i++)
		{
			var c = (GameObject)Instantiate(prefab);
			c.name = "TargetMark" + i.ToString ("d3");
			// Setting transform.parent keeps world scale, so the prefab's local scale is saved and
			// restored after reparenting.
			var scale = c.transform.localScale;
			c.transform.parent = effect_root.transform;
			c.transform.localPosition = Vector3.zero;
			c.transform.localScale = scale;
			list.Add(c);
			c.SetActive(false);
		}
		BaseSingleton<PoolManager>.Instance.RegistObject(target_pool_name, list);
		prefab = null;
	}

	private void Start()
	{
		m_pPoolManager = BaseSingleton<PoolManager>.Instance;
		m_pQuestCameraManager = BossQuestCameraManager.Instance;
	}

	public GameObject Spawn()
	{
		// Returns null when the pool has nothing left; the caller must also call Add for the
		// marker to be tracked.
		var go = m_pPoolManager.Spawn(target_pool_name, false);
		if (go == null) return null;
		go.SetActive(true);
		return go;
	}
	
	public void Despawn(GameObject go)
	{
		go.SetActive(false);
		m_pPoolManager.Despawn(target_pool_name, go);
	}

	/// <summary>
	/// Replaces the list instead of editing it, so a list obtained earlier from GetTargetMarkerList
	/// stops receiving changes.
	/// </summary>
	public void UpdateBossTargetMarkList()
	{
		var new_target_mark_list = new List<GameObject>();

		foreach (var tm in target_mark_list)
		{
			if(tm && tm.activeSelf) new_target_mark_list.Add(tm);
		}
		target_mark_list = new_target_mark_list;
	}
	
	private void Update()
	{
		UpdateBossTargetMarkList();
	}

	public void Add(GameObject tm)
	{
		target_mark_list.Add(tm);
	}
	
	/// <summary>
	/// Negative groups count nothing; inactive entries still count until the next Update removes
	/// them.
	/// </summary>
	public int GetBossTargetMarkCount(int group)
	{
		int ret = 0;
		if (group < 0)	return ret;
		
		foreach (var tm in target_mark_list)
		{
			if (tm == null)	continue;
			var btm = tm.GetComponent<BossTargetMark>();
			if (group == btm.group)	ret++;
		}
		
		return ret;
	}
	
	/// <summary>
	/// Close only flags each marker; despawn happens in the markers' own Update on a later frame.
	/// </summary>
	public void DestroyTargetMark()
	{
		foreach (var tm in target_mark_list)
		{
			if (tm == null)	continue;
			var btm = tm.GetComponent<BossTargetMark>();
			if (btm != null)	btm.Close(BossTargetMark.CLOSE_TYPE.NORMAL);
		}
	}
	
	public void DestroyTargetMark(int group)
	{
		if (group < 0)	return;
		
		foreach (var tm in target_mark_list)
		{
			if (tm == null)	continue;
			var btm = tm.GetComponent<BossTargetMark>();
			if (btm != null && group == btm.group)	btm.Close(BossTargetMark.CLOSE_TYPE.NORMAL);
		}
	}

	public List<GameObject> GetTargetMarkerList()
	{
		return target_mark_list;
	}
	
	public int GetActiveMarkerCount()
	{
		int count = 0;
		
		foreach (var marker in target_mark_list)
		{
			if(marker && marker.activeSelf) count++;
		}
		return count;
	}
	
	public List<GameObject> CheckHitLine(Vector3 start_mouse_pos, Vector3 end_mouse_pos)
	{
		var ret = new List<GameObject>();
		foreach (var target_mark in target_mark_list)
		{
			if (target_mark == null)	continue;

			var btm = target_mark.GetComponent<BossTargetMark>();
			if (btm == null || !btm.IsAlive() || !btm.target_main.GetComponent<BoxCollider>().enabled)
				continue;

			var go = btm.target_main;
			var bc = go.GetComponent<BoxCollider>();
			// Rectangle in panel-local coordinates centred at the marker's local position plus the
			// collider centre, with the collider size scaled by the main object's parent scale;
			// size 100 at parent scale 0.7 gives half-width 35.
			var local_pos = btm.target_mark.transform.localPosition;
			var box_vert = new Vector3[4];
			var world_size = bc.size;
			world_size.x *= bc.gameObject.transform.parent.localScale.x;
			world_size.y *= bc.gameObject.transform.parent.localScale.y;
			world_size.z *= bc.gameObject.transform.parent.localScale.z;
			var hlf_x = world_size.x * 0.5f;
			var hlf_y = world_size.y * 0.5f;
			box_vert[0] = local_pos + bc.center;
			box_vert[0].x -= hlf_x;
			box_vert[0].y += hlf_y;
			box_vert[1] = local_pos + bc.center;
			box_vert[1].x += hlf_x;
			box_vert[1].y += hlf_y;
			box_vert[2] = local_pos + bc.center;
			box_vert[2].x += hlf_x;
			box_vert[2].y -= hlf_y;
			box_vert[3] = local_pos + bc.center;
			box_vert[3].x -= hlf_x;
			box_vert[3].y -= hlf_y;
			var start = ConvertMousePos2NguiPos(start_mouse_pos);
			var end = ConvertMousePos2NguiPos(end_mouse_pos);
			// A hit is either endpoint inside the rectangle or the segment crossing any of the
			// four edges; the first passing test adds the marker and skips the rest.
			if (IsInBox(box_vert, start) || IsInBox(box_vert, end))
			{
				ret.Add(target_mark);
				continue;
			}
			var line0 = new Line();
			var line1 = new Line();
			line0.p0 = start;
			line0.p1 = end;
			line1.p0 = box_vert[0];
			line1.p1 = box_vert[1];
			if (IsCrossLine(line0, line1))
			{
				ret.Add(target_mark);
				continue;
			}
			line1.p0 = box_vert[1];
			line1.p1 = box_vert[2];
			if (IsCrossLine(line0, line1))
			{
				ret.Add(target_mark);
				continue;
			}
			line1.p0 = box_vert[2];
			line1.p1 = box_vert[3];
			if (IsCrossLine(line0, line1))
			{
				ret.Add(target_mark);
				continue;
			}
			line1.p0 = box_vert[3];
			line1.p1 = box_vert[0];
			if (IsCrossLine(line0, line1))
			{
				ret.Add(target_mark);
				continue;
			}
		}
		// ngui_st must be set before sorting because the comparator reads it.
		if (ret.Count > 1)
		{
			ngui_st = ConvertMousePos2NguiPos(start_mouse_pos);
			ret.Sort(SortHitObj);
		}
		return ret;
	}
	
	Vector3 ngui_st;
	/// <summary>
	/// Comparator for a descending sort by distance from ngui_st, so the marker farthest from the
	/// swipe start comes first.
	/// </summary>
	private int SortHitObj(GameObject a, GameObject b)
	{
		var btm_a = a.GetComponent<BossTargetMark>();
		var local_pos_a = btm_a.target_mark.transform.localPosition;
		var btm_b = b.GetComponent<BossTargetMark>();
		var local_pos_b = btm_b.target_mark.transform.localPosition;
		if ((local_pos_a - ngui_st).magnitude > (local_pos_b - ngui_st).magnitude) return -1;
		else if ((local_pos_a - ngui_st).magnitude < (local_pos_b - ngui_st).magnitude) return 1;
		return 0;
	}
	
	/// <summary>
	/// Takes box_vert[0] as top-left, [1] as top-right and [2] as bottom-right as built in
	/// CheckHitLine; points on an edge count as inside.
	/// </summary>
	private bool IsInBox(Vector3[] box_vert, Vector3 pos)
	{
		if (box_vert[0].x <= pos.x && pos.x <= box_vert[1].x && box_vert[2].y <= pos.y && pos.y <= box_vert[0].y)	return true;
		return false;
	}

	/// <summary>
	/// Z is zeroed so each cross product has only a z component, giving a point's side relative to
	/// the other segment. A non-positive dot of c0 and c1 means line0's endpoints lie on opposite
	/// sides of line1 or on it; the same holds for c2 and c3. Both together mean the segments touch
	/// or cross. Line is a class, so the callers' objects are changed too.
	/// </summary>
	private bool IsCrossLine(Line line0, Line line1)
	{
		line0.p0.z = 0f;
		line0.p1.z = 0f;
		line1.p0.z = 0f;
		line1.p1.z = 0f;
		var c0 = Vector3.Cross(line1.p0 - line0.p0, line1.p1 - line0.p0);
		var c1 = Vector3.Cross(line1.p0 - line0.p1, line1.p1 - line0.p1);
		var c2 = Vector3.Cross(line0.p0 - line1.p0, line0.p1 - line1.p0);
		var c3 = Vector3.Cross(line0.p0 - line1.p1, line0.p1 - line1.p1);
		if (Vector3.Dot(c0, c1) <= 0f && Vector3.Dot(c2, c3) <= 0f)	return true;
		return false;
	}

	/// <summary>
	/// Maps pixels to a centre-origin space sized by the camera manager's screen size; width 1080,
	/// virtual width 720 and x 810 give 0.25 times 720, which is 180. Z passes through.
	/// </summary>
	private Vector3 ConvertMousePos2NguiPos(Vector3 mouse_pos)
	{
		var vScreenSize = m_pQuestCameraManager.GetScreenSize();
		var ngui_pos = mouse_pos;

		ngui_pos.x = ngui_pos.x / Screen.width - 0.5f;
		ngui_pos.y = ngui_pos.y / Screen.height - 0.5f;
		ngui_pos.x = ngui_pos.x * vScreenSize.x;
		ngui_pos.y = ngui_pos.y * vScreenSize.y;
		return ngui_pos;
	}
};
}
