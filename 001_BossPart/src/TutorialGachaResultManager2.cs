/*
 * Shows the gacha result for a character passed to ShowCharaInfo: on enable the content is hidden
 * and the loading indicator shown, and the content only appears after the matching template has
 * loaded the character image. The reveal then brings in the content, the status panel and the
 * stamp animation in timed steps. A four-page scroll starts on page 1; next/previous buttons tween
 * it one cell with iTween, and CheckCurrentPage turns the position into the page number, lamps and
 * buttons each frame. check_current_page_flag is false while a tween runs, pausing both paging
 * input and page detection.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialGachaResultManager2 : BaseViewController {

    public GameObject Content;
    public GameObject ContentStamp;
    public GameObject ContentStatus;

    public GameObject detail_scroll_obj;
    public GameObject move_next_page_obj;
    public GameObject move_prev_page_obj;
    public UISprite[] scroll_page_lamps = new UISprite[4];
    
    public int currentPageNum { get; set; }
    public int maxPageNum { get; set; }
    
    protected override void OnEnable() {

        Content.SetActive(false);
        
        chara_page_width = detail_scroll_obj.GetComponent<UIGrid>().cellWidth;
        scroll_default_pos_x = detail_scroll_obj.transform.localPosition.x;

        maxPageNum = 4;
        currentPageNum = 1;
        SwitchScrollPageLamp();
        CheckMovePageBtnsState();
        
        this.WaitThenCallbackRoutine(0f, () => {
            ResetScrollPosition();
        }); 

        LoadCharaData();
    }

    private void LoadCharaData() {
        Loading.Get().SetActive(true);
    }

    public void ShowCharaInfo(int chara_id, GachaResultModel.GachaResultDetail result) {
        // Stamp and status are hidden first so delayContentStatus can bring them in one after the
        // other.
        ContentStamp.SetActive(false);
        ContentStatus.SetActive(false);

        CharTemplateUI template;
        // A limit-break result uses the limit-break template on Content, any other the normal one;
        // both are used through CharTemplateUI.
        if (result.IsBreak) {
            template = Content.GetComponent<GachaCharLimitBreakTemplateUI>();
        }
        else {
            template = Content.GetComponent<GachaCharTemplateUI>();
        }

        // The template's loader runs as a coroutine on this component; its callback performs the
        // whole reveal once the image step ends.
        StartCoroutine(template.LoadCharaImage(chara_id, () => {
            SoundManager.instance.PlaySE(SoundManager.SELabel.SE_GACHA_APPEARANCE);

            Loading.Get().SetActive(false);
            Content.SetActive(true);

            StartCoroutine(delayContentStatus());

            SoundManager.instance.PlayVoice("cv_" + chara_id + "_s");
        }));
    }

    IEnumerator delayContentStatus() {
        yield return new WaitForSeconds(0.215f);
        ContentStatus.SetActive(true);

        // Six end-of-frame waits leave six rendered frames between showing the status and starting
        // the stamp.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        ContentStamp.SetActive(true);
        Animation anim = ContentStamp.animation;
        // PlayWithOptions runs as a coroutine and calls beginLimitBreakAnimation from its
        // callback, which only logs.
        StartCoroutine(anim.PlayWithOptions(() => {
            beginLimitBreakAnimation();
        }));
    }

    void beginLimitBreakAnimation() {
        Debug.Log("beginLimitBreakAnimation.");
    }
    
    

    private bool check_current_page_flag = true;
    private float chara_page_width;
    private float scroll_default_pos_x;
    
    public void ResetScrollPosition() {
        Vector3 scroll_pos = detail_scroll_obj.transform.localPosition;
        // Content goes one cell left and the clip offset one cell right, so the visible window
        // stays fixed.
        detail_scroll_obj.transform.localPosition = new Vector3(scroll_default_pos_x - chara_page_width, scroll_pos.y, scroll_pos.z);
        detail_scroll_obj.GetComponent<UIPanel>().clipOffset = new Vector2(chara_page_width, 0f);
    }

    void SwitchScrollPageLamp() {
        for (int x = 0; x < scroll_page_lamps.Length; x++) {
            if (x + 1 == this.currentPageNum) {
                scroll_page_lamps[x].spriteName = "page_lanp01";
                continue;
            }
            scroll_page_lamps[x].spriteName = "page_lanp00";
        }
    }

    void CheckCurrentPage() {
        if (!check_current_page_flag) {
            return;
        }

        float dObjPosX = detail_scroll_obj.transform.localPosition.x;
        float pageSelectOffset = chara_page_width / 3f * 2f;

        // Example: width 600, start x 0, page 1: resting delta 0, offset 400, so a delta below
        // -400 moves to page 2; going back needs a page above 1.
        if ((dObjPosX - scroll_default_pos_x) < ((chara_page_width * (currentPageNum - 1)) * -1f) - pageSelectOffset && currentPageNum < maxPageNum) {
            currentPageNum += 1;
            SwitchScrollPageLamp();
            CheckMovePageBtnsState();
        }
        else if ((dObjPosX - scroll_default_pos_x) > ((chara_page_width * (currentPageNum - 1)) * -1f) + pageSelectOffset && currentPageNum > 1) {
            currentPageNum -= 1;
            SwitchScrollPageLamp();
            CheckMovePageBtnsState();
        }
    }

    void CheckMovePageBtnsState() {
        if (maxPageNum == 1) {
            move_next_page_obj.SetActive(false);
            move_prev_page_obj.SetActive(false);
        }
        else if (currentPageNum == 1) {
            move_next_page_obj.SetActive(true);
            move_prev_page_obj.SetActive(false);
        }
        else if (currentPageNum == maxPageNum) {
            move_next_page_obj.SetActive(false);
            move_prev_page_obj.SetActive(true);
        }
        else {
            move_next_page_obj.SetActive(true);
            move_prev_page_obj.SetActive(true);
        }
    }

    void OnMovingScrollPanelEnd() {
        check_current_page_flag = true;
    }

    void OnNextPage() {
        // The select sound plays even when the guard below rejects the press.
        SoundManager.instance.PlaySE(SoundManager.SE_SELECT);
        if (currentPageNum >= maxPageNum || !check_current_page_flag) {
            return;
        }

        // Cleared before the tween so detection and further presses wait; OnMovingScrollPanelEnd
        // sets it true again, and the next Update picks up the new page.
        check_current_page_flag = false;
        Vector3 dObjPos = detail_scroll_obj.transform.localPosition;
        // Tweens x one cell left over 0.45 s; iTween looks up the update and complete callbacks by
        // method name on this GameObject, so renaming them breaks the move.
        iTween.ValueTo(this.gameObject, iTween.Hash(new object[]{
            "from", dObjPos.x, "to", (dObjPos.x - chara_page_width),
            "time", 0.45f, "easetype", iTween.EaseType.easeInOutQuart,
            "onupdate", "OnMovingScrollPanelPos", "oncomplete", "OnMovingScrollPanelEnd"
        }));
    }

    void OnPrevPage() {
        SoundManager.instance.PlaySE(SoundManager.SE_SELECT);

        if (currentPageNum <= 1 || !check_current_page_flag) {
            return;
        }

        check_current_page_flag = false;
        Vector3 dObjPos = detail_scroll_obj.transform.localPosition;
        // Same tween as OnNextPage, one cell to the right.
        iTween.ValueTo(this.gameObject, iTween.Hash(new object[]{
            "from", dObjPos.x, "to", (dObjPos.x + chara_page_width),
            "time", 0.45f, "easetype", iTween.EaseType.easeInOutQuart,
            "onupdate", "OnMovingScrollPanelPos", "oncomplete", "OnMovingScrollPanelEnd"
        }));
    }
    
    void SetAnimFinishedRedraw() {
        AnimFinishedRedraw animFinishedRedraw = ContentStatus.AddComponent<AnimFinishedRedraw>();
        animFinishedRedraw.AddRedrawTarget(ContentStatus);
    }

    void Start() {
        // Adds an AnimFinishedRedraw to ContentStatus and registers ContentStatus itself as its
        // redraw target.
        SetAnimFinishedRedraw();
    }

    void Update() {
        CheckCurrentPage();
    }
}
