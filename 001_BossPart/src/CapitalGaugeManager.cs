/*
 * Drives two capital HP gauges, one for the own guild and one for the rival, along with two status
 * icons, through one scene-wide instance set in Awake. Callers push values through SetMaxHP and
 * SetHP. SetHP clamps the value, sets the sprite fill at once and refreshes the danger effect.
 * Each frame, Update then moves a separate displayed value toward the stored HP and redraws the
 * fill from it. SetMaxHP has to be called before SetHP, because SetHP clamps against the current
 * maximum.
 */
using System;
using UnityEngine;

public class CapitalGaugeManager : MonoBehaviour
{
	public static CapitalGaugeManager instance
	{
		get;
		private set;
	}
	
	public enum CapitalType
	{
		Own,
		Rival,
	}

	private class CapitalGauge
	{
		private CapitalType type;
		private UISprite capitalSprite;
		
		private long hp;
		private long maxHP;
		
		private float displayHP;//表示しているHP
		/// <summary>
		/// SetMaxHP sets this to maxHP / 0.5, so a change across the full gauge animates in about
		/// half a second. For example, maxHP 1000 gives 2000 units per second.
		/// </summary>
		private float animationRate;//単位HPの減算一秒単位

		public CapitalGauge(CapitalType type)
		{
			this.type = type;
			GameObject anchorTopObj = GameObject.Find(UIManager.UIFRAME_PATH + "MainPanel/Anchor Top");
			switch (type)
			{
			case CapitalType.Own:
				capitalSprite = anchorTopObj.transform.FindChild("OwnGuildStatus/Capital Own/Capital Sprite Own").GetComponent<UISprite>();
				break;
			case CapitalType.Rival:
				capitalSprite = anchorTopObj.transform.FindChild("RivalGuildStatus/Capital Rival/Capital Sprite Rival").GetComponent<UISprite>();
				break;
			}
			capitalSprite.fillAmount = 0.0f;
		}
		
		public void Update()
		{
			if (this.displayHP != this.hp)
			{
				this.UpdateCapitalGauge();
			}
		}

		private void UpdateCapitalGauge()
		{
			// Steps displayHP toward hp by deltaTime * animationRate and clamps it if it
			// overshoots. For example, with hp 400, displayHP 1000, rate 2000 and deltaTime 0.1,
			// displayHP drops to 800 on this frame.
			if (this.hp < displayHP)
			{
				displayHP -= Time.deltaTime * animationRate;
				if (displayHP < this.hp)
				{
					displayHP = this.hp;
				}
			}
			
			if (displayHP < this.hp)
			{
				displayHP += Time.deltaTime * animationRate;
				if (this.hp < displayHP)
				{
					displayHP = this.hp;
				}
			}
			
			// This guard avoids dividing by zero while maxHP is still 0, before SetMaxHP has run.
			if (0 < maxHP)
			{
				capitalSprite.fillAmount = displayHP / (float)maxHP;
			}
			else
			{
				capitalSprite.fillAmount = 0.0f;
			}
		}
		
		public void SetHP(long hp)
		{
			// Clamps hp into 0..maxHP. While maxHP is still 0, any positive value becomes 0.
			if (hp < 0)
			{
				hp = 0;
			}
			else if (this.maxHP < hp)
			{
				hp = this.maxHP;
			}
			
			this.hp = hp;
			
			if (0 < this.maxHP)
			{
				this.capitalSprite.fillAmount = (float)hp / this.maxHP;
			}
			else
			{
				this.capitalSprite.fillAmount = 0.0f;
			}

			// In the danger effect, slot 0 is the own guild's icon and slot 1 is the rival's.
			switch (this.type)
			{
			case CapitalType.Own:
				CapitalIconEffect.instance.SetDanger(0, this.IsDanger());
				break;
			case CapitalType.Rival:
				CapitalIconEffect.instance.SetDanger(1, this.IsDanger());
				break;
			}
		}
		
		public void SetMaxHP(long maxHP)
		{
			// Non-positive maximums are ignored, which keeps the earlier maximum and animation
			// rate.
			if (0 < maxHP)
			{
				this.maxHP = maxHP;
				this.animationRate = maxHP/0.5f;
			}
		}

		public bool IsDanger()
		{
			// Uses integer division. With maxHP 1000 the threshold is 333, so hp 333 counts as
			// danger and 334 does not. With maxHP 0 and hp 0, it also counts as danger.
			return (this.hp <= this.maxHP/3);
		}
	}

	private CapitalGauge	ownGauge;
	private CapitalGauge	rivalGauge;

	private GvGStatusIcon	statusIconOwn;
	private GvGStatusIcon	statusIconRival;

	void Awake()
	{
		instance = this;
		ownGauge = new CapitalGauge(CapitalType.Own);	
		rivalGauge = new CapitalGauge(CapitalType.Rival);

		this.statusIconOwn = this.gameObject.AddComponent<GvGStatusIcon>();
		this.statusIconOwn.Init(GvGStatusIcon.IconOwner.GUILD_OWN);
		this.statusIconRival = this.gameObject.AddComponent<GvGStatusIcon>();
		this.statusIconRival.Init(GvGStatusIcon.IconOwner.GUILD_RIVAL);
	}

	void Update()
	{
		this.ownGauge.Update();
		this.rivalGauge.Update();
	}

	public void SetHP(long own, long rival)
	{
		this.ownGauge.SetHP(own);
		this.rivalGauge.SetHP(rival);
	}
	
	public void SetMaxHP(long own, long rival)
	{
		this.ownGauge.SetMaxHP(own);
		this.rivalGauge.SetMaxHP(rival);
	}

	public void SetRivalMaxHP(long maxhp)
	{
		this.rivalGauge.SetMaxHP(maxhp);
	}

	public void SetAccessTime(DateTime accessTime)
	{
		this.statusIconOwn.SetAccessTime(accessTime);
		this.statusIconRival.SetAccessTime(accessTime);
	}

	public void SetIconStatus(SkillEffectInfo skillInfo1, SkillEffectInfo skillInfo2)
	{
		this.statusIconOwn.SetIconStatus(skillInfo1);
		this.statusIconRival.SetIconStatus(skillInfo2);
		
		GvGStatusIconManager.Instance.UpdateOwnIcon(skillInfo1);
		GvGStatusIconManager.Instance.UpdateRivalIcon(skillInfo2);
	}
}
