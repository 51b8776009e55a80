/*
 * Flies a reward ball from a start point to a treasure box counter on the HUD, then plays a flash
 * and adds box_num to that counter. Init must run before Start, because Start reads the box type,
 * start position and chain flag to pick prefabs and work out 2D positions. Start also works out
 * the travel time and a sideways curve. Update then steps from moving the ball each frame, to
 * crediting reward_point and showing the flash, to removing itself once the flash animation stops.
 */
using UnityEngine;

public class ItemGetEffect : MonoBehaviour
{
	public enum BoxType {
		WOOD,
		SILVER,
		GOLD
	};
	
	BoxType box_type;
    int box_num;
	GameObject effect_obj;
	GameObject flash_obj;
	Vector3 start_pos_2d;
	Vector3 end_pos_2d;
	STEP step = STEP.INIT;

	bool m_bIsChain = false;
	Vector3 m_vStartPos;
	
	enum STEP {
		INIT,
		UPDATE_MOVE_BALL,
		UPDATE_FLASH,
		END
	};

	float VELOCITY = 400f;
	float accel = 800;

	float timer;
	Vector3 base_pos_2d;
	Vector3 vel;
	Vector3 end_dir;
	float arrival_time;
	
	float OFFSET_VELOCITY = 800f;
	Vector3 offset_velocity;
	Vector3 offset_accel;

	EffectManager m_pEffectMng;
	QuestCameraManager m_pCameraMng;
	QuestBattleManager m_pBattleMng;
	TreasureBox m_pTreasureBox;
	SoundManager m_pSoundMng;
	
	/// <summary>
	/// Only stores values; all setup waits for Start, which reads them.
	/// </summary>
	public void Init( BoxType box_type, int box_num, Vector3 start_pos, bool isChain = false )
	{
		this.box_type = box_type;
        this.box_num = box_num;
		m_bIsChain = isChain;
		m_vStartPos = start_pos;
	}

	//2次方程式のxを求める 
	private float CalcArrivalTime(float a, float b, float c)
	{
		// Returns the larger root of a*x*x + b*x + c = 0, or 0 when the discriminant is not
		// positive. With a = 400, b = 400 and c = -800 this gives x*x + x - 2 = 0, so x = 1
		// second.
		float x=0, D;
		
		D = b*b-4*a*c;
		if (D>0) {
			float x1 = (-b+Mathf.Sqrt(D))/(2*a);
			float x2 = (-b-Mathf.Sqrt(D))/(2*a);
			
			if (x1 > x2) {
				x = x1;
			}
			else {
				x = x2;
			}
		}
		
		return x;
	}
	
	// Use this for initialization
	void Start () {
		m_pEffectMng	= EffectManager.Instance;
		m_pCameraMng	= QuestCameraManager.Instance;
		m_pBattleMng	= QuestBattleManager.Instance;
		m_pTreasureBox	= TreasureBox.Instance;

		//create the coins
		GameObject prf;
		// WOOD uses loop prefab 00; SILVER and GOLD share prefab 01.
		if( box_type == BoxType.WOOD )
		{
			prf = m_pEffectMng.prf_get_item00loop;
		}
		else
		{
			prf = m_pEffectMng.prf_get_item01loop;
		}
		effect_obj = GameObject.Instantiate(prf) as GameObject;
		effect_obj.transform.position = m_vStartPos;
		effect_obj.transform.parent = m_pBattleMng.stage.transform;


		GameObject ui_root = m_pCameraMng.ui_root.gameObject;

		Vector3 ui_root_pos = ui_root.transform.position;
		Vector3 ui_root_scale = ui_root.transform.localScale;

		float adjust = NguiSetting.GetAdjustScreen().y;

		//get the different between two different positions in 2D ui
		start_pos_2d = m_pCameraMng.WorldToScreenPoint(m_vStartPos);
		// For a chain, the start is the HUD chain icon instead of the projected world point. It is
		// converted to root-local units, the same way as the end position below.
		if (m_bIsChain)
		{
			// チェインのポジション調整
			Transform tIconBase = HudManager.Instance.anchor_top_left.transform.FindChild("effect_chain(Clone)");
			Vector3 p = tIconBase.transform.position;	// 座標補正

			p.x += 1.0f;								// 歯車の位置

			start_pos_2d = p - ui_root_pos;

			start_pos_2d.x = start_pos_2d.x / ui_root_scale.x / adjust;
			start_pos_2d.y = start_pos_2d.y / ui_root_scale.y / adjust;

		}
		// Fixed depth used by every ScreenToWorldPoint call in this component.
		start_pos_2d.z = 3;

		end_pos_2d = new Vector3( 50, 50, 3 );

		//set effect position by start position in 2D.
		Vector3 tA = m_pCameraMng.ScreenToWorldPoint(start_pos_2d);
		effect_obj.transform.position = tA;
		

		GameObject wood = m_pTreasureBox.GetWood();
		GameObject gold = m_pTreasureBox.GetGold();
		// SILVER takes the else branch, so it flies to the gold counter.
		if ( box_type == BoxType.WOOD )
		{
			end_pos_2d = wood.gameObject.transform.position - ui_root_pos;

			SoundManager.PlaySound( "se_1024", true );
		}
		else
		{
			end_pos_2d = gold.gameObject.transform.position - ui_root_pos;

			SoundManager.PlaySound( "se_1025", true );
		}

		end_pos_2d.x = end_pos_2d.x / ui_root_scale.x / adjust;
		end_pos_2d.y = end_pos_2d.y / ui_root_scale.y / adjust;

		end_pos_2d.z = 3;

		base_pos_2d = start_pos_2d;
		
		Vector3 diff = end_pos_2d - base_pos_2d;
		diff.z = 0f;

		end_dir = diff.normalized;
		vel = diff.normalized * VELOCITY;
		vel.z = 0;

		

		
		timer = 0;
		// These terms solve distance = speed*t + 0.5*accel*t*t for the time at which the
		// accelerating ball covers the whole gap.
		float a = 0.5f*accel;
		float b = vel.magnitude;
		float c = -diff.magnitude;
		arrival_time = CalcArrivalTime(a, b, c);
		
		Vector3 v = diff.normalized;
		Vector3 offset_dir = new Vector3(v.y, v.x, 0);
		Vector3 tvec = -start_pos_2d;
		tvec.z = 0;
		tvec.Normalize();
		// Of the two signed swapped-component directions, this keeps the one more aligned with the
		// vector from the start toward the 2D origin.
		if( Vector3.Dot( tvec, new Vector3(v.y, v.x, 0) ) > Vector3.Dot( tvec, new Vector3(-v.y, -v.x, 0) ) ) {
			offset_dir = new Vector3( v.y, v.x, 0 );
		}
		else {
			offset_dir = new Vector3(-v.y, -v.x, 0);
		}
		offset_dir.Normalize();
		offset_velocity = offset_dir * OFFSET_VELOCITY;
		// Setting the acceleration to -2v/T flips the sideways velocity by arrival, so its
		// displacement v*T - v*T is zero. The ball therefore ends its curve back on the straight
		// line.
		offset_accel = -offset_velocity*2/arrival_time;
		
		step = STEP.UPDATE_MOVE_BALL;
	}
	
