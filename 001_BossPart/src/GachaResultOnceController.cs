/*
 * Shows one drawn character from GachaResult's CharaIter, chosen by the static view_index, on a
 * four-page horizontally scrolled detail panel. OnEnable resets the panel to page 2, sets
 * CurrentState from the result and starts ShowCharaInfo. The image-load callback reveals the
 * content and chains delayContentStatus, whose stamp animation shows the limit-break effect when
 * the state still calls for it. Update follows the scroll position to keep the page lamps and
 * arrows in step, and OnNextPage and OnPrevPage tween that position. The OK button first opens an
 * item or limit-break pop-up where one applies, and on a later press returns to scene object 2.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GachaCharaUtil;
using GachaData;

public class GachaResultOnceController : BaseViewController {

    public static int view_index = 0;
    public GameObject detail_scroll_obj;
    public GameObject Content;
    public GameObject ContentStatus;
    public GameObject ContentStamp;
    public GameObject OKButton;
    private int index;
    private State CurrentState;
    public GameObject move_next_page_obj;
    public GameObject move_prev_page_obj;

    public UISprite[] scroll_page_lamps = new UISprite[4];

    public GameObject limitBreakEFF;
    public UITexture limitBreakCharaTexture;

    public int currentPageNum { get; set; }
    public int maxPageNum { get; set; }
    private float chara_page_width;
    private float scroll_default_pos_x;

    private GachaCharaUtil.Iterator<int, GachaResultModel.GachaResultDetail> CharaIter = GachaResult.Instance.CharaIter;
    enum State {
        Normal,
        LimitBreak,
        Item,
    }
    private int gachaAnimState = 0;
    /// <summary>
    /// Cleared while a page tween runs. That blocks CheckCurrentPage and further OnNextPage or
    /// OnPrevPage calls until OnMovingScrollPanelEnd sets the flag again.
    /// </summary>
    private bool check_current_page_flag = true;
    public GachaResultPopUpManager popUpManager;

    void Start() {
        AnimFinishedRedraw redraw = ContentStatus.AddComponent<AnimFinishedRedraw>();
        redraw.AddRedrawTarget(ContentStatus);
        detail_scroll_obj.GetComponent<UIGrid>().Reposition();
    }

    void OnEnable() {
        // The loading indicator stays on until the image-load callback in ShowCharaInfo turns it
        // off.
        BaseSingleton<Loading>.Get().SetActive(true);
        gachaAnimState = 0;
        CurrentState = State.Normal;
        CharaIter = GachaResult.Instance.CharaIter;
        Content.SetActive(false);
        limitBreakEFF.SetActive(false);
        // A page is one grid cell wide. The panel starts on page 2 of 4 at x = -180 with a clip
        // offset of one page width, the same values ResetScrollPosition sets again in the
        // zero-delay callback.
        chara_page_width = detail_scroll_obj.GetComponent<UIGrid>().cellWidth;
        scroll_default_pos_x = 250.0f;
        currentPageNum = 2;
        maxPageNum = 4;
        // Turning the object off and on again reruns its disable and enable handlers before it is
        // left active.
        detail_scroll_obj.SetActive(true);
        detail_scroll_obj.SetActive(false);
        detail_scroll_obj.SetActive(true);
        SwitchScrollPageLamp();
        Vector3 scroll_pos = detail_scroll_obj.transform.localPosition;
        detail_scroll_obj.transform.localPosition = new Vector3(-180f, scroll_pos.y, scroll_pos.z);
        UIPanel panel = detail_scroll_obj.GetComponent<UIPanel>();
        Vector2 clipTmp = panel.clipOffset;
        panel.clipOffset = new Vector2(chara_page_width, clipTmp.y);
        index = view_index;
        Pair<int, GachaResultModel.GachaResultDetail> result = CharaIter[index];
        ShowCharaInfo(result);
        SetState(result);
        this.WaitThenCallbackRoutine(0f, () => {
                CheckMovePageBtnsState();
                ResetScrollPosition();
        });
    }

    void OnDisable() {
        // Leaving the view puts the scroll back at the default x of 250. The clip offset is not
        // changed.
        Vector3 scroll_pos = detail_scroll_obj.transform.localPosition;
        detail_scroll_obj.transform.localPosition = new Vector3(scroll_default_pos_x, scroll_pos.y, scroll_pos.z);
    }

    void Update() {
        CheckCurrentPage();
    }

    public void ShowCharaInfo(Pair<int, GachaResultModel.GachaResultDetail> result) {
        StartCoroutine(ShowCharaInfo(result.Item1, result.Item2));
    }

    private IEnumerator ShowCharaInfo(int chara_id, GachaResultModel.GachaResultDetail result) {
        ContentStamp.SetActive(false);
        ContentStatus.SetActive(false);
        CharTemplateUI chara_view_ui;
        if(result.IsBreak) {
            chara_view_ui = Content.GetComponent<GachaCharLimitBreakTemplateUI>();
        } else {
            chara_view_ui = Content.GetComponent<GachaCharTemplateUI>();
        }

        yield return null;
        // Limit-break results first download the full-size image from the image host into
        // limitBreakCharaTexture, which is set to null if the request reports an error. The
        // template image load starts only after that.
        if(result.IsBreak) {
            string path = string.Format("{0}/character/fullsize/{1}.png", EnvironmentConfig.ImageHostURL, result.id);
            using(var www = new WWW(path)) {
                yield return www;
                if(string.IsNullOrEmpty(www.error)) {
                    limitBreakCharaTexture.mainTexture = www.texture;
                } else {
                    limitBreakCharaTexture.mainTexture = null;
                }
                yield return null;
            }
        }
        // The loading indicator, content, sounds, voice and delayed status all come from the load
        // callback. UpdateCharaInfo is called as soon as the load coroutine has been started,
        // without waiting for that callback.
        StartCoroutine(chara_view_ui.LoadCharaImage(result.id, () => {
            BaseSingleton<Loading>.Get().SetActive(false);
            Content.SetActive(true);
            SoundManager.instance.PlaySE(SoundManager.SELabel.SE_GACHA_APPEARANCE);
            StartCoroutine(delayContentStatus());
            
			SoundManager.instance.PlayVoice("cv_"+result.id+"_l");
        }));
        chara_view_ui.UpdateCharaInfo(chara_id, result);
    }

    private IEnumerator delayContentStatus() {
        // The status appears 0.215 s after the content, and the stamp after six more end-of-frame
        // waits. The effect shows only if CurrentState is still LimitBreak when the stamp
        // animation ends, so an OK press before that suppresses it.
        yield return new WaitForSeconds(0.215f);
        ContentStatus.SetActive(true);
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        ContentStamp.SetActive(true);

        Animation anim = ContentStamp.animation;
        StartCoroutine(anim.PlayWithOptions(() => {
            onCompleteLimitBreakAnimation();
            SoundManager.instance.PlaySE(SoundManager.SELabel.SE_0018,0.05f);
        }));
    }

    private void onCompletePopUpOpen() {
        Debug.Log("onCompletePopUpOpen..");
    }
    private void onCompletePopUpClose() {
        Debug.Log("onCompletePopUpClose..");
    }
    public void OnOKButtonPressed() {
        SoundManager.instance.PlaySE(SoundManager.SE_SELECT);
        // A first press in Item or LimitBreak opens the matching pop-up and falls back to Normal,
        // so the next press goes to Skip.
        switch(CurrentState) {
        case State.Item:
            popUpManager.showItem(CharaIter[view_index], onCompletePopUpOpen, onCompletePopUpClose);
            CurrentState = State.Normal;
            break;
        case State.LimitBreak:
            popUpManager.showLvUp(CharaIter[view_index], onCompletePopUpOpen, onCompletePopUpClose);
            CurrentState = State.Normal;
            break;
        case State.Normal:
            Skip();
            break;
        default:
            break;
        }
    }

    public void SetState(Pair<int, GachaResultModel.GachaResultDetail> next) {
        // An item result becomes State.Item even when it is also a limit break.
        if(next.Item2.item_container.IsItem) {
            CurrentState = State.Item;
        } else if(next.Item2.IsBreak) {
            CurrentState = State.LimitBreak;
        } else {
            CurrentState = State.Normal;
        }
    }
    public void SetState(int item1, GachaResultModel.GachaResultDetail item2) {
        SetState(new Pair<int, GachaResultModel.GachaResultDetail>(item1, item2));
    }

    public void ResetScrollPosition() {
        Vector3 scroll_pos = detail_scroll_obj.transform.localPosition;
        detail_scroll_obj.transform.localPosition = new Vector3(-180f, scroll_pos.y, scroll_pos.z);
        detail_scroll_obj.GetComponent<UIPanel>().clipOffset = new Vector2(chara_page_width, 0);
    }

    public void Skip() {
        GachaManager.instance.scenes_obj_list[3].SetActive(false);
        GachaManager.instance.scenes_obj_list[2].SetActive(true);
    }
	
    public void BackToTop() {
        GachaManager.instance.SetDispGachaWindow(1);
        GachaManager.instance.scenes_obj_list[3].SetActive(false);
        GachaManager.instance.scenes_obj_list[0].SetActive(true);
    }

    private void SwitchScrollPageLamp() {
        for (int i = 0; i < scroll_page_lamps.Length; i++) {
            // Pages count from 1 and lamps from 0, so page 2 lights lamp index 1 and every other
            // lamp gets the unlit sprite.
            if (i + 1 == currentPageNum) {
                scroll_page_lamps[i].spriteName = "page_lanp01";
            }
            else {
                scroll_page_lamps[i].spriteName = "page_lanp00";
            }
        }
    }

    private void CheckCurrentPage() {
        if (!check_current_page_flag) return;
        // The offset from the default x, d = x - 250, is compared with the nominal offset of page
        // p, -W(p-1), with a margin of 2W/3 on each side. If cellWidth were 300, on page 2 d must
        // drop below -500 to reach page 3, or rise above -100 to reach page 1. The enable position
        // x = -180 gives d = -430, which stays on page 2. At most one step is taken per frame.
        float scrollPosX = detail_scroll_obj.transform.localPosition.x;
        float margin = chara_page_width / 3.0f * 2.0f;
        if (( scrollPosX - scroll_default_pos_x ) < chara_page_width * (currentPageNum - 1) * -1.0f - margin && currentPageNum < maxPageNum) {
            currentPageNum += 1;
            SwitchScrollPageLamp();
            CheckMovePageBtnsState();
        }
        else if (( scrollPosX - scroll_default_pos_x ) > chara_page_width * (currentPageNum - 1) * -1.0f + margin && currentPageNum > 1) {
            currentPageNum -= 1;
            SwitchScrollPageLamp();
            CheckMovePageBtnsState();
        }
    }

    private void CheckMovePageBtnsState() {
        // Arrows show only where a move is possible: neither on a single page, next only on page
        // 1, and previous only on the last page.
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

    private void OnNextPage() {
        // Ignored on the last page or while a tween runs. iTween moves x one page width left over
        // 0.45 s, calling OnMovingScrollPanelPos by name on each step and OnMovingScrollPanelEnd
        // at the end.
        if (currentPageNum >= maxPageNum || !check_current_page_flag) return;
        check_current_page_flag = false;
        Vector3 scroll_pos = detail_scroll_obj.transform.localPosition;
        iTween.ValueTo(gameObject, iTween.Hash("from", (object)scroll_pos.x, "to", (object)(scroll_pos.x - chara_page_width), "time", 0.45f, "easetype", iTween.EaseType.easeInOutQuart, "onupdate", "OnMovingScrollPanelPos", "oncomplete", "OnMovingScrollPanelEnd"));
    }

    private void OnMovingScrollPanelEnd() {
        check_current_page_flag = true;
    }

    private void OnMovingScrollPanelPos(float value) {
        Vector3 objtmp = detail_scroll_obj.transform.localPosition;
        detail_scroll_obj.transform.localPosition = new Vector3(value, objtmp.y, objtmp.z);
        UIPanel panel = detail_scroll_obj.GetComponent<UIPanel>();
        Vector2 orgTmp = panel.clipOffset;
        // The clip offset runs opposite to the position as 250 - x, so x = -200 gives an offset of
        // 450.
        float tmp = 250f - value;
        panel.clipOffset = new Vector2(tmp, orgTmp.y);
    }

    private void OnPrevPage() {
        // Ignored on page 1 or while a tween runs, and moves one page width right.
        if (currentPageNum <= 1 || !check_current_page_flag) return;
        check_current_page_flag = false;
        Vector3 scroll_pos = detail_scroll_obj.transform.localPosition;
        iTween.ValueTo(gameObject, iTween.Hash("from", (object)scroll_pos.x, "to", (object)(scroll_pos.x + chara_page_width), "time", 0.45f, "easetype", iTween.EaseType.easeInOutQuart, "onupdate", "OnMovingScrollPanelPos", "oncomplete", "OnMovingScrollPanelEnd"));
    }

    private void onCompleteLimitBreakAnimation() {
        if(CurrentState == State.LimitBreak) {
            limitBreakEFF.SetActive(true);
        }
    }
}
