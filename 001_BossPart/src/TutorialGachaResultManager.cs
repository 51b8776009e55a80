/*
 * Shows a fixed tutorial gacha result: on enable it turns on the loading indicator, downloads one
 * full-size character image, then (even if the download failed) reveals the main panel and plays
 * the stamp with its sounds. A four-page horizontal scroll starts on page 2. Each frame the
 * scroll's offset from its cached starting x is compared with the current page's resting position
 * to update the page number, the lamps and the next/previous buttons.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialGachaResultManager : MonoBehaviour {

    public Animation stamp;

    public GameObject detail_scroll_obj;
    public GameObject move_next_page_obj;
    public GameObject move_prev_page_obj;
    public UISprite[] scroll_page_lamps = new UISprite[4];

    public int currentPageNum { get; set; }
    public int maxPageNum { get; set; }
    
    public UITexture chara_image;
    public UIPanel main_panel;

    public GameObject charaStatus;
    void Start() {
        AnimFinishedRedraw animFinishedRedraw = charaStatus.AddComponent<AnimFinishedRedraw>();
        animFinishedRedraw.AddRedrawTarget(charaStatus);
        detail_scroll_obj.GetComponent<UIGrid>().Reposition();
    }

    private void StartResult() {
        Loading.Instance.SetActive(false);
        main_panel.gameObject.SetActive(true);

        SoundManager.instance.PlaySE(SoundManager.SELabel.SE_GACHA_APPEARANCE);

        StartCoroutine(AnimationCheck());
    }

    IEnumerator AnimationCheck() {
        yield return new WaitForSeconds(0.215f);

        SoundManager.instance.PlayVoice("cv_31001_l", 0.1f);
        stamp.gameObject.SetActive(true);
        stamp.Play();

        while(stamp.isPlaying) {
            yield return null;
        }
        SoundManager.instance.PlaySE(SoundManager.SELabel.SE_0018, 0.05f);
    }

    IEnumerator LoadCharaImage(System.Action callback = null) {
        yield return new WaitForEndOfFrame();

        string url = EnvironmentConfig.ImageHostURL + "/character/fullsize/" + 31001 + ".png";

        using (WWW www = new WWW(url)) {
            yield return www;
            // An empty error means the download succeeded; on failure the texture is cleared and
            // the flow still reaches the callback.
            if (string.IsNullOrEmpty(www.error)) {
                chara_image.mainTexture = www.texture;
            }
            else {
                chara_image.mainTexture = null;
            }
        }

        yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(0.2f);

        // With the texture swapped, finalizers are drained, a collection is forced and
        // unreferenced assets are unloaded before the callback reveals the screen.
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();
        Resources.UnloadUnusedAssets();

        yield return new WaitForEndOfFrame();

        if (callback != null) {
            callback();
        }
    }

    void OnEnable() {
        Debug.Log("++ GachaResultController");

        Loading.Instance.SetActive(true);
        
        // All page math rests on these two values: page n rests at scroll_default_pos_x minus
        // cellWidth times (n - 1).
        chara_page_width = detail_scroll_obj.GetComponent<UIGrid>().cellWidth;
        scroll_default_pos_x = detail_scroll_obj.transform.localPosition.x;

        maxPageNum = 4;
        // Page 2 matches ResetScrollPosition, which shifts the scroll one cell to the left.
        currentPageNum = 2;
        SwitchScrollPageLamp();

        main_panel.gameObject.SetActive(false);
        StartCoroutine(LoadCharaImage(StartResult));

        this.WaitThenCallbackRoutine(0f, () => {
            ResetScrollPosition();
            CheckMovePageBtnsState();
        });
    }

    /// <summary>
    /// CheckCurrentPage does nothing while this is false; OnMovingScrollPanelEnd sets it back to
    /// true.
    /// </summary>
    private bool check_current_page_flag = true;
    private float chara_page_width;
    private float scroll_default_pos_x;

    void Update() {
        CheckCurrentPage();
    }

    public void ResetScrollPosition() {
        Vector3 scrollPos = detail_scroll_obj.transform.localPosition;
        // The content moves one cell left and the clip offset one cell right by the same amount,
        // so the visible window stays put while the next cell shows through it.
        detail_scroll_obj.transform.localPosition = new Vector3(scroll_default_pos_x - chara_page_width, scrollPos.y, scrollPos.z);
        detail_scroll_obj.GetComponent<UIPanel>().clipOffset = new Vector2(chara_page_width, 0f);
    }

    void SwitchScrollPageLamp() {
        // Lamp x stands for page x + 1; with currentPageNum 2, lamp 1 gets page_lanp01 and lamps
        // 0, 2 and 3 get page_lanp00.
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
        // A page changes only once the scroll passes two thirds of a cell beyond the current
        // page's resting position.
        float pageSelectOffset = chara_page_width / 3f * 2f;

        // Example: width 600, start x 0, page 2: resting delta -600, offset 400, so a delta below
        // -1000 goes to page 3 and one above -200 to page 1; at most one step per frame.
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
        // A single page hides both buttons; otherwise the first page hides previous and the last
        // hides next.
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
        // Returns at the last page or while the flag is false; past the guard it only logs.
        if (currentPageNum >= maxPageNum || !check_current_page_flag) {
            return;
        }

        Debug.Log("OnNextPage");
    }

    void OnPrevPage() {
        if (currentPageNum <= 1 || !check_current_page_flag) {
            return;
        }
    }
}