	// Update is called once per frame
	void Update () {
		switch (step) {
		case STEP.INIT:
			
			break;
			
		case STEP.UPDATE_MOVE_BALL:
			if (UpdateMoveBall()) {
				Destroy(effect_obj);
				effect_obj = null;

				TreasureBox tb = m_pTreasureBox;
				// Silver counts with gold, on whose counter its ball lands.
				if( box_type == BoxType.WOOD )
				{
					// Index 0 counts WOOD and index 2 counts SILVER and GOLD; this code never
					// changes index 1.
					tb.reward_point[0] += box_num;
				}
                else
				{
                    tb.reward_point[2] += box_num;
				}
				GameObject flash_prf = null;
				if( box_type == BoxType.WOOD )
				{
					flash_prf = ResourceLoader.Load<GameObject>( "Effects/ui_effect/prefabs/ui_flash00" );
				}
				else
				{
					flash_prf = ResourceLoader.Load<GameObject>( "Effects/ui_effect/prefabs/ui_flash01" );
				}
				flash_obj = GameObject.Instantiate(flash_prf) as GameObject;

				flash_obj.transform.parent = HudManager.Instance.panel.transform;
				// end_pos_2d is already in HUD-local units, so the flash appears where the ball
				// landed.
				flash_obj.transform.localPosition = end_pos_2d;
				flash_obj.transform.localScale = Vector3.one;
				step = STEP.UPDATE_FLASH;
			}
			break;
			
		case STEP.UPDATE_FLASH:
			Animation anim = flash_obj.GetComponent<Animation>();
			if (! anim.isPlaying) {
				Destroy(flash_obj);
				// Destroying this removes only the component, not its GameObject.
				Destroy(this);
				step = STEP.END;
			}
			break;
			
		case STEP.END:
			
			break;
		}
	}
	
	bool UpdateMoveBall()
	{
		bool endFlag = false;

		timer += Time.deltaTime;
		Vector3 diff = end_pos_2d - base_pos_2d;
		diff.z = 0;

		// Frame steps rarely hit the arrival time exactly, so the ball snaps to the end point once
		// the timer passes it.
		if (timer >= arrival_time) {
			Vector3 vEnd = m_pCameraMng.ScreenToWorldPoint(end_pos_2d);
			effect_obj.transform.position = vEnd;
			endFlag = true;
		}
		else {
			// Per-frame Euler step, with forward acceleration plus the decaying sideways offset.
			vel += end_dir*accel*Time.deltaTime;
			
			offset_velocity += offset_accel*Time.deltaTime;
			base_pos_2d += (vel + offset_velocity)*Time.deltaTime;
			base_pos_2d.z = end_pos_2d.z;

			Vector3 vWork = m_pCameraMng.ScreenToWorldPoint(base_pos_2d);
			effect_obj.transform.position = vWork;

		}

		return endFlag;
	}
}
