/*
 * One gacha tab. Init stores the tab's index and owning parent and wires taps to OnClick, which
 * asks the parent's GachaTabManager to select this index. SwitchTab draws the selected or
 * unselected look from this tab's entry in GachaDataModel2.TabList. It uses a loaded texture when
 * the tab has an image path and the built-in on/off sprites otherwise.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Security.Cryptography;

public class GachaTabView : MonoBehaviour
{
	private int index;
	private Transform parent;

    public UISprite tabSprite;
    public UITexture title_texture;
    public UITexture title_texture_text;
    

	// Use this for initialization
	void Start () {
	
	}

	public void Init(int index, Transform parent)
	{
		this.index = index;
		this.parent = parent;
		List<EventDelegate> list = new List<EventDelegate> ();
		EventDelegate callback = new EventDelegate ();
		callback.target = this;
		callback.methodName = "OnClick";
		list.Add (callback);
		// Replaces the trigger's whole onClick list, so a repeated Init leaves only this one
		// handler. The delegate is bound by method name, so OnClick must keep that name.
		this.GetComponent<UIEventTrigger>().onClick = list;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void OnClick()
	{
		Debug.Log ("tab click..");
		Debug.Log ("tab_name:" + this.name);
		this.parent.GetComponent<GachaTabManager> ().selectTab (this.index);
	}

	public void SwitchTab(bool switch_flg)
	{
        // index must be a valid TabList position, which means Init has to run first.
        GachaData.GachaDataModel2.TabData o = GachaData.GachaDataModel2.Instance.TabList[index];
        bool isSetTexture = false;
        bool isSetTitleTex = false;
        if (o.tabImagePath != null) {
            isSetTexture = true;
        } else {
            isSetTexture = false;
        }
        if (o.tabImagePathTitle != null) {
            isSetTitleTex = true;
        } else {
            isSetTitleTex = false;
        }
		// Selected: show the custom texture if one exists, otherwise the "tab_on" sprite.
		// Unselected: always the "tab_off" sprite, texture or not.
		if (switch_flg) {
            if (isSetTexture) {
                this.title_texture.gameObject.SetActive(true);
                this.tabSprite.gameObject.SetActive(false);
                
            } else {
                this.title_texture.gameObject.SetActive(false);
                this.tabSprite.gameObject.SetActive(true);
                this.tabSprite.spriteName = "tab_on";
            }
		}  else {
			this.tabSprite.spriteName = "tab_off";
			this.tabSprite.gameObject.SetActive(true);
			
			this.title_texture.gameObject.SetActive(false);
		}
        
        // The title text texture is shown whenever its path is set, whatever the selection state.
        if (isSetTitleTex) {
            this.title_texture_text.gameObject.SetActive(true);
        } else {
            this.title_texture_text.gameObject.SetActive(false);
        }
	}

	public void SetTexture(Texture texture)
    {
        title_texture.mainTexture = texture;
        // Clamp keeps the texture edges from wrapping. SetDimensions sizes the widget to the
        // texture's pixel size, e.g. 256 by 64.
        title_texture.mainTexture.wrapMode = TextureWrapMode.Clamp;
        title_texture.SetDimensions(texture.width, texture.height);
	}
    
    public void SetTitleTexture(Texture texture)
    {
        title_texture_text.mainTexture = texture;
        title_texture_text.mainTexture.wrapMode = TextureWrapMode.Clamp;
        title_texture_text.SetDimensions(texture.width, texture.height);
    }
}
