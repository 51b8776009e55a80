/*
 * Drives one pooled boss target marker: a tappable main sprite with a spinning coloured ring. The
 * ring's tint follows the marker's element, or switches to fever and burst colours while the
 * shared fever gauge reports those modes. The spawner calls Init to place and colour a recycled
 * instance, and Update then runs a small step machine that spins the ring each frame. After Close,
 * that step machine hands the object back to BossTargetMarkManager for despawn. SetLock and
 * SetTapEnable swap between the ring and a greyed backing sprite, toggling the box collider that
 * the manager's line hit test requires. The fever gauge is cached in Start, so SetLock does
 * nothing before then.
 */
using UnityEngine;

namespace BossPart
{
public class BossTargetMark : MonoBehaviour
{
	private const float target_mark_scale = 0.7f;
	
	public enum CLOSE_TYPE
	{
		NORMAL,
		TOUCH
	}
	
	private enum STEP
	{
		INIT,
		UPDATE,
		CLOSE,
		END
	}
	
	public GameObject ship_obj = null;
	public int group;
	public GameObject target_mark = null;
	public GameObject target_main = null;
	public UISprite target_main_sp = null;
	public UISprite target_main_lightSp = null;
	public GameObject target_ring = null;
	public UISprite target_ringSp = null;
	public UISprite target_ring_lightSp = null;
	public GameObject background = null;
	public Animation target_anim = null;
	
	private bool is_enable = true;
	private bool is_lock = false;
	private bool is_alive = true;
	private STEP step;
	public bool isDead;
	/// <summary>
	/// Ring colour copied from the sprite by the latest SetRingColor call, reapplied each frame
	/// while taps are enabled.
	/// </summary>
	private Color rgbColor;
	/// <summary>
	/// Backing-sprite tint for the current mode; opaque black until SetRingColor or
	/// SetBackgroundColor replaces it with a dark shade.
	/// </summary>
	private Color gray_col = new Color(0f, 0f, 0f, 1.0f);
	private UISprite back_spr;
	private BoxCollider bc;
	
	// カラー設定
	readonly private Color red_gray_col = new Color(0.41568628f, 0.05882353f, 0.21568628f);
	readonly private Color blue_gray_col = new Color(0f, 0.3019608f, 0.5019608f);
	readonly private Color green_gray_col = new Color(0f, 0.39607844f, 0.13333334f);
	readonly private Color red = new Color(1f, 0.4f, 0.6f);
	readonly private Color blue = new Color(0.4f, 1f, 1f);
	readonly private Color green = new Color(0.6f, 0.972549f, 0.7490196f);
	readonly private Color red_shadow = new Color(0.827451f, 0.11764706f, 0.42745098f);
	readonly private Color blue_shadow = new Color(0f, 0.6f, 1f);
	readonly private Color green_shadow = new Color(0f, 0.7921569f, 0.26666668f);
	readonly private Color fever = new Color(1f, 1f, 0.8f);
	readonly private Color fever_shadow = new Color(1f, 1f, 0f, 0f);
	readonly private Color burst = new Color(1f, 0.9254902f, 0.827451f);
	readonly private Color burst_shadow = new Color(0.99607843f, 0.45882353f, 0.19607843f);

	public Element.ELEMENT marker_color { get; private set; }

	private BossFeverGauge m_pFeverGauge;
	/// <summary>
	/// Ring rotation in degrees, kept within (-180, 180] by UpdateNormal.
	/// </summary>
	private float angle;

	private void Awake()
	{
		// The main light sprite doubles as the backing sprite shown when the ring is hidden.
		back_spr = target_main_lightSp;
		bc = target_main.GetComponent<BoxCollider>();
		target_mark.transform.localPosition = Vector3.zero;
		target_mark.transform.localScale = new Vector3(target_mark_scale, target_mark_scale, 1f);
		step = STEP.INIT;
	}

	private void Start()
	{
		m_pFeverGauge = BossFeverGauge.Instance;
	}

