/*
 * Runs the challenge result screen. OnEnable hides the title, menu, effect and window, builds a
 * ChallengeModel from the json asset and shows the loading overlay, then syncs user data. On
 * success, ShowCharaInfo fills the content from resultList[0], loads its image, hides the overlay,
 * shows the content and the tap collider, and starts the stamp animation after 0.15 s; the stamp's
 * end shows a full-size character effect. A tap on the collider opens a window naming the
 * character with a rarity prefix. GoNextScene switches the ChallengeManager scene objects, and
 * OnDisable brings back the title and menu.
 */
using Challenge;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChallengeResultController : BaseViewController
{
	public GameObject title_obj;

	public GameObject menu_obj;

	public TextAsset json;

	public GameObject Content;
	public GameObject ContentStatus;

	public GameObject ContentStamp;

	public GameObject eff_obj;

	public UITexture eff_chara;
	
	public GameObject collider_obj; 

	public GameObject window_obj; 

	public UILabel window_label; 

	private ChallengeModel challengeModel;

	protected override void OnEnable()
	{
		base.OnEnable();
		title_obj.SetActive(false);
		menu_obj.SetActive(false);
		eff_obj.SetActive(false);
		window_obj.SetActive(false);


		// The model is rebuilt from the json TextAsset each time the object is enabled, so earlier
		// results are not kept.
		var dictionary = DataSerializer.Deserialize(this.json);
		this.challengeModel = new ChallengeModel(dictionary);

		Debug.Log("challengeModel: " + this.challengeModel.ToString());

		// The overlay stays up until the image-load callback in ShowCharaInfo turns it off.
		BaseSingleton<Loading>.Instance.SetActive(true);
		
		Content.SetActive(false);
		ContentStamp.SetActive(false);

		BaseSingleton<UserDataManager>.Instance.CheckPatternForReservation("All");

		// ShowCharaInfo runs only inside the success callback, after SyncUserData reports back.
		BaseSingleton<UserDataManager>.Instance.SyncUserData(delegate(string success) {
			TUserChar tUserChar = BaseSingleton<UserDataManager>.Instance.UserChars[this.challengeModel.resultList[0].objectId];
			ShowCharaInfo();
		}, delegate(string error) {

		}, false);
	}

	private void OnDisable()
	{
		title_obj.SetActive(true);
		menu_obj.SetActive(true);
		window_obj.SetActive(false);
	}

	// Use this for initialization
	private void Start()
	{
	}

	// Update is called once per frame
	private void Update()
	{
	}

	private void ShowCharaInfo()
	{
		ChallengeCharTemplateUI charTemplate = this.Content.GetComponent<ChallengeCharTemplateUI>();
		charTemplate.UpdateCharaInfo(this.challengeModel.resultList[0]);
		base.StartCoroutine(charTemplate.LoadCharaImage(this.challengeModel.resultList[0].objectId, delegate()
		{
			BaseSingleton<Loading>.Instance.SetActive(false);
			this.Content.SetActive(true);

			this.collider_obj.SetActive(true);

			StartCoroutine(this.delayContentStamp());

		}));
	}
	
	
	/// <summary>
	/// The stamp appears 0.15 s after the content is revealed; its animation end calls
	/// completeStampAnimation.
	/// </summary>
	private IEnumerator delayContentStamp() {
		yield return new WaitForSeconds(0.15f);

		this.ContentStamp.SetActive(true);
		this.StartCoroutine( ContentStamp.animation.PlayWithOptions(this.completeStampAnimation) );
	}

	private void completeStampAnimation() {
		// The full-size image path is the CHARA_FULL_SIZE prefix followed by the objectId digits.
		string url = ImagePathDefine.CHARA_FULL_SIZE + this.challengeModel.resultList[0].objectId;
		Texture2D image = BundleResource.Load(url) as Texture2D;
		this.eff_chara.mainTexture = image;
		this.eff_obj.SetActive(true);
	}

	public void onTouchCollider() {
		window_obj.SetActive(true);
		collider_obj.SetActive(false);

		string rarityComment = string.Empty;

		TUserChar tUserChar = BaseSingleton<UserDataManager>.Instance.UserChars[this.challengeModel.resultList[0].objectId];
		// Rarity 3, 4 and 5 map to "R", "SR" and "SSR"; any other value leaves the prefix empty.
		if( tUserChar.Rarity == 3 ){
			rarityComment = "R";
		}
		if( tUserChar.Rarity == 4 ){
			rarityComment = "SR";
		}
		if( tUserChar.Rarity == 5 ){
			rarityComment = "SSR";
		}

		// With rarity 4 and name N the label reads "...[abe4ff]SR船員N[ffffff]を紹介してもらいました。"; the
		// bracketed hex codes are NGUI colour tags.
		window_label.text = "\n[ffffff]達成報酬コンプリート！！\n[abe4ff]" + rarityComment + "船員" + tUserChar.Name + "[ffffff]を紹介してもらいました。";
	}

	/// <summary>
	///   OKボタン
	/// </summary>
	public void GoNextScene()
	{
		// Hides scene object 2 and shows scene object 0; these indices depend on how
		// ChallengeManager fills scenes_obj_list.
		Challenge.ChallengeManager.instance.scenes_obj_list[2].SetActive(false);
		Challenge.ChallengeManager.instance.scenes_obj_list[0].SetActive(true);
	}
}
