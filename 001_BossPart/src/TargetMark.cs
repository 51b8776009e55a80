/*
 * Drives one on-screen target marker through a small state machine: Init resets it, Update spends
 * one frame in INIT, then spins and recolors the ring in UPDATE. After Close, the marker is
 * despawned through TargetMarkManager on the next Update. During fever the ring and the locked
 * background switch to the fever art. SetLock and SetTapEnable switch between a spinning ring with
 * a tappable box and a locked background with the box disabled.
 */
using UnityEngine;

public class TargetMark : MonoBehaviour
{
	public enum CLOSE_TYPE {
		NORMAL,
		TOUCH,
	}

	public enum COLOR
	{
		RED,
		BLUE,
		GREEN,
		BLACK,
		FEVER,

		MAX,
	}

	enum STEP
	{
		INIT,
		UPDATE,
		CLOSE,
		END
	};

	private const float target_mark_scale = 0.7f;

	private bool		is_enable	= true;
	private bool		is_lock;
	private bool		is_alive	= true;
	public  GameObject	ship_obj;
	public  int			group	= 0;
	/*====================*/
	public GameObject    target_mark;
	public GameObject    target_main;
	public GameObject    target_ring;
	public GameObject    background;
	public Animation     target_anim;
	private UISprite     m_pTargetRingSprite;
	private UISprite     m_pBGSprite;
	private FeverGauge   m_pFeverGauge;
	/*====================*/

	private STEP		step;

	private float		angle;

	public COLOR marker_color { get; private set; }

	void Awake()
	{
		// Resets the position, sets the scale to 0.7 on x and y, and caches the two sprites before
		// Init or any color call uses them.
		target_mark.transform.localPosition	= Vector3.zero;
		target_mark.transform.localScale	= new Vector3(target_mark_scale,target_mark_scale,1.0f);

		//UIを使ってる
		m_pTargetRingSprite = target_ring.GetComponent<UISprite>();
		m_pBGSprite = background.GetComponent<UISprite>();

		step				= STEP.INIT;
	}

	void Start()
	{
		m_pFeverGauge = FeverGauge.Instance;
	}

	/// <summary>
	/// Reusable reset for a spawned mark. SetLock(false) does not read the fever gauge, so Init
	/// works even before Start has cached it.
	/// </summary>
	public void Init( GameObject ship_obj, Vector3 pos2d, int group, COLOR marker_color)
	{
		is_lock		= false;
		is_enable	= true;
		is_alive	= true;
		step		= STEP.INIT;

		target_mark.transform.localPosition	= pos2d;
		this.ship_obj						= ship_obj;
		this.group							= group;
		this.marker_color					= marker_color;

		SetRingColor(marker_color);
		SetLock(false);

		// The ring is almost invisible until the first UPDATE frame sets its alpha back to 1,
		// which is one frame after the INIT step.
		target_ring.GetComponent<UISprite>().alpha = 0.01f;
	}

	private void InitAnims()
	{
		foreach( AnimationState state in target_anim)
		{
			state.time	= 0;
		}
	}

	/// <summary>
	/// Picks the ring sprite by color; any other value, such as MAX, leaves the current sprite in
	/// place.
	/// </summary>
	private void SetRingColor( COLOR marker_color)
	{
		UISprite ring_sprite = m_pTargetRingSprite;
		switch( marker_color)
		{
		case COLOR.RED:
			ring_sprite.spriteName=	"target_hi_1";
		break;
		case COLOR.BLUE:
			ring_sprite.spriteName=	"target_mizu_1";
		break;
		case COLOR.GREEN:
			ring_sprite.spriteName=	"target_kaze_1";
		break;
		case COLOR.BLACK:
			ring_sprite.spriteName=	"target_kage_1";
		break;
		case COLOR.FEVER:
			ring_sprite.spriteName=	"target_fever_1";
		break;
		}
	}

	private void SetBackgroundColor( COLOR marker_color)
	{
		UISprite bg_sprite		= m_pBGSprite;
		switch( marker_color)
		{
		case COLOR.RED:
			bg_sprite.spriteName="target_hi_2";
		break;
		case COLOR.BLUE:
			bg_sprite.spriteName="target_mizu_2";
		break;
		case COLOR.GREEN:
			bg_sprite.spriteName="target_kaze_2";
		break;
		case COLOR.BLACK:
			bg_sprite.spriteName="target_kage_2";
		break;
		case COLOR.FEVER:
			bg_sprite.spriteName="target_fever_2";
		break;
		}
	}

	void Update()
	{
		switch( step)
		{
		case STEP.INIT:
			// INIT lasts exactly one frame.
			step = STEP.UPDATE;
			break;
		case STEP.UPDATE:
			UpdateNormal();
			break;
		case STEP.CLOSE:
			// Despawn happens once; END then ignores further updates until Init resets step.
			BaseSingleton<TargetMarkManager>.Instance.Despawn( this.gameObject);
			step = STEP.END;
			break;
		case STEP.END:
			break;
		}
	}

