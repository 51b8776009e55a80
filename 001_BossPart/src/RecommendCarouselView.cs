/*
 * Recommendation banner for one gacha tab. Init downloads the first recommended character's image
 * and marks the view loaded. ChangeChara shows one entry's name, stats, skills and image, and does
 * nothing before that first download finishes. PostLoadImages then downloads every recommended
 * image one after another. Each finished download is applied at once if it belongs to the
 * character on screen and no image was set yet. InitLoadComplete and PostLoadComplete report the
 * two stages.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

public class RecommendCarouselView : MonoBehaviour
{
    public UITexture TitleText;
    public UITexture CharaImage;
    public GameObject NonCharaObj;
    public UISprite Bg;
    public UILabel CharaName;
    public UISprite CharaRarity;
    public UILabel CharaCost;
    public UISprite CharaElem;
    public UILabel CharaHp;
    public UILabel CharaAtk;
    public UILabel MissionSkill;
    public UILabel MissionSkillDetail;
    public UILabel RegularSkill;
    public UILabel RegularSkillDetail;
    public UILabel SupportSkill;
    public UILabel SupportSkillDetail;
    public UIGrid NaviBtn;
    public UIButton CharListBtn;
    public Animation recommendAnim;
    
    private bool isLoaded;
    private bool isPostLoaded;

    private List<object> _Json;

    public List<object> Json {
        get { return _Json; }
        set { _Json = value; }
    }

    public bool InitLoadComplete {
        get {
            return this.isLoaded;
        }
    }
    
    public bool PostLoadComplete {
        get {
            return this.isPostLoaded;
        }
    }
    
    static string[] rareSpriteNames = {"gacha_rare1", "gacha_rare2", "gacha_rare3", "gacha_rare4", "gacha_rare5", "gacha_rare6" };
    /// <summary>
    /// Indexed by rarity minus one, so rarity must be 1 to 6.
    /// </summary>
    static string[] rareSpriteStarNames = { "icon_star03", "icon_star03", "icon_star03", "icon_star04", "icon_star05", "icon_star06" };
    /// <summary>
    /// Indexed by element 0 to 3, with 0 and 1 both red, as is bgNames below.
    /// </summary>
    static string[] elementNames = { "type_icon_r", "type_icon_r", "type_icon_g", "type_icon_b" };
    static string[] bgNames = { "banner_recommend_bg_red", "banner_recommend_bg_red", "banner_recommend_bg_green", "banner_recommend_bg_blue" };

    /// <summary>
    /// The id last shown by ChangeChara. The download callbacks compare against it to fill in an
    /// image that arrives late.
    /// </summary>
    private int CurrentCharaId {
        get;
        set;
    }
    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        // Looks up the placeholder by its child path and overrides whatever was assigned in the
        // Inspector, so the path must match the prefab hierarchy.
        Transform NonCharaTransform = this.transform.FindChild("BottomRec/ChangeAnime/NonChara");
        NonCharaObj = NonCharaTransform.gameObject;
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void Init(int tabId)
    {
        // Needs at least one recommendation; only the first entry's image is fetched here.
        var recommendationList = GachaData.GachaDataModel2.Instance.TabList [tabId].recommendationList;
		int charaId = recommendationList [0].id;
        var instance = GachaCharaManager.Instance;
        instance.StartDownloadCharaImage(charaId, (complete) => {
            DebugUtils.Log("complete:" + complete);
            DebugUtils.Log("charaId:" + charaId + "complete..");
            // Collects garbage and unloads unused assets before flagging isLoaded.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            Resources.UnloadUnusedAssets();
            this.isLoaded = true;
        });
    }
    
    public void PostLoadImages(int tabId)
    {
        var recommendationList = GachaData.GachaDataModel2.Instance.TabList [tabId].recommendationList;
        List<int> list = new List<int>();
        int length = recommendationList.Count;
        for (int i = 0; i < length; i++) {
            list.Add(recommendationList[i].id);
        }
        // Starts the chain at index 0, so the list must not be empty.
        this.LoadPostCharacter(list, 0);
    }
    
    void LoadPostCharacter(List<int> charaList, int currentIndex)
    {
        var instance = GachaCharaManager.Instance;
        // Each download starts from the previous one's callback, so images arrive one at a time in
        // list order.
        int charaId = charaList[currentIndex];
        instance.StartDownloadCharaImage(charaId, (complete) => {
            DebugUtils.Log("complete:" + complete);
            DebugUtils.Log("charaId:" + charaId + "complete..");
            DebugUtils.Log ("currentIndex:" + currentIndex);
            // Applies the image only when it belongs to the character on screen and ChangeChara
            // found none cached; the placeholder is then hidden.
            if (charaId == CurrentCharaId && this.CharaImage.mainTexture == null) {
                Texture2D charaTexture = GachaCharaManager.Instance.GetCharaImage(charaId);
                this.CharaImage.mainTexture = charaTexture;
                this.NonCharaObj.SetActive(false);
            }
            // For example, with 3 ids, indexes 0 and 1 pass the chain on, while index 2 ends it,
            // sets isPostLoaded and frees unused assets.
            if (currentIndex < charaList.Count - 1) {
                LoadPostCharacter(charaList, ++currentIndex);
            } else {
                isPostLoaded = true;
                GC.WaitForPendingFinalizers();
                GC.Collect();
                Resources.UnloadUnusedAssets();
            }
        });
    }
    
    public void StartAnimation()
    {
        this.recommendAnim.Play();
    }
    
    public void InitAnimation()
    {
        // Resets the animation to its start.
        this.recommendAnim.Rewind();
    }
    
    public void ChangeChara(int tab_index, int index)
    {
        // Ignored until Init's first download has finished.
        if (this.isLoaded == false) {
            return;
        }
        GachaData.GachaDataModel2 model = GachaData.GachaDataModel2.Instance;
		GachaData.GachaDataModel2.TabData.RecommendationData data = model.TabList [tab_index].recommendationList [index];
		GachaData.GachaDataModel2.TabData.RecommendationData recData = model.TabList [tab_index].recommendationList [index];
        
        GachaData.GachaDataModel2.TabData.QuestSkillData questSkill = data.questSkillData;
        
        GachaData.GachaDataModel2.TabData.GvGRegularSkillData regularSkill = data.gvgRegularSkillData;
        
        GachaData.GachaDataModel2.TabData.GvGSupportSkillData supportSkill = data.gvgSupportSkillData;
        
        this.MissionSkill.text = questSkill.name;
        this.MissionSkillDetail.text = questSkill.description;
        
        this.RegularSkill.text = regularSkill.name;
        this.RegularSkillDetail.text = regularSkill.description;
        
        this.SupportSkill.text = supportSkill.name;
        this.SupportSkillDetail.text = supportSkill.description;
        
        var rarity = data.rarity;
        
        string introPath;
        int intro_view = data.intro_view;

        // intro_view 1 picks a rarity-specific title; rarity 4, for example, loads
        // "Textures/Gacha/intro_1_4". Other values ignore rarity, so 2 loads
        // "Textures/Gacha/intro_2".
        if (intro_view == 1) {
            introPath = "intro_" + intro_view + "_" + rarity;
        }
        else {
            introPath = "intro_" + intro_view;
        }

        Texture2D introTexture = BundleResource.Load("Textures/Gacha/" + introPath) as Texture2D;
        this.TitleText.mainTexture = introTexture;
        this.CharaName.text = data.name;
        // Each star is 48 wide, so rarity 3 gives a widget 144 by 54.
        this.CharaRarity.SetDimensions( 48 * rarity, 54);
        DebugUtils.Log ("rare:" + rarity);
        this.CharaRarity.spriteName = RecommendCarouselView.rareSpriteStarNames[rarity - 1];
        this.CharaCost.text = data.cost.ToString();
        this.CharaElem.spriteName = RecommendCarouselView.elementNames[data.element];
        this.CharaHp.text = data.maxHp.ToString();
        this.CharaAtk.text = data.maxAttack.ToString();
        this.Bg.spriteName = RecommendCarouselView.bgNames [data.element];
        this.Bg.SetDimensions (836, 463);
        // GetCharaImage can return null before the download ends. The placeholder then stays
        // visible until LoadPostCharacter fills the image in.
        Texture2D charaTexture = GachaCharaManager.Instance.GetCharaImage(data.id);
        this.CharaImage.mainTexture = charaTexture;
        if (charaTexture == null) {
            this.NonCharaObj.SetActive(true);
        } else {
            this.NonCharaObj.SetActive(false);
        }
        // Recorded so the download callbacks can tell which character is on screen.
        this.CurrentCharaId = data.id;
    }

    public void Change(int index = 0)
    {
    }
    
    void OnDestroy()
    {
        // Drops the texture widget references when the object is destroyed.
        this.TitleText = null;
        this.CharaImage = null;
    }
}
