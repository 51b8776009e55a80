/*
 * Shows the guild's GvE rank as a number on a coloured background and plays an effect when the
 * rank changes. SetCount records the previous and new ranks, updating the display at once only
 * when the previous rank is zero. Otherwise the display waits for EmitRankChange. That method
 * spawns the up or down effect, fills it with the new rank and colour, updates the display, and
 * destroys the effect after three seconds.
 */
using System;
using UnityEngine;


public class GvERankManager : MonoBehaviour {

    public static GvERankManager instance { get; private set; }
    
    private GameObject gveRankObject;
    private NguiNumberSprite numScript;
    private int currentRank;
    private int prevRank;
    private UnityEngine.Object gve_rank_up_effect;
    private UnityEngine.Object gve_rank_down_effect;


    private void Awake()
    {
        instance = this;

        GameObject rootObject = GameObject.Find(UIManager.UIFRAME_PATH + "MainPanel/Anchor Bottom Left");
        GameObject gveRankPrefab = ResourceLoader.Load<GameObject>("Prefabs/GuildBattle/UI/GvERank", false, false);
        gveRankObject = GameObject.Instantiate(gveRankPrefab) as GameObject;
        gveRankObject.transform.parent = rootObject.transform;
        gveRankObject.transform.localPosition = new Vector3(74, 255, 0);
        gveRankObject.transform.localScale = Vector3.one;
        numScript = gveRankObject.transform.FindChild("Number").GetComponent<NguiNumberSprite>();

        gve_rank_up_effect = ResourceLoader.Load<UnityEngine.Object>("Effects/Guild_Battle/GvERankUp_Effect", true, false);
        gve_rank_down_effect = ResourceLoader.Load<UnityEngine.Object>("Effects/Guild_Battle/GvERankDown_Effect", true, false);


    }
    
    public void SetCount(int count) {
        // Each call overwrites prevRank, so two SetCount calls without an EmitRankChange between
        // them lose the earlier rank.
        prevRank = currentRank;
        currentRank = count;
        if (prevRank == 0) {
            UpdateNumber();
        }
    }
    
    public void EmitRankChange() {
        // A first rank was already shown by SetCount, and an unchanged rank needs no effect.
        if (prevRank == 0 || prevRank == currentRank) {
            return;
        }

        GameObject root = GameObject.Find(UIManager.UIFRAME_PATH);
        GameObject effect = null;
        // A numerically larger rank uses the up effect and a smaller one the down effect.
        if (prevRank < currentRank) {
            effect = Instantiate(gve_rank_up_effect) as GameObject;
        }else if(prevRank > currentRank){
            effect = Instantiate(gve_rank_down_effect) as GameObject;
        }

        effect.transform.parent = root.transform;
        effect.transform.localPosition = Vector3.zero;
        effect.transform.localScale = Vector3.one;
        effect.transform.Find("After/Number").GetComponent<NguiNumberSprite>().NumberValue = currentRank;
        effect.transform.Find("After/Background").GetComponent<UISprite>().color = ColorDefine.GetGvERankColor(currentRank);

        UpdateNumber ();
        // The effect object is removed three seconds later.
        Destroy (effect, 3);
    }
    
    private void UpdateNumber()
    {
        numScript.NumberValue = currentRank;
        gveRankObject.transform.Find("Background").GetComponent<UISprite>().color = ColorDefine.GetGvERankColor(currentRank);
    }
}
