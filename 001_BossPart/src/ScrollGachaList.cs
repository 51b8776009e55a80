/*
 * Builds the scrolling list of gacha banners for one tab of GachaDataModel2.Instance.TabList.
 * Initialize, called from outside, picks the tab type, creates the banner prefabs into bannerDic,
 * finds the recommendation carousel and its navi buttons, and reparents the list. The first
 * OnEnable shows the loading overlay, hides the panel and, after a short delay, waits for
 * Initialize and runs LoadImages. LoadImages downloads the banner textures, sizes and stacks the
 * visible banners, fits the panel, then starts the carousel. Later enables only refresh visibility
 * and stacking and repost carousel images. Banner buttons open GachaManager popups built from the
 * current tab's data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GachaData;

public class ScrollGachaList : MonoBehaviour {

	// バナー
	private enum BannerId{
		/// <summary>
		/// Enum values double as indices into BannerNames, so the two must keep the same order. The
		/// value also sets each banner's first y (-value - 1) and its place in FixBannerPosition's
		/// stacking order.
		/// </summary>
		BEGINNER,
		BANNER,
		RECOMMEND,
		NORMAL,
		TICKET4,
		TICKET5,
		TICKET6,
	}

	/// <summary>
	/// True only once Initialize has found the carousel and the carousel reports its own init load
	/// done.
	/// </summary>
	public bool LoadComplete{
		get{ return recommendStatusView != null && recommendStatusView.InitLoadComplete; }
	}

	/// <summary>
	/// Tab 0 is NORMAL, or OMAKE when is_omake is set. Every other tab index is SPECIAL.
	/// </summary>
	private enum TabId{
		NORMAL,
		SPECIAL,
		OMAKE,
	}

	/// <summary>
	/// Prefab names appended to GachaManager.BANNER_PATH, indexed by BannerId.
	/// </summary>
	private static string[] BannerNames = {
		"Beginner",
		"Banner",
		"Recommend",
		"Normal",
		"Ticket4",
		"Ticket5",
		"Ticket6",
	};
	/// <summary>
	/// Number of navi children, named "0" to "8", looked up under the carousel.
	/// </summary>
	private static int NAVI_BTN_MAX = 9; 

	private TabId tab_id;
	/// <summary>
	/// Index into TabList, used by every data lookup and click handler.
	/// </summary>
	private int tab_index;
	private bool is_omake;

	#region バナー
	/// <summary>
	/// Widgets cached by CreateBanner for the BEGINNER banner and filled or disabled later by
	/// SetDispBanner.
	/// </summary>
	private UITexture beginnerTex;
	private GameObject beginner_button;
	private GameObject beginner_button_label;
	private GameObject beginner_restDays;
	private GameObject beginner_restLabel;
	private GameObject beginner_price_label;
	// Banner
	private UITexture bannerTex;
	/// <summary>
	/// SetDispBanner shows only one of these two containers, picked by whether item 3001 is held.
	/// </summary>
	private GameObject banner_container_crystal;
	private GameObject banner_container_ticket;
	private GameObject banner_crystal_price;
	private GameObject banner_crystal10_price;
	private GameObject banner_crystal10_introNum;
	private GameObject banner_crystal_introNum;
	// Normal
	private GameObject banner_normal_price;

	// Ticket4
	private UITexture banner4Tex;
	// Ticket5
	private UITexture banner5Tex;
	/// <summary>
	/// Holds only the banners created for the current tab. A SPECIAL tab has no BEGINNER or NORMAL
	/// entry, so lookups check ContainsKey first.
	/// </summary>
	private Dictionary<BannerId, GameObject> bannerDic = new Dictionary<BannerId, GameObject>();
	#endregion バナー

	/// <summary>
	/// Set as the last step of Initialize. OnEnable refreshes and InitializeCoroutine proceeds only
	/// after it is set.
	/// </summary>
	private bool isInitialize = false;
	/// <summary>
	/// False until the first OnEnable, which starts the full load. Later enables only repost the
	/// carousel images.
	/// </summary>
	private bool isEnablePass = false;

	private RecommendCarouselView recommendStatusView;
	private List<GameObject> recommend_navi_list = new List<GameObject>();
	private List<Texture> textureList = new List<Texture>();

	/// <summary>
	/// Optional action run after a navi button click.
	/// </summary>
	private Action naviBtnCallBack;

	void OnEnable () {
		// Visibility is set before stacking because FixBannerPosition places only active banners.
		if(isInitialize){
			SetDispBanner();
			GetComponent<UIScrollView>().ResetPosition();
			FixBannerPosition();
		}

		if(isEnablePass){

			// おまけ画像対応
			recommendStatusView.PostLoadImages(tab_index);

		}else{

			isEnablePass = true;

			// The panel alpha is set to 0 and the loading overlay shown. LoadImages undoes both
			// when it finishes.
			BaseSingleton<Loading>.Get().SetActive(true);

			// Loadが完了するまでのfadeout
			GetComponent<UIPanel>().alpha = 0f;

			// After 0.1 seconds, InitializeCoroutine waits for Initialize and then starts
			// LoadImages.
			this.WaitThenCallbackRoutine(0.1f,()=>{
				StartCoroutine(InitializeCoroutine());
			});
		}

	}

	void Start () {
	}

	/// <summary>
	/// Does nothing until Initialize has found the carousel. _index defaults to the first
	/// recommendation.
	/// </summary>
	private void SetRecommendStatus(int _index = 0)
	{
		if(recommendStatusView != null)
		{
			recommendStatusView.ChangeChara(tab_index, _index);
		}
	}

	/// <summary>
	/// Highlights the navi button, switches the carousel to that recommendation and restarts its
	/// animation.
	/// </summary>
	public void ChangeRecommend(int _index){
		SelectNaviBtn(_index);
		SetRecommendStatus(_index);
		if(recommendStatusView != null){
			recommendStatusView.StartAnimation();
		}
	}

	/// <summary>
	/// バナーの表示位置固定.
	/// </summary>
	void FixPosition(){


		// The list itself ends at (40, 0, 0), and each banner keeps its y but gets x = 0.
		transform.localPosition = Vector3.zero;

		// バナーのX座標を0に固定
		foreach(var banner in bannerDic){
			Vector3 trans = banner.Value.transform.localPosition;
			trans.x = 0;
			banner.Value.transform.localPosition = trans;
		}

		Vector3 parentTrans = transform.localPosition;
		parentTrans.x = 40f;
		transform.localPosition = parentTrans;
		
	}

	/// <summary>
	/// Runs once per list, after Initialize. Every step that uses recommendStatusView relies on
	/// Initialize having assigned it.
	/// </summary>
	IEnumerator LoadImages(){
		
		yield return null;
		
		// Master data is polled at the end of each frame until it reports loaded.
		while(!MasterDataManager.Instance.LoadComplete) {
			yield return new WaitForEndOfFrame();
		}

		var gcModel = GachaDataModel2.Instance;
		var tab = gcModel.TabList[tab_index];

		// ビギナー画像
		if(tab_id == TabId.NORMAL && tab.HasNewUserData) {
			string beginner_image_path = tab.newUserData.image_path_with_tab;
			if(tab.newUserData.image_path_with_tab != null) {
				string beginner_path = EnvironmentConfig.ImageHostURL + "/" + beginner_image_path;
				using(var www = new WWW(beginner_path)){
					yield return www;
					Texture2D tex = www.texture;
					beginnerTex.mainTexture = tex;
					bannerTex.SetDimensions(tex.width,tex.height);
				}
			}
		}



		// バナーみたいなやつ
		int texW = 810;
		// The 810 by 540 defaults stay when the tab has no image path. Otherwise the downloaded
		// texture's size replaces them.
		int texH = 540;
		string imagePath = GachaData.GachaDataModel2.Instance.TabList[tab_index].GetImagePath();
		if(imagePath != null){
			
			string path = EnvironmentConfig.ImageHostURL + "/" + imagePath;
			using(var www = new WWW(path)){
				yield return www;
				Texture2D tex = www.texture;
				bannerTex.mainTexture = tex;
				texW = tex.width;
				texH = tex.height;
			}
		}
		
		// The texture and its parent widget both take the final size, and the container offsets
		// below depend on it.
		bannerTex.SetDimensions(texW,texH);
		bannerTex.transform.parent.GetComponent<UIWidget>().SetDimensions(texW,texH);

		// texの座標取得
		Vector3 texPos = bannerTex.transform.localPosition;
		
		// SP, CRYSTALのバナーが固定されるようにセット
		float offset = 28f;
		// Both containers sit relative to the texture's bottom edge, with Container1 30 units
		// above Container11. With texPos.y 0 and texH 540, they go to -212 and -242. texH/2 is
		// integer division, so a height of 541 also gives 270.
		bannerTex.transform.parent.FindChild("Container1").localPosition = new Vector3(
			0f,
			texPos.y-texH/2+offset+30f,
			0f
			);
		bannerTex.transform.parent.FindChild("Container11").localPosition = new Vector3(
			0f,
			texPos.y-texH/2+offset,
			0f
			);
		
		// Position reset, visibility and stacking each run a frame apart. The panel stays
		// near-transparent until the navi buttons are set and the scroll view is reset.
		yield return null;


		FixPosition();

		SetDispBanner();

		yield return null;

		FixBannerPosition();

		// Loadが完了するまでのfadeout
		GetComponent<UIPanel>().alpha = 0.01f;
		
		yield return new WaitForEndOfFrame();
		
		SetNaviBtns();
		
		GetComponent<UIScrollView>().ResetPosition();

		// Loadが完了するまでのfadeout
		GetComponent<UIPanel>().alpha = 1f;

		// Panel修整
		var sprite = transform.parent.FindChild("BGFrame").GetComponent<UISprite>();
		// Fits the panel to the BGFrame sprite. With a height of 570, temp = (570 - 470) / 2 = 50
		// and offsetY = -20 - 50 = -70. A height of 470 gives -20.
		Vector2 size = sprite.localSize;
		Debug.Log("localsize:"+size);
		UIPanel panel = GetComponent<UIPanel>();
		int baseOffset = -20;
		int baseHeight = 470;
		int temp = ((int)size.y-baseHeight)/2;
		int offsetY = baseOffset-temp;
		panel.SetRect(0f,offsetY,size.x,size.y);

		// Setting the list's y to the negated clip offset cancels the panel's vertical clip
		// offset.
		Vector2 clipOffset = panel.clipOffset;
		Vector3 vec = this.transform.localPosition;
		vec.y = -clipOffset.y;
		this.transform.localPosition = vec;

		// 画像作成後の判定に修正
		// おまけ画像対応
		recommendStatusView.Init(tab_index);
		while(!recommendStatusView.InitLoadComplete){
			yield return null;
		}

		// ビューが生成しきるまでひとコマ待つ
		yield return null;

		// The first recommendation is shown before the loading overlay is hidden.
		ChangeRecommend(0);

		BaseSingleton<Loading>.Get().SetActive(false);

		// おまけ画像対応
		recommendStatusView.PostLoadImages(tab_index);

	}

	/// <summary>
	/// Must set tab_index before SetBanners, because CreateBanner reads TabList[tab_index].
	/// </summary>
	public void Initialize(int tab_index,Transform parent, Action naviBtnCallBack = null) {

		this.tab_index = tab_index;
		if(tab_index==0){
			tab_id = TabId.NORMAL;
			if(is_omake) {
				tab_id = TabId.OMAKE; 
			}
		} else {
			tab_id = TabId.SPECIAL;
		}

		// Banners must exist before the carousel lookups below. Every tab type creates RECOMMEND.
		SetBanners(); // 使用するバナーの生成

		recommendStatusView = bannerDic[BannerId.RECOMMEND].transform
			.FindChild("Recommend_Carousel").GetComponent<RecommendCarouselView>();

		// おすすめバナーのナビゲーションボタン参照
		var navi_container = bannerDic[BannerId.RECOMMEND].transform.Find("Recommend_Carousel/BottomRec/Navi");
		recommend_navi_list.Clear();
		// A missing child named with the loop index makes gameObject throw here.
		for(int i = 0; i < NAVI_BTN_MAX; i++){
			recommend_navi_list.Add(navi_container.transform.FindChild(string.Empty+i).gameObject);
		}

		// 座標の初期化
		transform.parent = parent;
		transform.localPosition = Vector3.zero;
		transform.localEulerAngles = Vector3.zero;
		transform.localScale = Vector3.one;

		this.naviBtnCallBack = naviBtnCallBack;

		// Set last, which releases InitializeCoroutine and allows OnEnable refreshes.
		isInitialize = true;
	}

	IEnumerator InitializeCoroutine()
	{
		yield return null;
		while(!isInitialize){
			yield return null;
		}
		StartCoroutine(LoadImages());
	}

	/// <summary>
	/// Requires Initialize first, since recommendStatusView is assigned only there.
	/// </summary>
	public void InitAnimation()
	{
		recommendStatusView.InitAnimation();
	}

	/// <summary>
	/// ナビゲーションの選択状態を指定.
	/// </summary>
	/// <param name="_index">明るくするindex.</param>
	public void SelectNaviBtn(int _index) {

		// Dims every navi button to half alpha, then brightens the selected one. _index must be
		// within 0 to NAVI_BTN_MAX - 1.
		foreach(var btn in recommend_navi_list){
			btn.transform.FindChild("Background")
				.GetComponent<UITexture>().alpha = 0.5f;
		}

		// The list is empty until Initialize fills it, so before that nothing is highlighted.
		if(recommend_navi_list.Count>0){
			recommend_navi_list[_index].transform.FindChild("Background")
				.GetComponent<UITexture>().alpha = 1f;
			SetRecommendStatus(_index);
		}
	}

	/// <summary>
	/// Shows one navi button per recommendation. The count must not exceed NAVI_BTN_MAX, the size
	/// of recommend_navi_list.
	/// </summary>
	private void SetNaviBtns(){
		
		GachaDataModel2 gcModel = GachaDataModel2.Instance;
		List<GachaDataModel2.TabData.RecommendationData> dataList = gcModel.TabList[tab_index].recommendationList;
		int gvg_count = dataList.Count;
		
		// With 3 recommendations, buttons 0 to 2 are shown and 3 to 8 are hidden.
		for(int i = 0; i < gvg_count; i++){
			recommend_navi_list[i].SetActive(true);
		}
		
		for(int i = gvg_count; i < NAVI_BTN_MAX; i++){
			recommend_navi_list[i].SetActive(false);
		}
		
		for(int i = 0; i < gvg_count; i++){
			int id = dataList[i].id;
			var texture = recommend_navi_list[i].transform.FindChild("Background")
				.GetComponent<UITexture>();
			// Each visible button loads its image from Textures/quest_btn/btn_q_ plus the
			// recommendation id.
			string path = "btn_q_"+id;
			string resPath = "Textures/quest_btn/"+path;
			texture.mainTexture = BundleResource.Load(resPath) as Texture2D;
		}
	}

	/// <summary>
	/// Creates the banners for tab_id, which Initialize must have set.
	/// </summary>
	private void SetBanners(){

		List<string> bannerList = new List<string>();

		var banners = Enum.GetNames(typeof(BannerId));
		// With seven enum names, count is 6, so the loops create BEGINNER through TICKET5 and
		// never TICKET6. NORMAL, OMAKE and default all create the same six.
		int count = banners.Length-1;

		switch(tab_id){
		case TabId.NORMAL:
			for(int i = 0; i < count; i++){
				CreateBanner((BannerId)i);
			}
			break;
		// SPECIAL tabs get four banners, with no BEGINNER or NORMAL.
		case TabId.SPECIAL:
			CreateBanner(BannerId.BANNER);
			CreateBanner(BannerId.RECOMMEND);
			CreateBanner(BannerId.TICKET4);
			CreateBanner(BannerId.TICKET5);
			break;
		case TabId.OMAKE:
			for(int i = 0; i < count; i++){
				CreateBanner((BannerId)i);
			}
			break;
		default:
			for(int i = 0; i < count; i++){
				CreateBanner((BannerId)i);
			}
			break;
		}
	}

	/// <summary>
	/// Loads the prefab from Resources, parents it under the list and registers it in bannerDic.
	/// Creating the same id twice replaces the dictionary entry.
	/// </summary>
	private void CreateBanner(BannerId bannerId){

		string path = GachaManager.BANNER_PATH + BannerNames[(int)bannerId];
		UnityEngine.Object bannerPrefab = UnityEngine.Resources.Load(path);
		GameObject ins = Instantiate(bannerPrefab) as GameObject;
		ins.transform.parent = this.transform;
		// The first y is -id - 1, so RECOMMEND (2) starts at -3 until FixBannerPosition moves it.
		ins.transform.localPosition = new Vector3(0,((int)bannerId)*-1.0f-1,0f);
		ins.transform.localEulerAngles = Vector3.zero;
		ins.transform.localScale = Vector3.one;
		bannerDic[bannerId] = ins;


		GachaDataModel2.TabData tab = GachaDataModel2.Instance.TabList[tab_index];

		string beginnerBG = null;

		switch(bannerId){
		case BannerId.BEGINNER:
			// Children are found from this list through the instance's name, so these paths follow
			// the prefab's hierarchy.
			beginnerTex = transform.Find(ins.name + "/Texture_BG").GetComponent<UITexture>();
			beginner_button 
				= transform.Find(ins.name + "/Container/Button").gameObject;
			beginner_button_label
				= transform.Find(ins.name + "/Container/Button/Label").gameObject;
			beginner_restDays
				= transform.Find(ins.name + "/Container/LabelNextDay").gameObject;
			beginner_restLabel
				= transform.Find(ins.name + "/Container/Label").gameObject;
			beginner_price_label
				= transform.Find(ins.name + "/Container/LabelForPrice").gameObject;

			// Beginner 1振
			SetBannerAction(ins.name + "/Container/Button",OnClickBegginerCrystal);
			// Beginner 紹介人数
			SetBannerAction(ins.name + "/Button",OnClickBegginerShowMember);
			beginnerBG = "banner_beginner";
			break;
		case BannerId.BANNER:
			// Caches the texture and containers that LoadImages sizes and SetDispBanner toggles.
			bannerTex = transform.Find(ins.name + "/Texture_BG").GetComponent<UITexture>();
			banner_container_ticket = transform.Find(ins.name + "/Container1").gameObject;
			banner_container_crystal = transform.Find(ins.name + "/Container11").gameObject;
			banner_crystal_price = transform.Find(ins.name + "/Container11/Btn1/LabelForPrice").gameObject;
			banner_crystal10_price = transform.Find(ins.name + "/Container11/Btn10/LabelForPrice").gameObject;
			banner_crystal_introNum = transform.Find(ins.name + "/Container11/Btn1/Button/Label").gameObject;
			banner_crystal10_introNum = transform.Find(ins.name + "/Container11/Btn10/Button/Label").gameObject;

			// バナー ticket
			SetBannerAction(ins.name + "/Container1/Button",OnClickBannerTicket); 
			// バナー 1振
			SetBannerAction(ins.name + "/Container11/Btn1/Button",OnClickBannerCrystal);
			// バナー 10振
			SetBannerAction(ins.name + "/Container11/Btn10/Button",OnClickBannerCrystal50);

			// Price and count labels are filled once, from crystalData for the single button and
			// from crystal11Data for the multi button.
			banner_crystal_price.GetComponent<UILabel>().text = string.Empty+tab.crystalData.price+"消費";
			banner_crystal10_price.GetComponent<UILabel>().text = string.Empty+tab.crystal11Data.price+"消費";
			banner_crystal_introNum.GetComponent<UILabel>().text = string.Empty+tab.crystalData.num+"人紹介";
			banner_crystal10_introNum.GetComponent<UILabel>().text = string.Empty+tab.crystal11Data.num+"人紹介";
			break;
		case BannerId.NORMAL:
			// 通常
			SetBannerAction(ins.name + "/Container/Button",OnClickNormal);
			banner_normal_price = transform.Find(ins.name + "/Container/LabelForPrice").gameObject;
			beginnerBG = "banner_normal2";
			banner_normal_price.GetComponent<UILabel>().text = "1回"+tab.normalData.price+"Pt";
			break;
		case BannerId.RECOMMEND:

			// Each navi button gets the same handler, which tells them apart by their name.
			for(int i = 0; i < 9; i++){
				SetBannerAction(ins.name + "/Recommend_Carousel/BottomRec/Navi/"+i,OnClickRecommendNavi);
			}

			string list_button_path = ins.name
				+ "/Recommend_Carousel/BottomRec/List_Button";
			var btn = SetBannerAction(list_button_path,OnClickRecommendShowMember);
			// The list button is renamed to the gacha id so OnClickRecommendShowMember can read it
			// through UIButton.current.name.
			btn.gameObject.name = string.Empty+GachaDataModel2.Instance.TabList[tab_index].crystalData.gachaId;
			break;
		case BannerId.TICKET4:
			SetBannerAction(ins.name + "/Container/Button",OnClickTicket4);
			beginnerBG = "banner_ticket4";
			break;
		case BannerId.TICKET5:
			SetBannerAction(ins.name + "/Container/Button",OnClickTicket5);
			beginnerBG = "banner_ticket5";
			break;
		case BannerId.TICKET6:
			SetBannerAction(ins.name + "/Container/Button",OnClickTicket6);
			beginnerBG = "banner_ticket5";
			break;
		}

		// Banners that set beginnerBG get a bundled background. BANNER and RECOMMEND keep the
		// prefab's texture, and BANNER's is replaced by the download in LoadImages.
		if(beginnerBG != null){
			ins.transform.FindChild("Texture_BG")
				.GetComponent<UITexture>().mainTexture
				= BundleResource.Load("Textures/Gacha/"+beginnerBG) as Texture2D;
		}
	}

	/// <summary>
	/// Assigns a new onClick list, so earlier handlers on that button are replaced rather than
	/// added to.
	/// </summary>
	private UIButton SetBannerAction(string path,EventDelegate.Callback callback){
		UIButton btn = transform.Find(path).GetComponent<UIButton>();
		btn.onClick = EventDelegateExtension.CreateEvent(callback);
		return btn;
	}

	/// <summary>
	/// Same as above, but binds a method on this object by its name.
	/// </summary>
	private void SetBannerAction(string path,string methodName){
		UIButton btn = transform.Find(path).GetComponent<UIButton>();
		btn.onClick = EventDelegateExtension.CreateEvent(this,methodName);
	}

	/// <summary>
	/// Stacks the active banners top to bottom in BannerId order, with each one directly under the
	/// previous active one.
	/// </summary>
	private void FixBannerPosition(){

		// 使用されているバナーの合計
		int count = 0;
		// Counts only active banners, since SetDispBanner may have hidden some.
		foreach(var banner in bannerDic){
			if(banner.Value.activeSelf){
				count += 1;
			}
		}

		int first = 1;
		int target = 0;
		int source = 0;
		Vector3 localPosition;

		// BEGINNER is the anchor when it is active. Otherwise BANNER anchors the stack and
		// stacking starts from RECOMMEND.
		if(bannerDic.ContainsKey(BannerId.BEGINNER)){
			if(bannerDic[BannerId.BEGINNER].activeSelf){
				localPosition = bannerDic[BannerId.BEGINNER].transform.localPosition;
				target = 0;
				source = 1;
			}else{
				target = 1;
				source = 2;
			}
		}else{
			localPosition = bannerDic[BannerId.BANNER].transform.localPosition;
			target = 1;
			source = 2;
		}

		// Ids missing from bannerDic or inactive are skipped. The loop stops once count - 1
		// banners have been placed below the anchor.
		while(first < count){
			if(bannerDic.ContainsKey((BannerId)source) &&
			   bannerDic[(BannerId)source].activeSelf){
				GameObject targetBanner = bannerDic[(BannerId)target];
				GameObject sourceBanner = bannerDic[(BannerId)source];
				
				Vector3 localPos = targetBanner.transform.localPosition;
				// Places the source so the two collider heights meet edge to edge. A target at y
				// -1 with height 300 and a source of height 200 puts the source at -1 - 150 - 100
				// = -251.
				localPos.y = localPos.y+(targetBanner.transform.GetComponent<BoxCollider>().size.y*-0.5f+sourceBanner.transform.GetComponent<BoxCollider>().size.y*-0.5f);
				sourceBanner.transform.localPosition = localPos;
				
				target = source;
				first += 1;
			}
			source += 1;
		}
	}

	/// <summary>
	/// バナーの表示状態を設定.
	/// </summary>
	private void SetDispBanner(){

		int count = 0;

		// ビギナー
		if(bannerDic.ContainsKey(BannerId.BEGINNER)){

			GachaDataModel2 gcModel = GachaDataModel2.Instance;

			// The BEGINNER banner is shown only when the tab has new-user data.
			if(gcModel.TabList[tab_index].HasNewUserData) {

				var data = gcModel.TabList[tab_index].newUserData;

				// ビギナー画像
				bannerDic[BannerId.BEGINNER].SetActive(
					true
					);
				bool is_play = data.is_play;
				// If already played, the button is disabled and its label greyed with fixed text.
				if(is_play) {
					beginner_button_label.GetComponent<UILabel>().text = "1日1回です";
					beginner_button_label.GetComponent<UILabel>().color = Color.gray;
					beginner_button.GetComponent<UIButton>().isEnabled = false;
				} else {
					beginner_button.GetComponent<UIButton>().enabled = true;
				}
				int rest_days = data.rest_days;
				string dayLabelTxt = string.Empty;
				// At 0 days left, the rest label is hidden and a coloured fixed text replaces the
				// count.
				if(rest_days == 0) {
					beginner_restLabel.SetActive(false);
					dayLabelTxt 
						= "[ffef00]最終日";
				} else {
					dayLabelTxt
						= string.Empty+rest_days;
				}
				beginner_restDays.GetComponent<UILabel>().text
					= dayLabelTxt;
				beginner_price_label.GetComponent<UILabel>().text = string.Empty+data.price+"消費";

			} else {

				bannerDic[BannerId.BEGINNER].SetActive(false);
			}

		}

		// プレミアガチャ
		GachaDataModel2 model = GachaDataModel2.Instance;
		GachaDataModel2.TabData tabData = model.TabList[tab_index];

		// The ticket container replaces the crystal one only when at least one item 3001 is held
		// and the tab has ticket data for 3001.
		int starTicketCount = GachaManager.instance.GetItem(3001);
		if(starTicketCount > 0 && tabData.GetTicketData(3001) != null){
			banner_container_crystal.SetActive(false);
			banner_container_ticket.SetActive(true);
		}else{
			banner_container_crystal.SetActive(true);
			banner_container_ticket.SetActive(false);
		}

		Debug.Log("tab_index:"+tab_index);

		// TICKET4 is shown only when the tab has ticket data for 3002 and at least one is held.
		if(bannerDic.ContainsKey(BannerId.TICKET4)){
			if(tabData.GetTicketData(3002) != null){
				int starTicketCount4 = GachaManager.instance.GetItem(3002);
				bool isActive = false;
				if(starTicketCount4 > 0){
					isActive = true;
				}else{
					isActive = false;
				}
				bannerDic[BannerId.TICKET4].SetActive(isActive);

			}else{
				bannerDic[BannerId.TICKET4].SetActive(false);
			}
		}

		// Same rule as TICKET4, for item 3003.
		if(bannerDic.ContainsKey(BannerId.TICKET5)){
			if(tabData.GetTicketData(3003) != null){
				int starTicketCount5 = GachaManager.instance.GetItem(3003);
				bool isActive = false;
				if(starTicketCount5 > 0){
					isActive = true;
				}else{
					isActive = false;
				}
				bannerDic[BannerId.TICKET5].SetActive(isActive);
			}else{
				bannerDic[BannerId.TICKET5].SetActive(false);
			}
		}
	}

	/// <summary>
	/// Each purchase handler reads the current tab's data when clicked and passes the gacha id,
	/// price and type to a GachaManager popup.
	/// </summary>
	private void OnClickBegginerCrystal(){

		var data = GachaDataModel2.Instance.TabList[tab_index].newUserData;
		GachaManager.instance.ShowPopUpCrystal(new GachaManager.GachaOneMoreArgs(data.gacha_id,data.price,GachaManager.GachaType.Begginer,0,0));
	}

	/// <summary>
	/// Opens the list page with "2" appended to SyoukaiIchiranPageURL.
	/// </summary>
	private void OnClickBegginerShowMember(){
		GachaManager.instance.ShowWebView(EnvironmentConfig.SyoukaiIchiranPageURL+"2");
	}

	private void OnClickBannerCrystal(){

		var data = GachaDataModel2.Instance.TabList[tab_index].crystalData;
		GachaManager.instance.ShowPopUpCrystal(new GachaManager.GachaOneMoreArgs(data.gachaId,data.price,GachaManager.GachaType.Crystal1,0,0));
	}
	private void OnClickBannerCrystal50(){
		var data = GachaDataModel2.Instance.TabList[tab_index].crystal11Data;
		GachaManager.instance.ShowPopUpCrystal(new GachaManager.GachaOneMoreArgs(data.gachaId,data.price,GachaManager.GachaType.Crystal10,0,0));
	}
	/// <summary>
	/// These handlers only log.
	/// </summary>
	private void OnClickOmakeTicket(){
		Debug.Log("OnClickOmakeTicket");
	}
	private void OnClickOmakeCrystal(){
		Debug.Log("OnClickOmakeCrystal");
	}
	private void OnClickOmakeCrystal50(){
		Debug.Log("OnClickOmakeCrystal50");
	}

	/* ================おすすめ================ */
	private void OnClickRecommendShowMember()
	{
		// The button name is the gacha id set in CreateBanner for RECOMMEND.
		GachaManager.instance.ShowWebView(
			EnvironmentConfig.SyoukaiIchiranPageURL+UIButton.current.name);
	}

	private void OnClickRecommendNavi(){

		SoundManager.instance.PlaySE(SoundManager.SE_SELECT);

		// Navi button names are "0" to "8", so the parsed index matches recommend_navi_list.
		var selectBtn = UIButton.current.name;
		var naviIndex = int.Parse(selectBtn);
		ChangeRecommend(naviIndex);

		// 背景のスワイプ情報切り替え
		if(naviBtnCallBack != null){
			naviBtnCallBack();
		}
	}

	/// <summary>
	/// The normal gacha opens the point popup instead of the crystal one.
	/// </summary>
	private void OnClickNormal(){
		var data = GachaDataModel2.Instance.TabList[tab_index].normalData;
		GachaManager.instance.ShowPopUpGachaPoint(new GachaManager.GachaOneMoreArgs(data.gacha_id,data.price,GachaManager.GachaType.Normal,0,0));
	}
	/// <summary>
	/// Ticket handlers pass the ticket id and a fixed number alongside the GachaType. GetTicketData
	/// must not return null for the item.
	/// </summary>
	private void OnClickBannerTicket(){

		var data = GachaDataModel2.Instance.TabList[tab_index].GetTicketData(3001);
		GachaManager.instance.ShowPopUpTicket(new GachaManager.GachaOneMoreArgs(data.gacha_id,data.price,GachaManager.GachaType.Star3,data.ticketId,3));
	}
	private void OnClickTicket4(){
		var data 
			= GachaDataModel2.Instance.TabList[tab_index].GetTicketData(3002);
		GachaManager.instance.ShowPopUpTicket(new GachaManager.GachaOneMoreArgs(data.gacha_id,data.price,GachaManager.GachaType.Star4,data.ticketId,4));
	}
	private void OnClickTicket5(){
		var data 
			= GachaDataModel2.Instance.TabList[tab_index].GetTicketData(3003);
		GachaManager.instance.ShowPopUpTicket(new GachaManager.GachaOneMoreArgs(data.gacha_id,data.price,GachaManager.GachaType.Star5,data.ticketId,5));
	}
	/// <summary>
	/// Both handlers only log.
	/// </summary>
	private void OnClickTicket6(){
		Debug.Log("OnClickTicket6 called..");
	}
	private void OnClickTicket7(){
		Debug.Log("OnClickTicket7");
	}
}