	void UpdateNormal()
	{
		// The color is reapplied every frame, so the ring follows fever as it starts or ends.
		if( m_pFeverGauge.IsFever())
		{
			SetRingColor(COLOR.FEVER);
		}else{
			SetRingColor(marker_color);
		}

		UISprite ring_sprite	= m_pTargetRingSprite;
		UISprite bg_sprite		= m_pBGSprite;

		ring_sprite.alpha=1.0f;
		if( is_enable == true)
		{
			// Spins at 100°/s, or 300°/s during fever, only while tap is enabled; a disabled mark
			// is tinted gray (100/255) and keeps its angle.
			angle	+= Time.deltaTime * 100.0f;
			if( m_pFeverGauge.IsFever())
			{
				angle	+= Time.deltaTime * 200.0f;
			}
			ring_sprite.color=Color.white;
			bg_sprite.color=Color.white;
		}
		else
		{
			Color target_mark_base_color = new Color32(100, 100, 100, 255);
			ring_sprite.color	= target_mark_base_color;
			bg_sprite.color		= target_mark_base_color;
		}

		// Keeps angle within (-180, 180] as long as it grows by less than 360 per frame; for
		// example, 179 + 3 gives 182, which becomes -178.
		if( angle > 180)
		{
			angle	-= 360;
		}

		// A locked ring keeps its last rotation.
		if( is_lock == false)
		{
			Vector3 vec	= new Vector3( 0, 0, 1);
			Quaternion quart	= Quaternion.AngleAxis( angle, vec);
			target_ring.transform.localRotation	= quart;
		}
	}

	public void SetLock(bool locked)
	{
		UISprite bg_sprite		= m_pBGSprite;
		BoxCollider box			= target_main.GetComponent<BoxCollider>();

		// Locking hides the ring, shows a colored background and disables the tap box.
		if (locked)
		{
			//ターゲットの背景色を変える
			target_ring.SetActive(false);
			//チェイン時は属性に合わなくても間違った属性にならない
			if( m_pFeverGauge.IsFever())
			{
				SetBackgroundColor(COLOR.FEVER);
			}else{
				SetBackgroundColor(marker_color);
			}

			//ターゲット自体のあたり判定を消す
			box.enabled=false;
		}
		else
		{
			//元に戻す
			target_ring.SetActive(true);
			bg_sprite.spriteName="target_main";

			//あたり判定再開
			box.enabled=true;
		}
	}

	public static COLOR GetRandomColor()
	{
		int rand;
		do{
			// Rerolls BLACK, so RED, BLUE, GREEN and FEVER each come out with a 1/4 chance.
			rand	= Random.Range( 0, (int)COLOR.MAX);
		}while(rand == (int)COLOR.BLACK);

		return (COLOR)rand;
	}

	public void SetTapEnable( bool enable)
	{
		is_enable				= enable;

		BoxCollider box			= target_main.GetComponent<BoxCollider>();

		//あたり判定のON/OFF
		box.enabled	= enable;
		// Disabling tap also gives the locked look, and enabling it removes that look; SetLock
		// then sets the box to the same state again.
		SetLock( !enable);
	}

	public bool IsTapEnable()
	{
		return is_enable;
	}

	/*====================================================*/
	/// <summary>
	/// 再生
	/// </summary>
	/// <param name="name">再生するアニメーション名</param>
	private void PlayAnim(string name){
	}
	
	/// <summary>
	/// オープン再生
	/// </summary>
	private void PlayOpen(){
		PlayAnim("target_mark_open");
	}
	
	/// <summary>
	/// クリックを受けた時の再生
	/// </summary>
	private void PlayTouchClose(){
		PlayAnim("target_mark_touch");
	}
	
	/// <summary>
	/// 通常終了
	/// </summary>
	private void PlayNormalClose(){
		PlayAnim("target_mark_close");
	}

	/// <summary>
	/// マークの終了
	/// </summary>
	public void Close( CLOSE_TYPE ct){
		// is_alive makes Close act only once; the actual despawn waits for the next Update in
		// STEP.CLOSE.
		if( is_alive == false)
		{
			// もう死んでるから死なない
			return;
		}

		//終了
		switch( ct){
			case CLOSE_TYPE.NORMAL:
				//通常終了再生
				PlayNormalClose();
				break;
			case CLOSE_TYPE.TOUCH:
				//タッチ終了再生
				PlayTouchClose();
				break;
		}

		is_alive	= false;

		step = STEP.CLOSE;		// 勝手にOFFになると事故る
	}

	public bool IsAlive()
	{
		return is_alive;
	}
}
