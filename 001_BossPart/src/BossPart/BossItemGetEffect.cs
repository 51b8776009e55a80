/*
 * Animates a treasure-box pickup. A looping effect flies in screen space from the drop point, or
 * from the chain effect, to the wood or gold counter, bending sideways on the way. On arrival the
 * box count is added to the treasure box's reward points, a flash effect plays on the HUD panel,
 * and the component removes itself when the flash animation stops. Init must be called before
 * Start runs, because Start reads its values to plan the flight. Update advances a step machine
 * from INIT through moving and flashing to END.
 */
using UnityEngine;

namespace BossPart
{
	public class BossItemGetEffect : MonoBehaviour
	{
		public enum BoxType
		{
			WOOD = 0,
			SILVER,
			GOLD
		};

		/// <summary>
		/// Initial speed, acceleration along the path, and starting sideways speed, all in the
		/// scaled screen units the flight uses.
		/// </summary>
		private float VELOCITY = 400.0f;
		private float accel = 800.0f;						// 加速度
		private float OFFSET_VELOCITY =	800.0f;				// 予想値へのオフセット

		private BoxType box_type;							// 箱の種類
		private int box_num;								// 箱の数

		private GameObject effect_obj;						// エフェクトオブジェクト
		private GameObject flash_obj;						// 光エフェクト
		private Vector3 start_pos_2d;						// 初期位置
		private Vector3 end_pos_2d;							// 到達位置
		
		enum STEP
		{
			INIT,
			UPDATE_MOVE_BALL,		// 玉が移動するとこ
			UPDATE_FLASH,			// 花が咲くとこ
			END
		}

		private STEP step = STEP.INIT;

		private bool m_bIsChain;
		private Vector3 m_vStartPos;

		// 移動用
		private float timer;				// 残り時間
		private Vector3 base_pos_2d;		// 基準地
		private Vector3 vel;				// 速度
		private Vector3 end_dir;			// 到達方向
		private float arrival_time;			// 到達予想時間
		private Vector3 offset_velocity;	// オフセット
		private Vector3 offset_accel;		// オフセット加速度

		private BossEffectManager m_pEffectMng;
		private BossQuestCameraManager m_pCameraMng;
		private BossQuestBattleManager m_pBattleMng;
		private TreasureBox m_pTreasureBox;
		private SoundManager m_pSoundMng;

		/// <summary>
		/// Only stores values; Start uses them, so this must run before Start.
		/// </summary>
		public void Init(BoxType box_type, int box_num, Vector3 start_pos, bool isChain = false)
		{
			this.box_type = box_type;
			this.box_num = box_num;
			m_bIsChain = isChain;
			m_vStartPos = start_pos;
		}

