/*
 * Shows a GvE point total as coloured digit sprites next to a point label at the bottom-left UI
 * anchor. Whenever the value rises, each digit pops from 1.3 scale back to normal over half a
 * second. SetCount ignores repeats and hides and resets on zero or any decrease. Otherwise it
 * cancels running tweens, rebuilds the digit objects only when the digit count changes, and
 * colours every digit by the total's band.
 */
using UnityEngine;
using System.Collections.Generic;

public class GvEPointManager : MonoBehaviour
{
    public static GvEPointManager instance { get; private set; }

    private GameObject gvePointObject;
    private GameObject pointSpriteObject;
    private GameObject digitObject;
    private List<GameObject> digitSprites;
    private string[] spriteName = {
        "chain_0", "chain_1", "chain_2", "chain_3", "chain_4",
        "chain_5", "chain_6", "chain_7", "chain_8", "chain_9"
    };
    private int currentCount;
    private int currentDigit;
    
    /// <summary>
    /// Tweens started by the previous SetCount; they are cancelled before new ones start so an
    /// unfinished pop does not fight the next.
    /// </summary>
    List<LTDescr> arAnim = new List<LTDescr>();


    private void Awake()
    {
        instance = this;
        
        GameObject rootObject = GameObject.Find(UIManager.UIFRAME_PATH + "MainPanel/Anchor Bottom Left");
        GameObject gvePointPrefab = ResourceLoader.Load<GameObject>("Prefabs/GuildBattle/UI/GvEPoint", false, false);
        gvePointObject = GameObject.Instantiate(gvePointPrefab) as GameObject;
        gvePointObject.transform.parent = rootObject.transform;
        gvePointObject.transform.localPosition = new Vector3(105, 218, 0);
        gvePointObject.transform.localScale = new Vector3(0.87f, 0.87f, 0);
        pointSpriteObject = gvePointObject.transform.FindChild("PointSprite").gameObject;
        digitObject = ResourceLoader.Load<GameObject>("Prefabs/GuildBattle/UI/ChainDigitSprite", false, false);
        digitSprites = new List<GameObject>();
        SetVisibility(false);
    }


    private void Start()
    {
        currentDigit = 0;
    }


    private void RePositionDigits()
    {
        // Each digit gets a centred 57 by 40 rect placed at posX plus 26, stepping 50 per digit
        // from 28. The label follows 3 lower. For three digits, centres fall at 54, 104 and 154,
        // with the label at x 178.
        float posX = 28;
        float posY = 8;
        float posZ = pointSpriteObject.transform.localPosition.z;

        foreach (GameObject digitObj in digitSprites) {
            UISprite sprite = digitObj.GetComponent<UISprite>();
            sprite.SetRect(posX, 0f, 57, 40);
            sprite.pivot = UIWidget.Pivot.Center;
            digitObj.transform.localPosition = new Vector3(posX + 26, posY, posZ);
            posX += 50;
        }
        pointSpriteObject.transform.localPosition = new Vector3(posX, posY-3, posZ);
    }
    
    
    private void SetVisibility(bool visibility)
    {
        NGUITools.SetActive(gvePointObject, visibility);
    }


    public void SetCount(int comboCount)
    {
        // A repeated value changes nothing and plays no pop.
        if (comboCount == currentCount) {
            return;
        }
        
        // Zero or any decrease hides the display and resets currentCount, so the next positive
        // value shows again. For example, 500 then 300 hides it, and a later 300 reappears because
        // currentCount is then 0.
        if (comboCount == 0 || comboCount < currentCount) {
            currentCount = 0;
            SetVisibility(false);
            return;
        }
        
        //前回アニメーションキャンセル
        for (int i = 0; i < arAnim.Count; i++) {
            if (arAnim[i] != null)
            {
                arAnim[i].cancel();
            }
        }
        arAnim.Clear ();

        SetVisibility(true);
        currentCount = comboCount;
        int length = currentCount.ToString().Length;
        if (length != currentDigit) {
            foreach (GameObject digitObj in digitSprites) {
                Destroy(digitObj);
            }
            digitSprites = new List<GameObject>();
            for (int i = 0; i < length; i++) {
                GameObject digitObj = Instantiate(digitObject) as GameObject;
                digitObj.transform.parent = gvePointObject.transform;
                digitObj.transform.localScale = new Vector3(1, 1, 1);
                digitSprites.Add(digitObj);
            }
            currentDigit = length;
            RePositionDigits();
        }
        
        for (int i = 0; i < currentDigit; i++) {

            // The Vector2 converts to a Vector3 with z 0 before the tween scales it back to 1.
            digitSprites [i].transform.localScale = new Vector2 (1.3f, 1.3f);
            arAnim.Add(LeanTween.scale (digitSprites [i], new Vector2 (1f, 1f), 0.5f));
            
            UISprite sprite = digitSprites[i].GetComponent<UISprite>();
            char n = currentCount.ToString()[i];
            sprite.spriteName = spriteName[n - '0']; // '0' = 48
            ChangeColor(sprite);
        }
    }
    
    
    /// <summary>
    /// Colour bands are below 1000, 1000 to 2999, 3000 to 4999, 5000 to 9999, and 10000 or more. A
    /// total of 2500 uses the second colour.
    /// </summary>
    private void ChangeColor(UISprite sprite) {
        if (currentCount < 1000) {
            sprite.color = ColorDefine.GvEPointColor1;
        }
        else if (currentCount < 3000) {
            sprite.color = ColorDefine.GvEPointColor2;
        }
        else if (currentCount < 5000) {
            sprite.color = ColorDefine.GvEPointColor3;
        }
        else if (currentCount < 10000) {
            sprite.color = ColorDefine.GvEPointColor4;
        }
        else {
            sprite.color = ColorDefine.GvEPointColor5;
        }
    }
}
