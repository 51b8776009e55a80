/*
 * Shows both guilds' GP as animated labels and two opposing slider bars, with a balancer marker
 * where the bars meet. SetGP stores the targets and sets the animation speed. Each frame both
 * gauges move their displayed value toward the target. When the sum of displayed values changes,
 * the balancer recomputes the own share, gives the rival bar the remainder, and moves the marker.
 * InitTotalWarUI only swaps which background objects are active.
 */
using UnityEngine;


public class GPGaugeManager : MonoBehaviour {

    public static GPGaugeManager instance { get; private set; }

    public enum GuildType {
        Own = 0,
        Rival
    }
    
    private GPGauge ownGauge;
    private GPGauge rivalGauge;
    private GameObject balancerObject;
    
    /// <summary>
    /// Sum of displayed GP at the last balancer update; a difference from the current sum triggers
    /// a recompute.
    /// </summary>
    private float displayTotalGP;
    
    /// <summary>
    /// GP per second by which displayed values move. SetGP sets it to own plus rival, so a gauge
    /// rising from zero reaches its target within about a second.
    /// </summary>
    private float animationRate;


    private void Awake()
    {
        instance = this;
        GameObject rootObject = GameObject.Find(UIManager.UIFRAME_PATH + "MainPanel/Anchor Top");

        ownGauge = new GPGauge(rootObject, GuildType.Own);
        // Both bars start level until the first balancer update.
        ownGauge.gpBarSprite.value = 0.5f;

        rivalGauge = new GPGauge(rootObject, GuildType.Rival);
        rivalGauge.gpBarSprite.value = 0.5f;

        balancerObject = rootObject.transform.FindChild("BarObjectSprite").gameObject;
    }


    private void Update()
    {
        ownGauge.Update(animationRate);
        rivalGauge.Update(animationRate);
        
        if (displayTotalGP != ownGauge.displayGP + rivalGauge.displayGP) {
            UpdateBalancer();
        }
    }


    private void UpdateBalancer()
    {
        displayTotalGP = ownGauge.displayGP + rivalGauge.displayGP;
        // With both sides at zero the bars stay level. When only one side has GP, that side's bar
        // fills completely.
        if (ownGauge.displayGP == 0 && rivalGauge.displayGP == 0) {
            ownGauge.gpBarSprite.value = 0.5f;
        }
        else if (ownGauge.displayGP == 0) {
            ownGauge.gpBarSprite.value = 0.0f;
        }
        else if (rivalGauge.displayGP == 0) {
            ownGauge.gpBarSprite.value = 1.0f;
        }
        else {
            // For example, own 300 and rival 100 give the own bar 0.75 and the rival bar 0.25.
            ownGauge.gpBarSprite.value = ownGauge.displayGP / displayTotalGP;
        }
        rivalGauge.gpBarSprite.value = 1f - ownGauge.gpBarSprite.value;
        
        Vector3 pos = balancerObject.transform.localPosition;
        // Marker offset from centre, scaled by the own bar width: a share of 0.75 with width 400
        // gives x 100.
        float x = (ownGauge.gpBarSprite.value - 0.5f) * ownGauge.barWidth;
        balancerObject.transform.localPosition = new Vector3(x, pos.y, pos.z);
    }
    
    public void InitTotalWarUI() {
        GameObject rootObject = GameObject.Find(UIManager.UIFRAME_PATH + "MainPanel/Anchor Top");

        rootObject.transform.FindChild ("Background_L").gameObject.SetActive (false);
        rootObject.transform.FindChild ("Background_R").gameObject.SetActive (false);
        rootObject.transform.FindChild ("Background_Mugen_L").gameObject.SetActive (true);
        rootObject.transform.FindChild ("Background_Mugen_R").gameObject.SetActive (true);
    }
    
    public void SetGP(long own, long rival)
    {
        // Dividing by 1 leaves the integer sum unchanged before it becomes a float, so 300 plus
        // 100 means 400 GP per second.
        animationRate = (own + rival) / 1;
        ownGauge.SetGP(own);
        rivalGauge.SetGP(rival);
    }


    private class GPGauge
    {
        public UISlider gpBarSprite;
        private UILabel gpLabel;
        private long gp;
        public float displayGP;
        public float barWidth;
        
        public GPGauge(GameObject rootObject, GuildType type) {
            switch (type)
            {
                case GuildType.Own:
                    gpLabel = rootObject.transform.FindChild("OwnGuildStatus/GP/GPLabel").GetComponent<UILabel>();
                    gpBarSprite = rootObject.transform.FindChild("OwnGuildStatus/GP/GPGauge").GetComponent<UISlider>();
                    barWidth = rootObject.transform.FindChild("OwnGuildStatus/GP/GPGauge").GetComponent<UISprite>().width;
                    break;

                case GuildType.Rival:
                    gpLabel = rootObject.transform.FindChild("RivalGuildStatus/GP/GPLabel").GetComponent<UILabel>();
                    gpBarSprite = rootObject.transform.FindChild("RivalGuildStatus/GP/GPGauge").GetComponent<UISlider>();
                    barWidth = rootObject.transform.FindChild("OwnGuildStatus/GP/GPGauge").GetComponent<UISprite>().width;
                    break;
            }
            // Label and displayGP both start at zero.
            gpLabel.text = "0";
        }
        
        public void Update(float animationRate) {
            if (displayGP != gp) {
                UpdateGPLabel(animationRate);
            }
        }
        
        /// <summary>
        /// Steps displayGP toward gp by deltaTime times rate, clamping so it never overshoots, then
        /// shows the truncated value. With rate 400, a 0.5 s frame, shown 0 and target 150, the
        /// step of 200 clamps to 150.
        /// </summary>
        private void UpdateGPLabel(float animationRate) {
            if (gp < displayGP) {
                displayGP -= Time.deltaTime * animationRate;
                if (displayGP < gp) {
                    displayGP = gp;
                }
            }
            if (displayGP < gp) {
                displayGP += Time.deltaTime * animationRate;
                if (gp < displayGP) {
                    displayGP = gp;
                }
            }

            gpLabel.text = ((long)displayGP).ToString();
        }
        
        public void SetGP(long gp) {
            // Negative GP is clamped to zero.
            if (gp < 0) {
                gp = 0;
            }
            this.gp = gp;
        }
    }
}