		// 到達時間算出
		private float CalcArrivalTime(float a, float b, float c)
		{
			// Returns the larger root of a·t² + b·t + c = 0, or 0 when the discriminant is not
			// positive. For example, Start's a = 400, b = 400 and c = -1200 give t² + t − 3 = 0,
			// so t ≈ 1.30 s.
			float time = 0.0f;
			float dis = b * b - 4.0f * a * c;
			if (dis > 0.0f)
			{
				float t1 = (-b + Mathf.Sqrt(dis)) / (2.0f * a);
				float t2 = (-b - Mathf.Sqrt(dis)) / (2.0f * a);
				if (t1 > t2)
				{
					time = t1;
				}
				else
				{
					time = t2;
				}
			}
			return time;
		}
		void Start()
		{
			m_pEffectMng = BossEffectManager.Instance;
			m_pCameraMng = BossQuestCameraManager.Instance;
			m_pBattleMng = BossQuestBattleManager.Instance;
			m_pTreasureBox = TreasureBox.Instance;

			/**********************************
			 * 移動に係る発射情報
			 * ******************************/
			
			// エフェクトの開始地点に発生させ、親をstageに設定する。
			// エフェクトにも親を指定しなくてはならない。
			GameObject original;
			// WOOD uses the first loop effect; SILVER and GOLD share the second.
			if (box_type == BoxType.WOOD)
			{
				original = m_pEffectMng.prf_get_item00loop;
			}
			else
			{
				original = m_pEffectMng.prf_get_item01loop;
			}
			effect_obj = Instantiate(original) as GameObject;
			effect_obj.transform.position = m_vStartPos;
			effect_obj.transform.parent = m_pBattleMng.stage.transform;
			
			// UIカメラ情報を予め取得しておく。
			var uiRootObj = m_pCameraMng.ui_root.gameObject;
			// The UI root's position and scale turn HUD world positions into the same screen units
			// as start_pos_2d.
			var ui_pos = uiRootObj.transform.position;
			var ui_scal = uiRootObj.transform.localScale;

			// スクリーン座標と3次元空間座標を予め計算しておく
			start_pos_2d = m_pCameraMng.WorldToScreenPoint(m_vStartPos, false);
			// A HUD position becomes screen units by subtracting the UI root position, then
			// dividing by the root scale and by this adjustment factor; the chain start and the
			// end point both use this.
			float fAdjutst = NguiSetting.GetAdjustScreen().y;
			if (m_bIsChain)
			{
				var chain_pos = BossHudManager.Instance.anchor_top_left.transform.FindChild("Chain").FindChild("effect_chain(Clone)").transform.position;
				chain_pos.x += 1.0f;
				start_pos_2d = chain_pos - ui_pos;
				start_pos_2d.x /= ui_scal.x;
				start_pos_2d.x /= fAdjutst;
				start_pos_2d.y /= ui_scal.y;
				start_pos_2d.y /= fAdjutst;
			}
			
			// Fixed depth used when converting screen points back to world positions.
			start_pos_2d.z = 3f;
			end_pos_2d = new Vector3(50, 50, 3);
			var pos = m_pCameraMng.ScreenToWorldPoint(start_pos_2d);
			effect_obj.transform.position = pos;


			var wood = m_pTreasureBox.GetWood();
			var gold = m_pTreasureBox.GetGold();
			// Only WOOD heads to the wood counter; SILVER and GOLD both fly to the gold counter.
			if (box_type == BoxType.WOOD)
			{
				end_pos_2d = wood.gameObject.transform.position - ui_pos;
				SoundManager.PlaySound("se_1024", true);
			}
			else
			{
				end_pos_2d = gold.gameObject.transform.position - ui_pos;
				SoundManager.PlaySound("se_1025", true);
			}
			
			end_pos_2d.x /= ui_scal.x;
			end_pos_2d.x /= fAdjutst;
			end_pos_2d.y /= ui_scal.y;
			end_pos_2d.y /= fAdjutst;
			end_pos_2d.z = 3f;

			base_pos_2d = start_pos_2d;
			Vector3 vec = end_pos_2d - base_pos_2d;
			vec.z = 0f;
			end_dir = vec.normalized;

			vel = vec.normalized * VELOCITY;
			vel.z = 0f;
			timer = 0f;
			// Distance d = v·t + ½accel·t² is solved for the time of arrival along the straight
			// line.
			float a = .5f * accel;
			float b = vel.magnitude;
			float c = -vec.magnitude;
			arrival_time = CalcArrivalTime(a, b, c);

			Vector3 nor = vec.normalized;
			Vector3 offset_nor = new Vector3(nor.y, nor.x, 0f);
			Vector3 base_bc = -start_pos_2d;
			base_bc.z = 0f;
			base_bc.Normalize();
			// Of the two swapped-component directions, it picks the one that points more toward
			// the screen origin as seen from the start point.
			if (Vector3.Dot(base_bc, new Vector3(nor.y, nor.x, 0f)) > Vector3.Dot(base_bc, new Vector3(-nor.y, -nor.x, 0f)))
			{
				offset_nor = new Vector3(nor.y, nor.x, 0f);
			}
			else
			{
				offset_nor = new Vector3(-nor.y, -nor.x, 0f);
			}
			offset_nor.Normalize();

			offset_velocity = offset_nor * OFFSET_VELOCITY;
			// The sideways speed falls from +V to −V over arrival_time, so its net sideways drift
			// is V·T − V·T = 0 and the ball returns to the line as it arrives.
			offset_accel = -offset_velocity * 2.0f / arrival_time;

			step = STEP.UPDATE_MOVE_BALL;
		}
		
