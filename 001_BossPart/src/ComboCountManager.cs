/*
 * Shows the current attack combo count as a row of digit sprites followed by a chain label, plus
 * an optional percentage bonus figure, under the top-left UI anchor. Awake builds the counter from
 * a prefab and hides it. Start looks up the bonus number widget, so SetChainComboBonus does
 * nothing until Start has found it. SetCount rebuilds the digit objects only when the number of
 * digits changes, relays them out, and assigns one sprite per character. A count of zero or less
 * hides the whole counter.
 */
using UnityEngine;
using System.Collections.Generic;


public class ComboCountManager : MonoBehaviour
{
    public static ComboCountManager instance { get; private set; }

    private GameObject comboCounterObject;
    private GameObject chainSpriteObject;
    private GameObject digitObject;
    private NguiNumberSprite chainBonus;
    private List<GameObject> digitSprites;
    /// <summary>
    /// Indexed by digit value: a character minus '0' gives 0 to 9, so '7' selects "chain_7".
    /// </summary>
    private string[] spriteName = {
        "chain_0", "chain_1", "chain_2", "chain_3", "chain_4",
        "chain_5", "chain_6", "chain_7", "chain_8", "chain_9"
    };
    private int currentCount;
    private int currentDigit;
    private GameObject comboBonusObject;


    private void Awake()
    {
        instance = this;

        GameObject rootObject = GameObject.Find(UIManager.UIFRAME_PATH + "MainPanel/Anchor Top Left");
        GameObject counterPrefab = ResourceLoader.Load<GameObject>("Prefabs/GuildBattle/UI/ComboCounter", false, false);
        comboCounterObject = GameObject.Instantiate(counterPrefab) as GameObject;
        comboCounterObject.transform.parent = rootObject.transform;
        comboCounterObject.transform.localPosition = new Vector3(0, -195, 0);
        comboCounterObject.transform.localScale = Vector3.one;
        chainSpriteObject = comboCounterObject.transform.FindChild("ChainSprite").gameObject;
        digitObject = ResourceLoader.Load<GameObject>("Prefabs/GuildBattle/UI/ChainDigitSprite", false, false);
        comboBonusObject = comboCounterObject.transform.Find("ComboBonus").gameObject;
        digitSprites = new List<GameObject>();
        // The counter stays hidden until SetCount receives a positive count.
        SetVisibility(false);
    }


    private void Start()
    {
        currentDigit = 0;
        var bonusNumber = comboCounterObject.transform.Find("ComboBonus/Number");
        if (bonusNumber != null) {
            chainBonus = bonusNumber.GetComponent<NguiNumberSprite>();
        }
    }
    
    
    private void Update()
    {
    }


    /// <summary>
    /// Lays digits out left to right from x 22 at the chain sprite's height. Each step advances by
    /// the sprite's width minus 8, so neighbours overlap slightly, and the chain sprite then moves
    /// to the end of the row. For example, two digits 40 wide sit at 22 and 54, and the chain
    /// sprite at 86.
    /// </summary>
    private void RePositionDigits()
    {
        float posX = 22;
        float posY = chainSpriteObject.transform.localPosition.y;
        float posZ = chainSpriteObject.transform.localPosition.z;

        foreach (GameObject sprite in digitSprites) {
            sprite.transform.localPosition = new Vector3(posX, posY, posZ);
            posX += sprite.GetComponent<UISprite>().localSize.x - 8;
        }
        chainSpriteObject.transform.localPosition = new Vector3(posX, posY, posZ);
    }


    private void SetVisibility(bool visibility)
    {
        NGUITools.SetActive(comboCounterObject, visibility);
    }

    public void SetChainComboBonus(float val) {

        // Values of zero or less leave the bonus as it was, hidden if it was never shown.
        if (chainBonus == null || val <= 0) {
            return;
        }
        if (!comboBonusObject.activeSelf) {
            comboBonusObject.SetActive(true);   
        }
        // The fraction is shown as a whole percentage truncated toward zero, so 0.25 displays as
        // 25.
        chainBonus.NumberValue = (int)(val * 100);
    }
    
    public void SetCount(int role, GvG.ComboStatus attackComboStatus, GvG.ComboStatus supportComboStatus)
    {
        int count = 0;
        if (attackComboStatus != null) {
            count = attackComboStatus.comboCount;
        }

        // A missing attack status counts as zero, which resets and hides the counter.
        if (count <= 0) {
            currentCount = 0;
            SetVisibility(false);
            return;
        }
        
        SetVisibility(true);
        currentCount = count;
        int length = currentCount.ToString().Length;
        // Digit objects are kept while the digit count stays the same. Going from 9 to 10 destroys
        // the single sprite, creates two, and repositions the row.
        if (length != currentDigit) {
            foreach (GameObject obj in digitSprites) {
                Destroy(obj);
            }
            digitSprites = new List<GameObject>();
            for (int i = 0; i < length; i++) {
                GameObject obj = Instantiate(digitObject) as GameObject;
                obj.transform.parent = comboCounterObject.transform;
                obj.transform.localScale = new Vector3(1, 1, 1);
                digitSprites.Add(obj);
            }
            currentDigit = length;
            RePositionDigits();
        }
        
        // Each digit sprite takes the matching character of the count's decimal string and is
        // recoloured on every call.
        for (int i = 0; i < currentDigit; i++) {
            UISprite sprite = digitSprites[i].GetComponent<UISprite>();
            char n = currentCount.ToString()[i];
            sprite.color = ColorDefine.GvGChainColor;
            sprite.spriteName = spriteName[n - '0']; // '0' = 48
        }
    }
    
    
    /// <summary>
    /// Fills the digit sprites from the leading characters of 9999, so every shown digit is a 9.
    /// Visibility is not changed here.
    /// </summary>
    public void SetCountDebug(int length)
    {
        int currentNum = 9999;
        if (length != currentDigit) {
            foreach (GameObject obj in digitSprites) {
                Destroy(obj);
            }
            digitSprites = new List<GameObject>();
            for (int i = 0; i < length; i++) {
                GameObject obj = Instantiate(digitObject) as GameObject;
                obj.transform.parent = comboCounterObject.transform;
                obj.transform.localScale = new Vector3(1, 1, 1);
                digitSprites.Add(obj);
            }
            currentDigit = length;
            RePositionDigits();
        }
        
        for (int i = 0; i < length; i++) {
            UISprite sprite = digitSprites[i].GetComponent<UISprite>();
            char n = currentNum.ToString()[i];
            sprite.spriteName = spriteName[n - '0']; // '0' = 48
        }
    }
}
