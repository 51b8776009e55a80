/*
 * Plays the time-up belt effect, then waits for a tap to leave the battle. StartEffect adds a
 * BeltEffect and enters Animating. Once that component reads as null, Update spawns a touch-next
 * prompt, and it does so once. Tapping the prompt closes the battle connection, points the web
 * view scene at the ready URL and changes scene. The step then moves to End, where the component
 * removes itself.
 */
using UnityEngine;

public class GvGTimeUpEffect : MonoBehaviour {
     private enum STEP
    {
        Init,
        Animating,
        End
    };

    private STEP step;

    private BeltEffect be;
    private GameObject touchNextObj;

    void Start()
    {
    }

    void Update()
    {
        switch (this.step)
        {
            case STEP.Init:
                break;
            case STEP.Animating:
                // Once touchNextObj is set, this check fails, so the prompt is not spawned again.
                if (this.be == null && this.touchNextObj == null)
                {
                    TouchNextView();
                }
                break;
            case STEP.End:
                // Destroys only this component, not its GameObject.
                Destroy(this);
                break;
            default:
                break;
        }
    }

    public void StartEffect(GameObject panelObject)
    {
        this.step = STEP.Animating;
        be = this.gameObject.AddComponent<BeltEffect>();
        be.Init(BeltEffect.TYPE.TIMEUP, panelObject);
    }

    private void TouchNextView()
    {

        var tmpPrefab = ResourceLoader.Load<GameObject>("Prefabs/SpriteAnimation/touch_next");
        touchNextObj = GameObject.Instantiate(tmpPrefab) as GameObject;

        var spNextObj = touchNextObj.transform.FindChild("Button_next").gameObject;
        var spItr = spNextObj.GetComponentsInChildren<UISprite>();
        // For each sprite under the button, a missing atlas, atlas material or material texture is
        // loaded from the Guild_text_eff resources before use.
        foreach (var itr in spItr) {
            UIAtlas atlas = itr.atlas;
            if (atlas == null) {
                var atlasGo = ResourceLoader.Load<GameObject>("Atlas/Prefabs/Guild_text_eff");
                atlas = atlasGo.GetComponent<UIAtlas>();
            }
            Material material = atlas.spriteMaterial;
            if (material == null) {
                material = ResourceLoader.Load<Material>("Atlas/Materials/Guild_text_eff");
            }
            if (material.mainTexture == null) {
                material.mainTexture = ResourceLoader.Load<Texture2D>("Atlas/Textures/Guild_text_eff");
            }
            atlas.spriteMaterial = material;
            itr.atlas = atlas;
        }
        
        var frontPanel = GameObject.Find(UIManager.UIFRAME_PATH+"FrontPanel");
        touchNextObj.transform.parent = frontPanel.transform;
        touchNextObj.transform.localPosition = new Vector3(0, 0, -200);
        touchNextObj.transform.localScale = Vector3.one;

        var childObj = touchNextObj.transform.FindChild("Button_next").gameObject;
        var msgcompo = childObj.AddComponent<UIButtonMessage>();
        
        // UIButtonMessage calls OnTouchNext on this GameObject by name, so renaming that method
        // breaks the tap.
        msgcompo.target = this.gameObject;
        msgcompo.functionName = "OnTouchNext";

        var collider = childObj.GetComponent<BoxCollider>();
        // The collider is enlarged so the tap area reaches far beyond the button itself.
        collider.size = new Vector3(1136, 1000, 1);
    }

    private void OnTouchNext()
    {
        GoBackWebView();
        step = STEP.End;
    }


    private void GoBackWebView()
    {
        // 以降はやっちゃいけない通信の遮断
        GvGNetworkManager.instance.Close();
        BaseSingleton<GameWork> .Instance.simple_webview_url = EnvironmentConfig.GvGReadyURL;
        TFSceneManager.ChangeScene(TFSceneManager.SIMPLE_WEBVIEW);
    }
}