		// 真ん中位置まで持って行く
		private bool UpdateMoveBall()
		{
			// Returns true on the frame the flight time has passed.
			bool is_arrive = false;

			// 残り位置
			timer += Time.deltaTime;
			Vector3 remain = end_pos_2d - base_pos_2d;
			remain.z = 0f;


			if (timer >= arrival_time)
			{
				// On arrival the effect snaps exactly to the counter, whatever small error the
				// integration has built up.
				var pos = m_pCameraMng.ScreenToWorldPoint(end_pos_2d);
				effect_obj.transform.position = pos;
				is_arrive = true;
			}
			else
			{
				// 速度を足して行く
				vel += end_dir * accel * Time.deltaTime;
				// Both velocities are integrated in screen space and converted to a world position
				// each frame.
				offset_velocity += offset_accel * Time.deltaTime;
				base_pos_2d += (vel + offset_velocity) * Time.deltaTime;
				base_pos_2d.z = end_pos_2d.z; // zが違うかもしれない
				var pos = m_pCameraMng.ScreenToWorldPoint(base_pos_2d);
				effect_obj.transform.position = pos;
			}

			return is_arrive;
		}

		void Update()
		{
			switch (step)
			{
			case STEP.INIT:
				break;

			case STEP.UPDATE_MOVE_BALL:
				bool is_arrive = UpdateMoveBall();
				// ここでエフェクト初期化に切り替える
				if (is_arrive)
				{
					Destroy(effect_obj);
					effect_obj = null;
					// 到着した時点でボックスの数を増やしておく
					var t = m_pTreasureBox;
					if (box_type == BoxType.WOOD)
					{
						// WOOD adds to slot 0; SILVER counts with GOLD in slot 2, on whose counter
						// its ball lands.
						t.reward_point[0] += box_num;
					}
					else
					{
						t.reward_point[2] += box_num;
					}

					GameObject prf = null;
					if (box_type == BoxType.WOOD)
					{
						prf = ResourceLoader.Load<GameObject>("Effects/ui_effect/prefabs/ui_flash00", true, false);
					}
					else
					{
						prf = ResourceLoader.Load<GameObject>("Effects/ui_effect/prefabs/ui_flash01", true, false);
					}
					
					flash_obj = Instantiate(prf) as GameObject;
					flash_obj.transform.parent = BossHudManager.Instance.panel.transform;
					// end_pos_2d is already in the panel's scaled units, so it serves as the
					// flash's local position.
					flash_obj.transform.localPosition = end_pos_2d;
					flash_obj.transform.localScale = Vector3.one;
					
					step = STEP.UPDATE_FLASH;
					prf = null;
				}
				break;

			case STEP.UPDATE_FLASH:
				var flashAnim = flash_obj.GetComponent<Animation>();
				// The component waits for the flash animation to stop before removing the flash
				// and itself.
				if (!flashAnim.isPlaying)
				{
					Destroy(flash_obj);
					flash_obj = null;
					Destroy(this);
					step = STEP.END;
				}
				break;

			case STEP.END:
				break;
			}
		}

		/// <summary>
		/// Cleans up either effect if the component is destroyed mid-sequence.
		/// </summary>
		void OnDestroy()
		{
			if (effect_obj != null)
			{
				Destroy(effect_obj);
				effect_obj = null;
			}

			if (flash_obj != null)
			{
				Destroy(flash_obj);
				flash_obj = null;
			}
		}
	}
}