	/// <summary>
	/// A recycled marker may still have its ring hidden from an earlier lock, so ring, backing
	/// sprite and collider are restored first; that branch reads the gauge cached in Start. Ring
	/// alpha starts at 0.01 and turns fully opaque on the first UPDATE frame.
	/// </summary>
	public void Init(GameObject ship_obj, Vector3 pos2d, int group, Element.ELEMENT marker_color)
	{
		if(!target_ring.activeSelf ) {
			DebugUtils.Log("init !target_ring.activeSelf " + gameObject.name);
			target_ring.SetActive(true);
			if(m_pFeverGauge.IsFever() || m_pFeverGauge.IsBurst()) {
				back_spr.color = gray_col;
				back_spr.gameObject.SetActive(true);
			} else {
				back_spr.gameObject.SetActive(false);
			}
			bc.enabled = true;
		}
		
		
		is_lock = false;
		is_enable = true;
		is_alive = true;
		isDead = false;
		step = STEP.INIT;
		target_mark.transform.localPosition = pos2d;
		this.ship_obj = ship_obj;
		this.group = group;
		this.marker_color = marker_color;
		SetRingColor(marker_color);
		target_ringSp.alpha = 0.01f;
		target_ring_lightSp.alpha = 0.01f;
		target_main_lightSp.gameObject.SetActive(false);
	}

	/// <summary>
	/// Sets ring colour, ring-light colour and gray_col for the element; an element with no case
	/// leaves all three unchanged but still copies the current ring colour into rgbColor.
	/// </summary>
	private void SetRingColor(Element.ELEMENT marker_color)
	{
		var target_ringSp = this.target_ringSp;
		
		switch (marker_color) {
		case Element.ELEMENT.RED:
			target_ringSp.color = red;
			target_ring_lightSp.color = red_shadow;
			gray_col = red_gray_col;
			break;
		case Element.ELEMENT.BLUE:
			target_ringSp.color = blue;
			target_ring_lightSp.color = blue_shadow;
			gray_col = blue_gray_col;
			break;
		case Element.ELEMENT.GREEN:
			target_ringSp.color = green;
			target_ring_lightSp.color = green_shadow;
			gray_col = green_gray_col;
			break;
		case Element.ELEMENT.BLACK:
			target_ringSp.color = Color.black;
			target_ring_lightSp.color = Color.black;
			gray_col = Color.black;
			break;
		case Element.ELEMENT.FEVER:
			target_ringSp.color = fever;
			target_ring_lightSp.color = fever_shadow;
			gray_col = fever_shadow;
			break;
		case Element.ELEMENT.BURST:
			target_ringSp.color = burst;
			target_ring_lightSp.color = burst_shadow;
			gray_col = burst_shadow;
			break;
		}

		rgbColor = target_ringSp.color;
		
	}
	
	
	/// <summary>
	/// Same element-to-grey mapping as SetRingColor but changes only gray_col, so a locked marker's
	/// hidden ring keeps its colours.
	/// </summary>
	private void SetBackgroundColor(Element.ELEMENT marker_color)
	{
		switch (marker_color) {
		case Element.ELEMENT.RED:
			gray_col = red_gray_col;
			break;
		case Element.ELEMENT.BLUE:
			gray_col = blue_gray_col;
			break;
		case Element.ELEMENT.GREEN:
			gray_col = green_gray_col;
			break;
		case Element.ELEMENT.BLACK:
			gray_col = Color.black;
			break;
		case Element.ELEMENT.FEVER:
			gray_col = fever_shadow;
			break;
		case Element.ELEMENT.BURST:
			gray_col = burst_shadow;
			break;
		}
	}

	/// <summary>
	/// INIT waits one frame before UPDATE; CLOSE despawns once and parks in END so the pooled
	/// object is not returned twice.
	/// </summary>
	private void Update()
	{
		switch (step) {
		case STEP.INIT:
			step = STEP.UPDATE;
			break;
		case STEP.UPDATE:
			UpdateNormal();
			break;
		case STEP.CLOSE:
			BaseSingleton<BossTargetMarkManager>.Instance.Despawn(this.gameObject);
			step = STEP.END;
			break;
		case STEP.END:
			break;
		}
	}

