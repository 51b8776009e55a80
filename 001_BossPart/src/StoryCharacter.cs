/*
 * Keeps the story scene's on-screen characters in a static registry: each instance adds itself in
 * Awake and removes itself in OnDestroy, and static helpers search, sort, count, hide or destroy
 * the registered characters. CreateCharacter reuses the character already at a position or
 * instantiates the prefab. It then parents the character to a slot in
 * StoryViewController.Instance.CharPositions and takes its texture from StoryTextureDictionary by
 * charId. Each character fades in on Start with a left or right clip chosen by its slot and slides
 * with position and scale tweens in MovePosition. CheckFadeOutAnimation destroys it once a FadeOut
 * clip has finished, so that method has to be polled. Setting IsTalkChar brightens or dims the
 * texture once no animation is playing.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 引数に利用
/// </summary>
public enum StoryCharacterGetType
{
    None,
    PositionSort,
}

/// <summary>
/// ストーリー用キャラ
/// </summary>
public class StoryCharacter : MonoBehaviour
{
    /// <summary>
    /// ストーリーキャラのリスト
    /// </summary>
    static List<StoryCharacter> characterList = new List<StoryCharacter>();
    /// <summary>
    /// ストーリーキャラのリストを取得します
    /// </summary>
    public static List<StoryCharacter> CharacterList
    {
        get { return characterList; }
    }

    /// <summary>
    /// xの会話に登録されているかチェック(SE_LV用)
    /// </summary>
    public static int GetCharCount(int charId)
    {
        // Counts registered characters with this charId; nothing stops the same id from standing
        // at several positions.
        int dataCount = 0;
        for (int i = 0; i < CharacterList.Count; i++)
        {
            if (CharacterList[i].charId == charId)
            {
                dataCount++;
            }
        }

        return dataCount;
    }

    /// <summary>
    /// 指定したキャラリストを取得します
    /// </summary>
    public static List<StoryCharacter> GetCharList(StoryCharacterGetType type)
    {
        switch (type)
        {
            case StoryCharacterGetType.None:
                // Returns the live registry, not a copy, so changes made to it affect every
                // helper.
                return CharacterList;
            case StoryCharacterGetType.PositionSort:
                // ソートして取得
                List<StoryCharacter> sortList = new List<StoryCharacter>(CharacterList);
                // Exchange sort on a copy: any later entry with a lower PositionId is swapped
                // forward, so positions [3,0,2] come out as [0,2,3]. The registry's own order is
                // untouched.
                for (int i = 0; i < sortList.Count - 1; i++)
                {
                    for (int k = i + 1; k < sortList.Count; k++)
                    {
                        if (sortList[i].PositionId > sortList[k].PositionId)
                        {
                            StoryCharacter temp = sortList[i];
                            sortList[i] = sortList[k];
                            sortList[k] = temp;
                        }
                    }
                }

                return sortList;
        }

        // Any other enum value yields null.
        return null;
    }

    /// <summary>
    /// キャラクターを出現させます
    /// </summary>
    public static StoryCharacter CreateCharacter(int positionId, int charId)
    {
        // Ids below 1 create nothing and leave the slot as it is.
        if (charId < 1)
            return null;

        // 居るなら前のを使う
        StoryCharacter oldCharacter = GetCharacterFromPosition(positionId);
        StoryCharacter newCharacter = null;
        // Reusing keeps the same object, so its Start fade-in does not run again; only its parent,
        // texture, id and name are updated.
        if (oldCharacter != null)
        {
            newCharacter = oldCharacter;
        }
        else
        {
            // Instantiate runs Awake at once, which registers the character and finds its texture
            // before the fields below are set. The fade-in in Start follows later.
            newCharacter = Instantiate(Resources.Load("Prefabs/Story/StoryCharacter") as GameObject).GetComponent<StoryCharacter>();
        }


        // positionId must index CharPositions, and charId must be a key in StoryTextureDictionary.
        newCharacter.gameObject.transform.SetParent(StoryViewController.Instance.CharPositions[positionId].transform);
        newCharacter.CharTexture.mainTexture = StoryViewController.Instance.StoryTextureDictionary[charId].mainTexture;
        newCharacter.CharTexture.mainTexture.wrapMode = TextureWrapMode.Clamp;
        // Setting PositionId also flips the texture for left-side slots.
        newCharacter.PositionId = positionId;
        newCharacter.charId = charId;
        newCharacter.transform.localPosition = Vector3.zero;
        newCharacter.transform.localScale = Vector3.one;
        newCharacter.name = "Character" + charId;

        return newCharacter;
    }

    /// <summary>
    /// 出現しているキャラを取得
    /// </summary>
    public static StoryCharacter GetCharacterFromPosition(int positionId)
    {
        for (int i = 0; i < characterList.Count; i++)
        {
            // The first character registered at this position wins.
            if (characterList[i].positionId == positionId)
            {
                return characterList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// キャラを初期化する
    /// </summary>
    public static void InitCharacter()
    {
        for (int i = 0; i < characterList.Count; i++)
        {
            GameObject.Destroy(characterList[i].gameObject);
        }

        // Destroy is deferred to the end of the frame, so the list is cleared here instead of
        // waiting for each OnDestroy to remove its own entry.
        characterList.Clear();
    }

    
    /// <summary>
    /// ストーリー終了時に呼んでください
    /// </summary>
    public static void OnStoryEnd()
    {
        InitCharacter();
    }

    /// <summary>
    /// アニメーションしているかどうか
    /// </summary>
    public static bool IsCharAnimation()
    {
        for (int i = 0; i < characterList.Count; i++)
        {
            // True while any character's Animation plays any clip, fades included.
            if (characterList[i].anim.isPlaying)
                return true;
        }

        return false;
    }

    /// <summary>
    /// キャラクターの移動とフェードのアニメーションしているかどうか
    /// </summary>
    public static bool IsCharSlideAnimation()
    {
        for (int i = 0; i < characterList.Count; i++)
        {
            if (characterList[i].IsFadeAnimation)
                return true;

            if (characterList[i].IsMove)
                return true;
        }

        return false;
    }

    /// <summary>
    /// すべてのキャラオブジェクトを非アクティブにする(スキップ時用)
    /// </summary>
    public static void CharaObjectArrayNonActive()
    {
        for (int i = 0; i < characterList.Count; i++)
        {
            // Passes no chara_id, so the default of 0 deactivates every character.
            CharaObjectActive(characterList[i].gameObject);
        }
    }

    /// <summary>
    /// キャラオブジェクトをアクティブにする
    /// </summary>
    private static void CharaObjectActive(GameObject target, int chara_id = 0)
    {
        bool obj_act_flag = false;    // true:活動

        // Only a positive id activates the object.
        if (chara_id > 0)
        {
            obj_act_flag = true;
        }

        target.SetActive(obj_act_flag);
    }


    /// <summary>
    /// Set by IsTalkChar and consumed in Update once no animation is playing, so a recolor waits
    /// for fades to finish.
    /// </summary>
    private bool isChangeTalkColor;
    private bool isTalkChar;
    /// <summary>
    /// 会話をしているキャラかどうか
    /// </summary>
    public bool IsTalkChar
    {
        get { return isTalkChar; }
        // Assigning even the current value schedules a recolor.
        set { isTalkChar = value; isChangeTalkColor = true; }
    }

    /// <summary>
    /// 場所
    /// </summary>
    private int positionId = -1;
    /// <summary>
    /// 場所を取得、初期化する関数だけが設定出来ます
    /// </summary>
    public int PositionId
    {
        get { return positionId; }
        private set
        {
            positionId = value;

            // Left-half slots mirror the texture horizontally; right-half slots show it unflipped.
            if (IsLeftPosition)
            {
                CharTexture.flip = UIBasicSprite.Flip.Horizontally;
            }
            else
            {
                CharTexture.flip = UIBasicSprite.Flip.Nothing;
            }
        }
    }

    private int charId = -1;
    /// <summary>
    /// キャラID
    /// </summary>
    public int CharId
    {
        get { return charId; }
    }

    private UITexture texture;
    /// <summary>
    /// テクスチャ
    /// </summary>
    public UITexture CharTexture
    {
        get { return texture; }
    }

    private Animation anim;
    /// <summary>
    /// アニメーション
    /// </summary>
    public Animation Anim
    {
        get { return anim; }
    }

    /// <summary>
    /// 左の座標にいるかどうか
    /// </summary>
    public bool IsLeftPosition
    {
        // Half the slot count divides left from right. With 6 slots, 0-2 are left and 3-5 right;
        // with 5 slots, 5/2 = 2, so 0-1 are left and 2-4 right. The initial -1 counts as left.
        get { return positionId < StoryViewController.Instance.CharPositions.Length / 2; }
    }
    /// <summary>
    /// 右の座標にいかにいるかどうか
    /// </summary>
    public bool IsRightPosition
    {
        get { return positionId >= StoryViewController.Instance.CharPositions.Length / 2; }
    }

    /// <summary>
    /// 移動しているかどうか
    /// </summary>
    public bool IsMove
    {
        // True from MovePosition until the position tween finishes and OnPositionChangeFinish
        // clears it.
        get { return tweenPosition != null; }
    }

    /// <summary>
    /// フェードが終わったら入れるアニメーション
    /// </summary>
    private string fadeFinishAnimation;
    /// <summary>
    /// フェードが終わったら入れるアニメーションを取得か設定します
    /// </summary>
    public string FadeFinishAnimation
    {
        get { return fadeFinishAnimation; }
        set { fadeFinishAnimation = value; }
    }

    /// <summary>
    /// 左から右にかけて移動のトゥイーン
    /// </summary>
    private TweenPosition tweenPosition;
    /// <summary>
    /// 大きさのトゥイーン
    /// </summary>
    private TweenScale tweenScale;

    /// <summary>
    /// 処理フレーム中にインスタンスを作った場合はTrue
    /// </summary>
    private bool isCreateFrame;
    /// <summary>
    /// True from Awake until Start has run.
    /// </summary>
    public bool IsCreateFrame
    {
        get { return isCreateFrame; }
    }

    /// <summary>
    /// フェードアウトしていくならtrue
    /// </summary>
    private bool isFadeOut;

    /// <summary>
    /// Chooses the fade-in clip by side, so PositionId must already be set.
    /// </summary>
    private void PlayFadeInAnimation()
    {
        if (IsLeftPosition)
        {
            anim.Play("Story_LeftCharaToIn");
        }
        else
        {
            anim.Play("Story_RightCharaToIn");
        }
    }

    void OnDestroy()
    {
        characterList.Remove(this);
    }

    void Awake()
    {
        isCreateFrame = true;
        characterList.Add(this);

        anim = this.gameObject.GetComponent<Animation>();
        // The prefab needs a Parent/Body child with a UITexture; the PositionId setter uses it.
        texture = gameObject.transform.Find("Parent/Body").GetComponent<UITexture>();
    }


    void Start()
    {
        // Start runs once per object, so only newly instantiated characters fade in.
        FadeIn();
        isCreateFrame = false;
    }

    /// <summary>
    /// 消す
    /// </summary>
    public void Delete()
    {
        Object.Destroy(this.gameObject);
    }

    /// <summary>
    /// フェード中かどうか
    /// </summary>
    public bool IsFadeAnimation
    {
        get { return IsFadeOutAnimation || IsFadeInAnimation; }
    }

    /// <summary>
    /// フェードアウト中かどうか
    /// </summary>
    public bool IsFadeOutAnimation
    {
        get { return anim.IsPlaying("Story_LeftCharaToOut") || anim.IsPlaying("Story_RightCharaToOut"); }
    }

    /// <summary>
    /// フェードイン中かどうか
    /// </summary>
    public bool IsFadeInAnimation
    {
        get { return anim.IsPlaying("Story_LeftCharaToIn") || anim.IsPlaying("Story_RightCharaToIn"); }
    }

    private void PlayFadeOutAnimation()
    {
        if (IsLeftPosition)
        {
            anim.Play("Story_LeftCharaToOut");
        }
        else
        {
            anim.Play("Story_RightCharaToOut");
        }
    }

    private void OnPositionChangeFinish()
    {
        // Removing the finished tween component and clearing the field makes IsMove false.
        Destroy(tweenPosition);
        tweenPosition = null;
    }
    private void OnScaleChangeFinish()
    {
        Destroy(tweenScale);
        tweenScale = null;
    }

    /// <summary>
    /// 立っている場所を移動する
    /// </summary>
    public void MovePosition(int targetPosition)
    {
        // Moving to the current slot does nothing.
        if (positionId == targetPosition)
            return;

        // Stops any fade so it does not run while the tweens move the character.
        anim.Stop();
        // SetParent keeps the world position, so the local position becomes the offset from the
        // new slot. The tweens then slide it to zero and restore scale 1 over 0.3 seconds.
        gameObject.transform.SetParent(StoryViewController.Instance.CharPositions[targetPosition].transform);

        this.tweenScale = TweenScale.Begin(this.gameObject, 0.3f, Vector3.one);
        this.tweenScale.SetOnFinished(OnScaleChangeFinish);
        this.tweenPosition = TweenPosition.Begin(this.gameObject, 0.3f, Vector3.zero);
        this.tweenPosition.SetOnFinished(OnPositionChangeFinish);
        // Set last so the flip matches the new side.
        this.PositionId = targetPosition;
    }

    /// <summary>
    /// キャラをフェードアウトさせる
    /// </summary>
    public void FadeOut()
    {
        // Marks the character for CheckFadeOutAnimation.
        isFadeOut = true;
        PlayFadeOutAnimation();
    }
    /// <summary>
    /// キャラをフェードインさせる
    /// </summary>
    public void FadeIn()
    {
        PlayFadeInAnimation();
    }

    /// <summary>
    /// Returns true only on the poll where a requested fade-out has stopped playing, and destroys
    /// the character at that point; before FadeOut is called it returns false.
    /// </summary>
    public bool CheckFadeOutAnimation()
    {
        if (!isFadeOut)
        {
            return false;
        }

        if (IsFadeOutAnimation == false)
        {
            Delete();
            return true;
        }

        return false;
    }

    void Update()
    {
        if (isChangeTalkColor)
        {
            // Applies the color once animation stops: 1.0 for the talker and 0.5 grey for the
            // others, keeping the alpha.
            if (Anim.isPlaying == false)
            {
                isChangeTalkColor = false;
                float changeColor = isTalkChar ? 1.0f : 0.5f;
                CharTexture.color = new Color(changeColor, changeColor, changeColor, CharTexture.color.a);
            }
        }
    }
}
