/*
 * Shows a hit-chain counter built from an effect_chain prefab: up to three digit sprites, each
 * with an effect copy, plus shared text and line effect sprites. Init must run first to create the
 * hidden instance and collect the sprites. CalcChainNum takes one result per hit: a hit raises the
 * count, opening the display at 2 and updating it from 3 up, and a miss closes it and resets the
 * count to zero. CreateChain writes the digits and, from the chain count, sets the effect colour
 * and the overall scale.
 */
using System.Collections.Generic;
using UnityEngine;
namespace MissionBattle.UI
{
	public class MissionBattleChainHandler : MonoBehaviour
	{
		GameObject chain;
		SoundManager m_pSoundMng = null;//サウンドマネージャー
		private int max_digit;//連撃表示する最大桁数
		private int chainNum;
		private List<UISprite> m_pChainCntSpriteList = new List<UISprite>();
		private List<UISprite> m_pChainCntSpriteEffectList = new List<UISprite>();
		private UISprite text_effect;
		private UISprite line_effect;

		//色の変化
		private float[,] rColor = new float[,]{{170f,19f},{19f,24f},{24f,252f},{252f,245f},{245f,245f}};
		private float[,] gColor = new float[,]{{170f,137f},{137f,208f},{208f,167f},{167f,56f},{56f,56f}};
		private float[,] bColor = new float[,]{{170f,228f},{228f,59f},{59f,20f},{20f,56f},{56f,56f}};
		//大きさの変化
		private float[,] sizeRatio = new float[,]{{0.7f,0.84f},{0.85f,0.99f},{1f,1f}};



		public virtual void Start()
		{
		}

		public void Init()
		{
			GameObject Prefab = ResourceLoader.Load<GameObject>("Prefabs/SpriteAnimation/effect_chain", false, false);
			chain = GameObject.Instantiate(Prefab)as GameObject;
			chain.SetActive(false);

			// プレハブの親
			chain.transform.parent = this.gameObject.transform;
			
			// Chain表示位置
			chain.transform.localPosition = chain.transform.position;
			
			// プレハブのサイズ
			chain.transform.localScale = Vector3.one;

			Prefab = null;

			m_pChainCntSpriteList.Clear();
			m_pChainCntSpriteEffectList.Clear();
			
			this.max_digit = 3;

			for(int i=0;i<this.max_digit;i++)
			{
				// Children are named chain_count01, chain_count02 and so on, each with an _effect
				// variant; list index 0 holds the ones digit.
				GameObject main = chain.transform.FindChild("chain_count/chain_count0" + (i+1).ToString()).gameObject;
				GameObject effect_comp = chain.transform.FindChild("chain_count/chain_count0" + (i+1).ToString() + "_effect").gameObject;
				if(!main)
				{
					this.max_digit = i;
					break;
				}
				UISprite comp = main.GetComponent<UISprite>();
				UISprite effect = effect_comp.GetComponent<UISprite>();

				comp.enabled = false;
				effect.enabled = false;
				comp.alpha = 0f;
				effect.alpha = 0f;

				m_pChainCntSpriteList.Add(comp);
				m_pChainCntSpriteEffectList.Add(effect);
			}

			text_effect = chain.transform.FindChild("text_chain_effect").GetComponent<UISprite>();
			line_effect = chain.transform.FindChild("chain_line_effect").GetComponent<UISprite>();
		}

		public void CalcChainNum(bool isChain)
		{
			if(!isChain)
			{
				// A miss closes the display only if a chain was counted, then zeroes the count.
				if(chainNum > 0)
				{
					Close();
				}
				chainNum = 0;
			}
			else
			{
				chainNum++;
				// A single hit shows nothing; the display opens at the second hit in a row and
				// updates on each later hit.
				if(chainNum == 2)
				{
					Open();
				}
				else if(chainNum > 2)
				{
					Count(chainNum);
				}
			}
		}

		private void Open()
		{
			// Hiding every digit first clears digits left over from a longer earlier chain, such
			// as the tens of 15, before the 2 is drawn.
			SetSpriteActive(false);
			CreateChain(2);
			chain.SetActive(true);
			chain.GetComponent<Animation>().Play("chain_open");
			SoundManager.PlaySound("se_1039", true);//サウンド再生
		}
		
		private void Drop(int chain_num)
		{
			CreateChain(chain_num);
			chain.GetComponent<Animation>().Play("chain_drop");
			SoundManager.PlaySound("se_1039", true);//サウンド再生
		}
		
