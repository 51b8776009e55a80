/*
 * Shows one character card at a time (picture, name and description) from a fixed table of ten
 * ids, and moves to the next card on each click. When the full-size image pool exists, Awake
 * shuffles the ids, keeping the first in place, and starts a cache load for each; failed loads
 * lower charaCnt. The card for id 1 uses the texture already on ui_tex, while other ids are loaded
 * from the pool's cache when shown. ReLoadCharaTexture waits five seconds and then repeats the
 * shuffle and the loads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharTips : MonoBehaviour
{
    /// <summary>
    /// Starts at the id count and drops on failed loads; at zero or less, OnClick falls back to
    /// index 1.
    /// </summary>
    private int charaCnt = 0;
    /// <summary>
    /// Shuffled in place; SetChara looks each id up in charaDatas by its string form.
    /// </summary>
    private List<int> charaIds = new List<int>() { 1, 31001, 41004, 42020, 43034, 43039, 51013, 52008, 53012, 242001 };

    private class CharaData
    {
        public string Id;
        public string Name;
        public string Description;

        public CharaData(string id, string name, string description)
        {
            this.Id = id;
            this.Name = name;
            this.Description = description;
        }
    }

    private Dictionary<string, CharaData> charaDatas = new Dictionary<string, CharaData>(){
        {"1", new CharaData( "1" , "ハル", "艦隊連盟の総合オペレーター。新人のオペレーションから雑務までこなしており、彼女にお世話にならないことはない\n好き：飛行艇のプラモ作り\n嫌い：炊事洗濯") },
        {"31001", new CharaData( "31001" , "レッカ", "共和国砲撃部隊の隊員。数撃ちゃ当たるを信条としており、戦場では二丁拳銃を撃ちまくっている。\n好き：可愛いぬいぐるみ\n嫌い：優柔不断な男") },
        {"41004", new CharaData( "41004" , "ケイト", "幸運の生き女神と呼ばれる新人冒険者。失敗をしてもそれが必ず好転してしまうという超幸運体質の持ち主。\n好き：人の役に立てた時\n嫌い：失敗した時の冷や汗") },
        {"42020", new CharaData( "42020" , "キリツグ", "帝国剣撃部隊第弐隊の副長。規律を重んじ剣術も基礎を徹底的に鍛えているという真面目者で剣筋に一切の迷いがない。\n好き：整理整頓\n嫌い：いい加減な行動") },
        {"43034", new CharaData( "43034" , "アヤメ", "暗殺を生業としてきた一族の姫。普段は心優しき少女だが一度仕事となれば、一片の迷いも無く相手を殺害する。\n好き：猫を撫でている時\n嫌い：猫に逃げられた時") },
        {"43039", new CharaData( "43039" , "メイク", "常識にとらわれない発想で次々に新しいものを造りだす発明家。特に魔導船関係の装備を造るのが得意。\n好き：丸くてころころした物\n嫌い：トゲトゲした物") },
        {"51013", new CharaData( "51013" , "エドワード", "最果ての空賊団の首領。史上最高額の懸賞金をかけられている空賊界の英雄的存在で、自由をこよなく愛している。\n好き：広大な空\n嫌い：狭い世界、規律") },
        {"52008", new CharaData( "52008" , "ジフィラ", "首領に絶対の忠誠を誓う、最果ての空賊団特攻隊長。船団を一人で壊滅させる程の戦闘力を持つ。\n好き：エドワードの理想\n嫌い：帝国軍") },
        {"53012", new CharaData( "53012" , "サキ", "空賊団リッパーズの首領。元は帝国の騎士であったが、戦闘を好む性格から騎士団を抜け空賊となった。\n好き：略奪\n嫌い：自分に逆らう者") },
        {"242001", new CharaData( "242001" , "ティファ", "秘境に続く幻の航路、陽の軌跡を探す冒険者。手がかりがあればどんなところにでも突っ込んでいってしまう。\n好き：蜂蜜たっぷりのトースト\n嫌い：渋柿") }
    };

    private int currentIndex = 0;
    public UITexture ui_tex;
    Texture first_chara_Tex = null;
    public UIButton ui_button;
    public UILabel label_name;
    public UILabel label_descript;

    void Awake()
    {
        // Without the pool, the list keeps its fixed order and no images are preloaded.
        if (BaseSingleton<FullSizeImagePoolLoader>.Instance != null)
        {
            int n = charaIds.Count;
            while (n > 1)
            {
                n--;
                // Range(1, n + 1) picks from 1..n, so index 0 never moves and id 1 always shows
                // first.
                int id = UnityEngine.Random.Range(1, n + 1);
                int tmp = charaIds[id];
                charaIds[id] = charaIds[n];
                charaIds[n] = tmp;
            }

            this.charaCnt = charaIds.Count;
            foreach (var item in charaIds)
            {
                StartCoroutine(InitLoadChara(item));
            }
        }
        // Keeps the scene's own texture for id 1, which is never loaded from the pool.
        first_chara_Tex = ui_tex.mainTexture;
        SetChara(charaIds[this.currentIndex]);
    }

    public void OnClick()
    {
        if (this.charaCnt <= 0)
        {
            this.currentIndex = 1;
            SetChara(this.charaIds[this.currentIndex]);
            return;
        }
        // Wraps to 0 after the last index: with 10 ids, index 9 goes to 0.
        this.currentIndex = (this.currentIndex < this.charaIds.Count - 1) ? this.currentIndex + 1 : 0;
        SetChara(this.charaIds[this.currentIndex]);
    }

    private void SetChara(int charaId)
    {
        // Ids missing from charaDatas are ignored, leaving the card unchanged.
        if (this.charaDatas.ContainsKey(charaId.ToString()))
        {
            if (charaId != 1)
            {
                StartCoroutine(SetFullCharaWeb(charaId));
            }
            else
            {
                ui_tex.mainTexture = first_chara_Tex;
                ui_tex.mainTexture.wrapMode = TextureWrapMode.Repeat;
                ui_tex.color = Color.white;
                ui_button.defaultColor = Color.white;
                this.SetCharaName(this.charaDatas[charaId.ToString()].Name);
                this.SetCharaDescription(this.charaDatas[charaId.ToString()].Description);
            }
        }
    }

    private void SetCharaName(string name)
    {
        label_name.text = name;
    }

    private void SetCharaDescription(string description)
    {
        label_descript.text = description;
    }

    //立ち絵セット
    private IEnumerator SetFullCharaWeb(int charaId)
    {
        // The name and text change only when the picture loads. On failure, once the shared
        // counter reaches the id count, OnClick moves on to the next character.
        StartCoroutine(BaseSingleton<FullSizeImagePoolLoader>.Instance.LoadImageFromCache(charaId, (Texture2D res) =>
        {
            firstLoadCnt++;
            if (res != null)
            {
                ui_tex.mainTexture = null;
                ui_tex.mainTexture = res;
                ui_tex.mainTexture.wrapMode = TextureWrapMode.Repeat;
                ui_tex.color = Color.white;
                ui_button.defaultColor = Color.white;
                this.SetCharaName(this.charaDatas[charaId.ToString()].Name);
                this.SetCharaDescription(this.charaDatas[charaId.ToString()].Description);
            }
            else
            {
                if (firstLoadCnt >= this.charaIds.Count)
                {
                    OnClick();
                }
                else
                {
                    charaCnt--;
                }
            }
        }));
        yield break;
    }

    private IEnumerator InitLoadChara(int charaId)
    {
        // Preloads one image into the pool's cache; only failures affect charaCnt.
        StartCoroutine(BaseSingleton<FullSizeImagePoolLoader>.Instance.LoadImageFromCache(charaId, (Texture2D res) =>
        {
            firstLoadCnt++;
            if (!res && firstLoadCnt < this.charaIds.Count)
            {
                charaCnt--;
            }
        }));
        yield break;
    }

    void OnDestroy()
    {
        // Releases the image pool together with this card.
        if (BaseSingleton<FullSizeImagePoolLoader>.Instance != null)
        {
            BaseSingleton<FullSizeImagePoolLoader>.Instance.Release();
        }
        first_chara_Tex = null;
    }

    /** リロード系処理群 **/
    int firstLoadCnt = 1;
    bool isReloadWait = false;

    public IEnumerator ReLoadCharaTexture()
    {
        // While a reload is already waiting, further calls return at once.
        if (this.isReloadWait)
        {
            yield break;
        }
        firstLoadCnt = 1;
        this.isReloadWait = true;
        yield return new WaitForSeconds(5.0f);
        this.isReloadWait = false;

        this.charaIds.Clear();
        this.charaIds = null;
        this.charaIds = new List<int>() { 1, 31001, 41004, 42020, 43034, 43039, 51013, 52008, 53012, 242001 };
        int n = this.charaIds.Count;
        while (n > 1)
        {
            n--;
            // Range(0, n + 1) lets index 0 move too, so after a reload id 1 need not come first.
            int k = UnityEngine.Random.Range(0, n + 1);
            int tmp = this.charaIds[k];
            this.charaIds[k] = this.charaIds[n];
            this.charaIds[n] = tmp;
        }
        this.charaCnt = this.charaIds.Count;

        foreach (var item in this.charaIds)
        {
            StartCoroutine(InitLoadChara(item));
        }
        // Shows the card at the unchanged currentIndex, which now holds whatever id the shuffle
        // put there.
        SetChara(this.charaIds[this.currentIndex]);
    }

}
