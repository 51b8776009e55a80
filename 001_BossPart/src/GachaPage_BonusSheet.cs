/*
 * Runs the bonus-sheet result page as a per-frame state machine. On enable it rebuilds the sheet
 * from the current gacha result and plays a start effect for 3.5 s. A roulette then flashes the
 * eligible slots in turn until it lands on the won item; that slot is marked, and after 2 s the
 * result popup shows. Once the roulette first passes the won item, each step slows by 0.01 s up to
 * 0.5 s, and it stops only on that item after 7 s of slowing.
 */
using UnityEngine;
using System.Collections.Generic;

public class GachaPage_BonusSheet : MonoBehaviour {

    [SerializeField] GameObject sheetRoot;
    [SerializeField] Animator startEffect;
    [SerializeField] GameObject resultPopup;
    [SerializeField] GameObject resultItemIcon;
    [SerializeField] UILabel resultItemName;

    [SerializeField] AudioSource rouletteSound;
    GameObject copyItemIconObject;

    GachaOmakeSheetModel sheetInfo;

    GachaBonusSheet sheetObject;

    float rouletteTime;

    float animationCoolTime;
    float animationTargetCoolTime;

    float animationTime;

    static int nextPage = -1;
    public static int NextPage { get { return GachaPage_BonusSheet.nextPage; } set { GachaPage_BonusSheet.nextPage = value; } }

    public void OnSkipButton()
    {
        GachaManager.Instance.GachaResult.ChangePage(GachaResultPageType.List);
    }

    const float ROULETTE_TIME = 7f;
    const float ADDTIONAL_COOL_TIME = 0.01f;
    const float MAX_COOL_TIME = 0.5f;
    const float START_EFFECT_TIME = 3.5f;
    const float GET_STAMP_TIME = 2f;

    bool isAddTime;

    GameObject stampTargetObject;

    void GoStampAnimation()
    {
        if(copyItemIconObject != null) { Destroy(copyItemIconObject); }
        // A copy of the won slot's sprite is shown in the result popup. Any copy from an earlier
        // run is destroyed first, so only one remains.
        copyItemIconObject = Instantiate((sheetObject.ItemInfo[sheetObject.GetIndex].transform.Find("ItemSprite").gameObject)) as GameObject;
        copyItemIconObject.transform.SetParent(resultItemIcon.transform);
        copyItemIconObject.transform.localScale = Vector3.one;
        copyItemIconObject.transform.localPosition = Vector3.zero;

        resultItemName.text = sheetInfo.itemSheetList[sheetObject.GetIndex].itemName;
        updateMode = UpdateMode.Stamp;
    }

    enum UpdateMode
    {
        StartEffect,
        Roulette,
        Stamp,
        Finish,
    }

    UpdateMode updateMode = UpdateMode.Roulette;

    private void OnEnable()
    {
        // Each enable restarts from the start effect, overriding the field's initial Roulette
        // value before the first Update.
        updateMode = UpdateMode.StartEffect;

        rouletteTime = 0f;
        animationCoolTime = 0f;
        animationTargetCoolTime = 0f;
        animationTime = 0f;
        isAddTime = false;
        rouletteSound.volume = SoundSetting.Instance.Se;
        resultPopup.SetActive(false);

        sheetInfo = GachaManager.Instance.GachaResult.GachaResultModel.BonusSheetModel;
        if(sheetObject != null && sheetObject.gameObject != null) { Destroy(sheetObject.gameObject); }
        sheetObject = GachaBonusSheet.CreateItemSheet(sheetRoot, sheetInfo, true);
        // The won item's slot is where the stamp animation plays.
        stampTargetObject = sheetObject.ItemInfo[sheetObject.GetIndex];

        startEffect.SetTime(0);
        startEffect.gameObject.SetActive(true);
     }

	void Awake()
	{
	}
	void Start () {
	}

    int rouletteIndex = 0;
    List<int> rouletteIndexList = new List<int>();

	void Update () {

        switch(updateMode)
        {
            case UpdateMode.StartEffect:
                animationTime += Time.deltaTime;
                if(animationTime < START_EFFECT_TIME) { break; }
                animationTime = 0f;
                startEffect.gameObject.SetActive(false);

                // The won item is included in ItemGetCount, so 0 here means nothing is left
                // unobtained and the roulette is skipped.
                if(sheetInfo.ItemCount - sheetInfo.ItemGetCount == 0)
                {
                    GoStampAnimation();
                    break;
                }
                else
                {
                    updateMode = UpdateMode.Roulette;

                    rouletteIndex = 0;
                    rouletteIndexList.Clear();
                    for(int i = 0; i < sheetInfo.itemSheetList.Count; i++)
                    {
                        // Items stamped on earlier draws are left out. The item just won stays in,
                        // so the roulette can land on it.
                        if(sheetInfo.itemSheetList[i].isAlready && !sheetInfo.itemSheetList[i].getFlag) { continue; }
                        rouletteIndexList.Add(i);
                    }
                }
                break;
            case UpdateMode.Stamp:
                var rouletteObject = stampTargetObject.transform.Find("Roulette").gameObject;
                if(!rouletteObject.activeSelf) { rouletteObject.SetActive(true); }
                animationTime += Time.deltaTime;
                if(animationTime < GET_STAMP_TIME) { break; }
                animationTime = 0f;
                resultPopup.SetActive(true);
                updateMode = UpdateMode.Finish;
                break;
            case UpdateMode.Roulette:

	                if(isAddTime)
                {
                    rouletteTime += Time.deltaTime;
                }

	                animationCoolTime += Time.deltaTime;
	                // While the target is still 0, the roulette advances every frame.
	                if(animationCoolTime < animationTargetCoolTime) { break; }

                    rouletteSound.PlayOneShot(rouletteSound.clip);

	                var index = rouletteIndexList[rouletteIndex++];
	                if(rouletteIndex >= rouletteIndexList.Count) { rouletteIndex = 0; }
	                if(!isAddTime && sheetInfo.itemSheetList[index].getFlag)
	                {
	                    isAddTime = true;
	                }
	                if(isAddTime)
	                {
	                    // Each step after the first pass over the won item lengthens the wait,
	                    // reaching the 0.5 s cap after 50 steps.
	                    animationTargetCoolTime += ADDTIONAL_COOL_TIME;
	                    if(animationTargetCoolTime > MAX_COOL_TIME)
	                    {
	                        animationTargetCoolTime = MAX_COOL_TIME;
	                    }
	                }
	                animationCoolTime = 0f;

                    // The roulette can run further laps after 7 s, because it stops only when it
                    // reaches the won item.
                    if(rouletteTime >= ROULETTE_TIME && sheetInfo.itemSheetList[index].getFlag)
                    {
                        GoStampAnimation();
                        break;
                    }

	                var item = sheetObject.ItemInfo[index];
	                var flashObj = item.transform.Find("RouletteFlash").gameObject;

	                // A slot's flash object is switched on at its first visit. On later visits its
	                // Animator is rewound to time 0 to replay the flash.
	                if(!flashObj.activeSelf)
	                {
	                    flashObj.SetActive(true);
	                }
	                else
	                {
	                    var anim = flashObj.GetComponent<Animator>();
	                    anim.SetTime(0);
	                }
                break;
        }
	}
}
