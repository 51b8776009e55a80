/*
 * Shows an animated chain counter on the HUD as one effect object whose two digit sprites are
 * swapped to show the count. Init must run first, since it creates the object every other method
 * uses. Open shows it with a count of 1, Drop and Count change the digits and play their clips on
 * the already active object, and Close plays the closing clip without hiding it.
 */
using UnityEngine;

/// <summary>
/// チェインナンバープレートクラス.
/// </summary>
public class ChainNumberPlate : MonoBehaviour
{
	/// <summary>
	/// 通常チェイン放置プレートプレファブ.
	/// </summary>
	private GameObject chain;

	// スプライト置換用クラス保持.
	private UISprite m_pChainCnt01Sprite = null;
	private UISprite m_pChainCnt02Sprite = null;

	/// <summary>
	/// 開始処理.
	/// </summary>
	public virtual void Start()
	{
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public void Init()
	{
		//プレハブとしてロード
		GameObject pTestObj = ResourceLoader.Load<GameObject>("Prefabs/SpriteAnimation/effect_chain");
		this.chain = (GameObject)GameObject.Instantiate(pTestObj);

		// コレを付けておかないと表示に不具合起こした．
		this.chain.SetActive(false);
		this.chain.transform.parent = HudManager.Instance.anchor_top_left.transform;
		// After reparenting, position still holds world coordinates, and copying them into
		// localPosition reuses those same numbers relative to the top-left anchor.
		this.chain.transform.localPosition = this.chain.transform.position;

		this.chain.transform.localScale = Vector3.one;
		
		pTestObj = null;
	}



	/// <summary>
	/// 更新処理.
	/// </summary>
	public virtual void Update()
	{

	}

	/// <summary>
	/// オープン.
	/// </summary>
	public void Open()
	{
		int chain_num = 1;
		CreateChain(chain_num);

		// Only Open activates the object; Drop and Count assume it is already visible.
		this.chain.SetActive(true);

		this.chain.GetComponent<Animation>().Play("chain_open");
		
		SoundManager.PlaySound("se_1039", true);
	}

	public void Drop(int chain_num)
	{
		CreateChain(chain_num);
		this.chain.GetComponent<Animation>().Play("chain_drop");
		SoundManager.PlaySound("se_1039", true);
	}

	public void Count(int chain_num)
	{
		CreateChain(chain_num);
		this.chain.GetComponent<Animation>().Play("chain_count");
		SoundManager.PlaySound("se_1039", true);
	}

	public void Close()
	{
		this.chain.GetComponent<Animation>().Play("chain_close");
	}

	private void CreateChain(int chain_num)
	{

		// Each digit sprite is found once by child path and cached; later calls reuse it.
		if(this.m_pChainCnt01Sprite == null)
		{
			GameObject pTargetObj = this.chain.transform.FindChild ("chain_count/chain_count01").gameObject;
			this.m_pChainCnt01Sprite = pTargetObj.GetComponent<UISprite>();
		}

		if(this.m_pChainCnt02Sprite == null)
		{
			GameObject pTargetObj = this.chain.transform.FindChild ("chain_count/chain_count02").gameObject;
			this.m_pChainCnt02Sprite = pTargetObj.GetComponent<UISprite>();
		}
		



		// 1桁目.
		string chain_text = chain_num.ToString();
		int str_length = chain_text.Length;
		// Switches on the number of decimal digits; only lengths 1 and 2 have cases, so any other
		// length leaves the sprites as they were.
		switch(str_length)
		{
			// For 7 the tens sprite is hidden and the ones sprite becomes chain_7; for 23 the tens
			// sprite shows chain_2 and the ones sprite chain_3.
			case 1:
				this.m_pChainCnt02Sprite.enabled = false;	// デフォルトが表示だった場合例の為.
				this.m_pChainCnt02Sprite.alpha = 0.0F;	// デフォルトが表示だった場合例の為.
				this.m_pChainCnt01Sprite.spriteName = "chain_"+(chain_num%10);
				
			break;

			case 2:
				
				this.m_pChainCnt02Sprite.enabled = true;	// デフォルトが表示だった場合例の為.
				this.m_pChainCnt02Sprite.alpha = 1.0F;	// デフォルトが表示だった場合例の為.
				this.m_pChainCnt01Sprite.spriteName = "chain_"+(chain_num%10);
				this.m_pChainCnt02Sprite.spriteName = "chain_"+(chain_num/10);
			break;
		}

	}
}