	/// <summary>
	/// Colours are recomputed every frame so the marker switches to fever or burst tint, and back,
	/// as soon as the gauge changes mode.
	/// </summary>
	private void UpdateNormal()
	{
		if(m_pFeverGauge.IsFever()) {
			SetRingColor(Element.ELEMENT.FEVER);
		}
		else if(m_pFeverGauge.IsBurst()) {
			SetRingColor(Element.ELEMENT.BURST);
		}
		else {
			SetRingColor(marker_color);
		}
		var ts = target_ringSp;
		ts.alpha = 1.0f;
		target_ring_lightSp.alpha = 1.0f;
		if (is_enable) {
			// 100 degrees per second normally, 300 during fever or burst; the angle stays frozen
			// while taps are disabled.
			angle += Time.deltaTime * 100;
			if(m_pFeverGauge.IsFever() || m_pFeverGauge.IsBurst()) {
				angle += Time.deltaTime * 200;
			}
			target_main_sp.color = Color.white;
			ts.color = rgbColor;
		} else {
			ts.color = gray_col;
			target_main_sp.color = Color.gray;
		}
		
		// Wraps once per frame: 179 plus 2 gives 181, which becomes -179.
		if (angle > 180f) {
			angle -= 360f;
		}
		
		if (!is_lock) {
			var axis = new Vector3(0, 0, 1);
			var pitch = Quaternion.AngleAxis(angle, axis);
			target_ring.transform.localRotation = pitch;
		}
	}

	/// <summary>
	/// Locking hides the ring, shows the backing sprite in the current mode's grey and disables the
	/// collider so hit tests skip it. Unlocking restores the ring and shows the backing only during
	/// fever or burst. Does nothing before Start or on a dead marker.
	/// </summary>
	public void SetLock(bool locked)
	{
		if(m_pFeverGauge == null || isDead) return;
		if (locked) {
			target_ring.SetActive(false);
			
			back_spr.gameObject.SetActive(true);
			if(m_pFeverGauge.IsFever() ) {
				SetBackgroundColor(Element.ELEMENT.FEVER);
			}
			else if(m_pFeverGauge.IsBurst()) {
				SetBackgroundColor(Element.ELEMENT.BURST);
			}
			else {
				SetBackgroundColor(marker_color);
			}
			back_spr.color = gray_col;
			bc.enabled = false;
		} else {
			target_ring.SetActive(true);
			if(m_pFeverGauge.IsFever() || m_pFeverGauge.IsBurst()) {
				back_spr.color = gray_col;
				back_spr.gameObject.SetActive(true);
			} else {
				back_spr.gameObject.SetActive(false);
			}
			bc.enabled = true;
		}
	}
	
	/// <summary>
	/// Rejection loop: Random.Range with int arguments excludes MAX, so the result is any element
	/// value below MAX except BLACK.
	/// </summary>
	public static Element.ELEMENT GetRandomColor()
	{
		int idx;
		do{
			idx = Random.Range(0, (int)Element.ELEMENT.MAX);
		}
		while( idx == (int)Element.ELEMENT.BLACK);
		return (Element.ELEMENT) idx;
	}

	/// <summary>
	/// The collider is set here directly because SetLock may return early before Start or on a dead
	/// marker.
	/// </summary>
	public void SetTapEnable(bool enable)
	{
		is_enable = enable;
		var bc = target_main.GetComponent<BoxCollider>();
		bc.enabled = enable;
		SetLock(!enable);
	}

	public bool IsTapEnable()
	{
		return is_enable;
	}

	private void PlayAnim(string name)
	{
	}
	
	private void PlayOpen()
	{
		PlayAnim("target_mark_open");
	}
	
	private void PlayTouchClose()
	{
		PlayAnim("target_mark_touch");
	}
	
	private void PlayNormalClose()
	{
		PlayAnim("target_mark_close");
	}
	
	/// <summary>
	/// Repeated calls are ignored once is_alive is false; the actual despawn happens in a later
	/// Update through the CLOSE step.
	/// </summary>
	public void Close(CLOSE_TYPE ct)
	{
		if (!is_alive)	return;
		
		if (ct == CLOSE_TYPE.NORMAL) {
			PlayNormalClose();
		}
		else {
			PlayTouchClose();
		}
		is_alive = false;
		step = STEP.CLOSE;
	}
	
	public bool IsAlive()
	{
		return is_alive;
	}
};
}
