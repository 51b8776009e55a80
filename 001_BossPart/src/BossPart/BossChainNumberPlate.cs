/*
 * Shows a chain counter on the HUD from a sprite-animation prefab. Init must run before Open,
 * Drop, Count or Close, because it instantiates the prefab under BossHudManager's top-left anchor
 * and finds the three digit sprites. Each of the other calls sets the digits through CreateChain
 * and plays a named animation clip, with a sound for every call except Close.
 */
using UnityEngine;

namespace BossPart
{
	/// <summary>
	/// チェインカウント番号表示クラス.
	/// </summary>
	public class BossChainNumberPlate : MonoBehaviour
	{
		/// <summary>
		/// チェインオブジェクト.
		/// </summary>
		private GameObject chain;

		SoundManager m_pSoundMng;

		UISprite m_pChainCnt01Sprite;
		UISprite m_pChainCnt02Sprite;
		UISprite m_pChainCnt03Sprite;
		
		/// <summary>
		/// Start this instance.
		/// </summary>
		public virtual void Start ()
		{
		}

		/// <summary>
		/// 初期設定.
		/// </summary>
		public void Init ()
		{
			GameObject obj = ResourceLoader.Load<GameObject>("Prefabs/SpriteAnimation/effect_chain",false,false);
			// The instance starts inactive and only Open makes it visible.
			this.chain = (GameObject)GameObject.Instantiate(obj);
			this.chain.SetActive(false);
			chain.transform.parent        = BossHudManager.Instance.anchor_top_left.gameObject.transform;
			// The instance's world position just after Instantiate is reused as its local offset
			// under the anchor.
			chain.transform.localPosition = chain.transform.position;
			chain.transform.localScale    = Vector3.one;

			//登録されたオブジェクトの解放
			obj = null;

			if(m_pChainCnt01Sprite == null)
			{
				GameObject chain_cnt = chain.transform.FindChild("chain_count/chain_count01").gameObject;
				m_pChainCnt01Sprite = chain_cnt.GetComponent<UISprite>();
			}
			if(m_pChainCnt02Sprite == null)
			{
				GameObject chain_cnt = chain.transform.FindChild("chain_count/chain_count02").gameObject;
				m_pChainCnt02Sprite = chain_cnt.GetComponent<UISprite>();
			}
			if(m_pChainCnt03Sprite == null)
			{
				GameObject chain_cnt = chain.transform.FindChild("chain_count/chain_count03").gameObject;
				m_pChainCnt03Sprite = chain_cnt.GetComponent<UISprite>();
			}
		}
		
		/// <summary>
		/// Update this instance.
		/// </summary>
		public virtual void Update ()
		{
		}

		/// <summary>
		/// チェインが開くときに呼ぶ.
		/// </summary>
		public void Open()
		{
			CreateChain(1);
			//作成した時に非アクティブにしていたオブジェクトをここでアクティブに変更
			chain.SetActive(true);
			// The prefab root needs an Animation component with clips named chain_open,
			// chain_drop, chain_count and chain_close.
			this.chain.GetComponent<Animation>().Play("chain_open");
			// SE再生.
			SoundManager.PlaySound("se_1039", true);
		}

		/// <summary>
		/// チェインが落ちるときに呼ぶ.
		/// </summary>
		public void Drop(int chain_num)
		{
			CreateChain(chain_num);
			this.chain.GetComponent<Animation>().Play("chain_drop");
			// SE再生.
			SoundManager.PlaySound("se_1039", true);
		}

		/// <summary>
		/// チェインがカウントアップするときに呼ぶ.
		/// </summary>
		/// <param name="chain_num">チェイン数.</param>
		public void Count(int chain_num)
		{
			CreateChain(chain_num);
			this.chain.GetComponent<Animation>().Play("chain_count");
			// SE再生.
			SoundManager.PlaySound("se_1039", true);
		}

		/// <summary>
		/// チェインが閉じるときに呼ぶ.
		/// </summary>
		public void Close()
		{
			// Close only plays the animation and leaves the digits as they were.
			this.chain.GetComponent<Animation>().Play("chain_close");
		}

		/// <summary>
		/// チェインの生成.
		/// </summary>
		/// <param name="chain_num">チェイン数.</param>
		private void CreateChain(int chain_num)
		{
			// The digit count picks which sprites show: sprite 01 holds the ones, 02 the tens and
			// 03 the hundreds. Multiples of 10 use the special set for every digit, so 120 gives
			// num_chain_special_0, num_chain_special_2 and num_chain_special_1.
			int keta = chain_num.ToString().Length;
			string special_chain = chain_num % 10 == 0 ? "special_" : string.Empty;
			switch(keta)
			{
			case 1:
				m_pChainCnt03Sprite.enabled = false;
				m_pChainCnt03Sprite.alpha = 0;
				m_pChainCnt02Sprite.enabled = false;
				m_pChainCnt02Sprite.alpha = 0;
				m_pChainCnt01Sprite.spriteName = "num_chain_" + special_chain + (chain_num%10);
				break;
			case 2:
				m_pChainCnt03Sprite.enabled = false;
				m_pChainCnt03Sprite.alpha = 0;
				m_pChainCnt02Sprite.enabled = true;
				m_pChainCnt02Sprite.alpha = 1;
				m_pChainCnt01Sprite.spriteName = "num_chain_" + special_chain + (chain_num%10);
				m_pChainCnt02Sprite.spriteName = "num_chain_" + special_chain + ((chain_num/10)%10);
				break;
			case 3:
				m_pChainCnt03Sprite.enabled = true;
				m_pChainCnt03Sprite.alpha = 1;
				m_pChainCnt02Sprite.enabled = true;
				m_pChainCnt02Sprite.alpha = 1;
				m_pChainCnt01Sprite.spriteName = "num_chain_" + special_chain + (chain_num%10);
				m_pChainCnt02Sprite.spriteName = "num_chain_" + special_chain + ((chain_num/10)%10);
				m_pChainCnt03Sprite.spriteName = "num_chain_" + special_chain + ((chain_num/100)%10);
				break;
			// Four or more digits fall through with no change, leaving the previous number shown.
			default:
				break;
			}
		}
	}
}