		private void Count(int chain_num)
		{
			CreateChain(chain_num);
			chain.GetComponent<Animation>().Play("chain_count");
			SoundManager.PlaySound("se_1039", true);//サウンド再生
		}
		
		private void Close()
		{
			chain.GetComponent<Animation>().Play ("chain_close");
			if(chain.activeSelf)
			{
				chain.SetActive(false);
			}
		}

		private void SetSpriteActive(bool flg)
		{
			for(int i=0;i<max_digit;i++)
			{
				UISprite main = m_pChainCntSpriteList[i];
				UISprite effect = m_pChainCntSpriteEffectList[i];

				main.enabled = flg;
				effect.enabled = flg;
				main.alpha = flg ? 1f : 0f;
				effect.alpha = flg ? 1f : 0f;
			}
		}

		private void CreateChain(int chain_num)
		{
			int digit = chain_num.ToString().Length;
			// A count with more digits than collected sprites leaves the display unchanged, such
			// as 1000 with three sprites.
			if(digit <= max_digit)
			{
				for(int i = 0; i < digit; i++)
				{
					UISprite main = m_pChainCntSpriteList[i];
					UISprite effect = m_pChainCntSpriteEffectList[i];
					
					main.enabled = true;
					effect.enabled = true;
					main.alpha = 1f;
					effect.alpha = 1f;
					
					// Index i takes the 10^i digit: for 123, i 0 gives 3, i 1 gives 2 and i 2
					// gives 1.
					int digit_value = Mathf.FloorToInt(chain_num/Mathf.Pow(10f,(float)i))% 10;
					main.spriteName = "num_chain_" + digit_value.ToString();
					effect.spriteName = "num_chain_" + digit_value.ToString() + "_effect";
					//色を変える処理
					SetChainColor(effect,chain_num);
					
					//サイズを変える処理
					SetChainSize(chain_num);
				}
			}
		}

		/// <summary>
		/// The parameter holds the chain count, not a digit. The bands are 1–9 over 10 steps, 10–29
		/// and 30–49 over 20, 50–99 over 50, and 100 up at the band's end. For example, 20 falls in
		/// band 1 with ratio 10/20 = 0.5, giving R 21.5, G 172.5 and B 143.5 before dividing by
		/// 255. The same colour goes to the digit's effect sprite and to both shared effect
		/// sprites.
		/// </summary>
		void SetChainColor(UISprite sprite , int digit)
		{
			int max = 0;
			int color_type = 0;
			int count = 0;

			if(1 <= digit && digit < 10)
			{
				max = 10;
				color_type = 0;
				count = digit;
			}
			else if(10 <= digit && digit < 30)
			{
				max = 20;
				color_type = 1;
				count = digit - 10;
			}
			else if(30 <= digit && digit < 50)
			{
				max = 20;
				color_type = 2;
				count = digit - 30;
			}
			else if(50 <= digit && digit < 100)
			{
				max = 50;
				color_type = 3;
				count = digit - 50;
			}
			else
			{
				max = digit;
				color_type = 4;
				count = digit;
			}
			float ratio = (float)count / (float)max;

			float R = Mathf.Lerp(rColor[color_type,0],rColor[color_type,1] , ratio );
			float G = Mathf.Lerp(gColor[color_type,0],gColor[color_type,1] , ratio );
			float B = Mathf.Lerp(bColor[color_type,0],bColor[color_type,1] , ratio );
			sprite.color = new Color(R/255f, G/255f, B/255f);
			text_effect.color = new Color(R/255f, G/255f, B/255f);
			line_effect.color = new Color(R/255f, G/255f, B/255f);
		}

		/// <summary>
		/// The scale bands are 1–49, going from 0.7 toward 0.84 by count/50; 50–99, going from 0.85
		/// toward 0.99; and 100 up, which is 1.0. For example, 25 gives ratio 0.5 and a scale of
		/// 0.77 on all axes of the whole chain object.
		/// </summary>
		void SetChainSize(int digit)
		{
			int max = 0;
			int sizeType = 0;
			int count = 0;
			
			if(1 <= digit && digit < 50)
			{
				max = 50;
				sizeType = 0;
				count = digit;
			}
			else if(50 <= digit && digit < 100)
			{
				max = 50;
				sizeType = 1;
				count = digit - 50;
			}
			else
			{
				max = digit;
				sizeType = 2;
				count = digit;
			}
			float ratio = (float)count / (float)max;
			float size = Mathf.Lerp(sizeRatio[sizeType,0],sizeRatio[sizeType,1],ratio);
			chain.transform.localScale = Vector3.one * size;
		}
	}
}
