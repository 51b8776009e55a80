/*
 * Owns the player's HP and TP bars on the bottom HUD and the player's timed buff icons. Awake
 * registers the static instance, finds each bar's label and sprite, and adds a GvGStatusIcon set
 * to PRIVATE. Update then eases each bar's shown value toward its set value every frame. SetTP
 * also enables or disables the item button based on whether TP is full and an item is left. Set
 * the maximum before the value, because SetValue clamps to the current maximum.
 */
using System;
using UnityEngine;

public class OwnStatusGaugeManager : MonoBehaviour
{
    private OwnStatusGauge hpGauge;
    private OwnStatusGauge tpGauge;

	private GvGStatusIcon statusIcon;

    private enum GaugeType
    {
        HP,
        TP
    }
	
    public static OwnStatusGaugeManager instance { get; private set; }

    void Awake() {
		// Each Awake overwrites instance, so the last one awakened is the one used.
		instance = this;
        this.hpGauge = new OwnStatusGauge(GaugeType.HP);
        this.tpGauge = new OwnStatusGauge(GaugeType.TP);
		this.statusIcon = this.gameObject.AddComponent<GvGStatusIcon>();
		this.statusIcon.Init(GvGStatusIcon.IconOwner.PRIVATE);
    }

    void Update()
    {
        this.hpGauge.Update();
        this.tpGauge.Update();
    }

    public void SetHP(long hp)
    {
        this.hpGauge.SetValue(hp);
    }

    public void SetMaxHP(long hp)
    {
        this.hpGauge.SetMaxValue(hp);
    }

    public void SetTP(long tp)
    {
        this.tpGauge.SetValue(tp);

        // During the tutorial the item button is left untouched.
        if (BaseSingleton<GameWork>.Instance.guild_battle_work.tutorial_type == GuildBattleWork.TUTORIAL_TYPE.TUTORIAL)
        {
            return;
        }

        //TPが回復してきたら
        var itemButton = GvGManager.instance.uiManager.itemButtonCount.GetComponent<UIButton>();
        // Full TP disables the item button. Below full, it is enabled only if the available item
        // has rest above 0; otherwise its state is left unchanged.
        if (this.tpGauge.CurrentValue == this.tpGauge.MaxValue)
        {
            itemButton.isEnabled = false;
        }
        else
        {
            var items = GvGManager.instance.ownStatus.items;
            var itemData = GvGManager.instance.uiManager.itemButtonCount.GetAvailableItem(items);
            if (itemData.rest > 0)
            {
                itemButton.isEnabled = true;
            }
        }
    }

    public void SetMaxTP(long tp)
    {
        this.tpGauge.SetMaxValue(tp);
    }

    public void InitTotalWarUI()
    {
        this.hpGauge.GetSprite().spriteName = "bar_mugen_skyblue";
        this.tpGauge.GetSprite().spriteName = "bar_yellow";
    }

	public void SetAccessTime(DateTime accessTime) {
		this.statusIcon.SetAccessTime(accessTime);
	}

	public void SetIconStatus(SkillEffectInfo skillInfo) {
		this.statusIcon.SetIconStatus(skillInfo);
	}

    /// <summary>
    /// A plain class rather than a component, so it only animates when the manager's Update calls
    /// it.
    /// </summary>
    private class OwnStatusGauge
    {
        private UILabel valueLabel = null;
        private UISprite barSprite = null;
        private long currentValue = 0;
        private long maxValue = 0;
        private float displayValue = 0;
        private float animationRate = 0;

        public OwnStatusGauge(GaugeType type)
        {
            var bottomAnchor = GameObject.Find(UIManager.UIFRAME_PATH + "MainPanel/Anchor Bottom");

            switch (type)
            {
                case GaugeType.HP:
                    this.valueLabel = bottomAnchor.transform.FindChild("OwnStatus/HP/HPLabel").GetComponent<UILabel>();
                    this.barSprite = bottomAnchor.transform.FindChild("OwnStatus/HP/HPGauge").GetComponent<UISprite>();
                    break;
                case GaugeType.TP:
                    this.valueLabel = bottomAnchor.transform.FindChild("OwnStatus/TP/TPLabel").GetComponent<UILabel>();
                    this.barSprite = bottomAnchor.transform.FindChild("OwnStatus/TP/TPGauge").GetComponent<UISprite>();
                    break;
                default:
                    break;
            }
        }

        public long MaxValue
        {
            get { return this.maxValue; }
        }

        public long CurrentValue
        {
            get { return this.currentValue; }
        }

        /// <summary>
        /// displayValue moves toward currentValue at animationRate units per second and is clamped
        /// so it never overshoots. Example: a max of 1000 gives a rate of 2000, so a drop from 1000
        /// to 400 takes 0.3 s.
        /// </summary>
        public void Update()
        {
            if (this.currentValue < this.displayValue)
            {
                this.displayValue -= Time.deltaTime * animationRate;
                if (this.displayValue < this.currentValue)
                {
                    this.displayValue = this.currentValue;
                }
            }

            if (this.displayValue < this.currentValue)
            {
                this.displayValue += Time.deltaTime * animationRate;
                if (this.currentValue < this.displayValue)
                {
                    this.displayValue = this.currentValue;
                }
            }

            if (this.displayValue >= 0)
            {
                // With no maximum set, the bar shows "0 / 0" and an empty fill instead of dividing
                // by zero.
                if (this.maxValue > 0)
                {
                    this.valueLabel.text = (long)this.displayValue + " / " + this.maxValue;
                    this.barSprite.fillAmount = this.displayValue / this.maxValue;
                }
                else
                {
                    this.valueLabel.text = "0 / 0";
                    this.barSprite.fillAmount = 0.0f;
                }
            }
        }

        /// <summary>
        /// Values of 0 or below are ignored. The rate is twice the maximum, so a swing across the
        /// whole bar animates in half a second. currentValue is not clamped again if the new
        /// maximum is smaller.
        /// </summary>
        public void SetMaxValue(long val)
        {
            if (val > 0)
            {
                this.maxValue = val;

                this.animationRate = (long)(val / 0.5);
            }
        }

        /// <summary>
        /// Clamps to the range 0..maxValue; before any maximum is set, every value becomes 0.
        /// </summary>
        public void SetValue(long val)
        {
            if (val > this.maxValue)
            {
                this.currentValue = this.maxValue;
            }
            else if (val > 0)
            {
                this.currentValue = val;
            }
            else
            {
                this.currentValue = 0;
            }
        }

        public UISprite GetSprite()
        {
            return this.barSprite;
        }
    }
}
