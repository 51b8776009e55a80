/*
 * Runs the dock tutorial as a per-frame state machine. Update acts on the current step by
 * disabling dock buttons, pointing a finger icon at a target or showing caption windows, then
 * moves to the next step. Pointing steps park in WAIT, and the machine leaves WAIT only when
 * SetTotorialStep assigns a new step from outside. Awake must run first to publish the instance,
 * create the hidden finger and resolve the panels that later steps search by hierarchy path.
 * Caption steps poll caption_window, which CallbackClose clears, and the last step calls the
 * tutorial step manager's Check.
 */
using System.Collections.Generic;
using UnityEngine;

public class DockTutorialManager : MonoBehaviour
{
 	/// <summary>
 	/// Update advances along this list, except that STEP16 goes to STEP17_WAIT before STEP17.
 	/// STEP3, STEP6, STEP9 and STEP12 are reached only through SetTotorialStep.
 	/// </summary>
 	public enum STEP
 	{
		INIT = 0,
		WAIT,
		TUTORIAL_STEP1,
		TUTORIAL_STEP2,
		TUTORIAL_STEP3,
		TUTORIAL_STEP4,
		TUTORIAL_STEP5,
		TUTORIAL_STEP6,
		TUTORIAL_STEP7,
		TUTORIAL_STEP8,
		TUTORIAL_STEP9,
		TUTORIAL_STEP10,
		TUTORIAL_STEP11,
		TUTORIAL_STEP12,
		TUTORIAL_STEP13,
		TUTORIAL_STEP14,
		TUTORIAL_STEP15,
		TUTORIAL_STEP15_WAIT,
		TUTORIAL_STEP16,
		TUTORIAL_STEP17_WAIT,
		TUTORIAL_STEP17,
		TUTORIAL_STEP18,
		TUTORIAL_STEP19,
		END,
 	}
 
    /// <summary>
    /// Set in Awake and returned by Instance, so it stays null until an instance has awoken.
    /// </summary>
    static DockTutorialManager dockTutorialManagerSingleton = null;
 
    private const string DEF_EXP = "40%";
    /// <summary>
    /// Assigned only in OpenCaptionWindow and cleared in CallbackClose, so the polling steps
    /// advance on the next frame whenever no window is open.
    /// </summary>
    private CaptionWindow caption_window = null;
    STEP step = STEP.INIT;
    
    GameObject fingerObject;
    
    public static DockTutorialManager Instance()
    {
        return dockTutorialManagerSingleton;
    }

    /// <summary>
    /// Hides the finger before switching, so a pointing step must show it again itself.
    /// </summary>
    public void SetTotorialStep( STEP targetStep )
    {
    	NGUITools.SetActive( fingerObject , false );
        step = targetStep;
    }
    #region
	public GameObject frame;                     // UI
    
    public GameObject shipSelectPanel;
    public GameObject partsTypeSelectPanel;
    public GameObject partsSelectPanel;
    public GameObject psTopLeft;
    public GameObject psBottomRight;
	#endregion
    
    #region --Awake / Start / Update--
    void Awake()
    {
        dockTutorialManagerSingleton = this;
        
        // The finger is created once, starts hidden and is reused by every pointing step.
        GameObject fingerPrefab = ResourceLoader.Load<GameObject>("Prefabs/Quest/FingerIcon", false, false);
        fingerObject = (GameObject)GameObject.Instantiate( fingerPrefab );
        Animation ani = fingerObject.GetComponentInChildren<Animation>();
        ani.enabled = true;
       	NGUITools.SetActive( fingerObject , false );
       	
       	// Panels assigned in the inspector are kept, and the rest are looked up under the UI
       	// frame. A missing child makes FindChild return null, so .gameObject throws.
       	if( frame == null )
       	{
       		frame = GameObject.Find( UIManager.UIFRAME_PATH );
       	}
       	if( shipSelectPanel == null )
       	{
			shipSelectPanel			= frame.transform.FindChild( "ShipSelectPanel" ).gameObject;
		}
       	if( partsTypeSelectPanel == null )
       	{
			partsTypeSelectPanel	= frame.transform.FindChild( "PartsTypeSelectPanel" ).gameObject;	
		}
      	if( partsSelectPanel == null )
       	{
			partsSelectPanel		= frame.transform.FindChild( "PartsSelectPanel" ).gameObject;
		}
       	if( psTopLeft == null )
       	{
			psTopLeft				= partsSelectPanel.transform.FindChild( "Anchor Top Left" ).gameObject;				
		}
       	if( psBottomRight == null )
       	{
			psBottomRight			= partsSelectPanel.transform.FindChild( "Anchor Bottom Right" ).gameObject;				
		}
       	
    }
    
    private void setFingerPosition( GameObject parentObject , Vector3 position )
    {
        // Assigning parent keeps the world transform, so the scale is reset to one afterwards and
        // the position is given relative to the new parent.
        fingerObject.transform.parent = parentObject.transform;
        fingerObject.transform.localPosition = position;
        fingerObject.transform.localScale = Vector3.one;
    }
    
    void Start ()
    {
        DebugUtils.Log("docktutorial awake");
		// Start runs after Awake, so any step set between the two is overwritten with INIT.
		step = STEP.INIT;
	}
	
	/// <summary>
	/// Shared timer for STEP15 and STEP17_WAIT; each resets it to zero on exit, so the next wait
	/// starts fresh.
	/// </summary>
	float WaitTime = 0.0f;
	
	void Update ()
	{
		switch ( step )
		{
		case STEP.WAIT:
			break;
		case STEP.INIT:
			
   			// INIT needs the ship selection UI already in the hierarchy, since each path is
   			// dereferenced without a null check.
   			GameObject button = shipSelectPanel.transform.FindChild( "Anchor Bottom Right/ShipDetailView(Clone)/RightButton" ).gameObject;
   			UIButton uiButton = button.GetComponent<UIButton>();
   			uiButton.isEnabled = false;
   			
   			GameObject shipSelectTexBtn = button.transform.FindChild( "Label" ).gameObject;
   			UILabel	uiLabel = shipSelectTexBtn.GetComponent<UILabel>();
            uiLabel.color=Color.grey;
            
			// The experience labels on the ship list and the detail view are both overwritten with
			// DEF_EXP.
			uiLabel = shipSelectPanel.transform.FindChild( "Anchor Top Left/GridCommonScrollPanel(Clone)/Grid/08_1001_ship000/GridShipList00/EXPLabel" ).gameObject.GetComponent<UILabel>();
			uiLabel.text = DEF_EXP;
			uiLabel = shipSelectPanel.transform.FindChild( "Anchor Bottom Right/ShipDetailView(Clone)/ExpLabel" ).gameObject.GetComponent<UILabel>();
			uiLabel.text = DEF_EXP;
			
			step = STEP.TUTORIAL_STEP1;
			break;
		case STEP.TUTORIAL_STEP1:
            if(caption_window == null)
            {
	            step = STEP.TUTORIAL_STEP2;
            }
            break;
		case STEP.TUTORIAL_STEP2:

			GameObject target = shipSelectPanel.transform.FindChild( "Anchor Bottom Right" ).gameObject;
			// Targets under a bottom-right anchor use a 180-degree z rotation here and in STEP11,
			// while top-left targets in STEP5 and STEP8 use zero.
			setFingerPosition( target , new Vector3( -380f , 82f , 1 ) );
            fingerObject.transform.localEulerAngles = new Vector3( 0 , 0 , 180f );
            NGUITools.SetActive( fingerObject , true );
            
			step = STEP.WAIT;
			
			break;
		case STEP.TUTORIAL_STEP3:
   			GameObject buttonpd = partsTypeSelectPanel.transform.FindChild( "Anchor Bottom Right/RemoveButton(Clone)" ).gameObject;

   			UIButton uiButtonpd = buttonpd.GetComponent<UIButton>();
   			uiButtonpd.isEnabled = false;
   			
   			GameObject tex = buttonpd.transform.FindChild( "Label" ).gameObject;
   			UILabel uiLabelpd = tex.GetComponent<UILabel>();
   			uiLabelpd.color = Color.grey;
			
	        step = STEP.TUTORIAL_STEP4;
	        
			break;
		case STEP.TUTORIAL_STEP4:
            if(caption_window == null)
            {
	            step = STEP.TUTORIAL_STEP5;
            }
            break;
		case STEP.TUTORIAL_STEP5:

			GameObject seleTarget = partsTypeSelectPanel.transform.FindChild( "Anchor Top Left" ).gameObject;

			setFingerPosition( seleTarget , new Vector3( 205f , -312f , 1 ) );

			fingerObject.transform.localEulerAngles = new Vector3( 0, 0 , 0 );
			
            NGUITools.SetActive( fingerObject , true );
            
			step = STEP.WAIT;
			
			break;
		case STEP.TUTORIAL_STEP6:

			step = STEP.TUTORIAL_STEP7;
			break;
		case STEP.TUTORIAL_STEP7:

            if(caption_window == null)
            {
	            step = STEP.TUTORIAL_STEP8;
            }
			break;
		case STEP.TUTORIAL_STEP8:
			
			setFingerPosition( psTopLeft , new Vector3( 175f , -314f , 1 ) );
			fingerObject.transform.localEulerAngles = new Vector3( 0 , 0 , 0 );
			NGUITools.SetActive( fingerObject , true );
			
			step = STEP.WAIT;
			
			break;
		case STEP.TUTORIAL_STEP9:

			Transform gridCommonScrollPanelCloneGrid = psTopLeft.transform.FindChild( "GridCommonScrollPanel(Clone)/Grid" );
			
			// Disables the DockPartsSelectButtonMessage component on two grid entries found by
			// fixed names; if either name is missing, the step throws.
			GameObject ownGO = gridCommonScrollPanelCloneGrid.FindChild( "8_211006_TOP" ).gameObject;
			DockPartsSelectButtonMessage partsSelectButtonMessageOwn = ownGO.GetComponent<DockPartsSelectButtonMessage>();
			partsSelectButtonMessageOwn.enabled = false;
			
			GameObject noneGO = gridCommonScrollPanelCloneGrid.FindChild( "0_TOP" ).gameObject;
			DockPartsSelectButtonMessage partsSelectButtonMessageNone = noneGO.GetComponent<DockPartsSelectButtonMessage>();
			partsSelectButtonMessageNone.enabled = false;

			step = STEP.TUTORIAL_STEP10;
			break;
		case STEP.TUTORIAL_STEP10:
            if(caption_window == null)
            {
	            step = STEP.TUTORIAL_STEP11;
            }
            break;
		case STEP.TUTORIAL_STEP11:
			
			setFingerPosition( psBottomRight , new Vector3( -280f , 85f , 1 ) );
			fingerObject.transform.localEulerAngles = new Vector3( 0 , 0 , 180f );
			NGUITools.SetActive( fingerObject , true );
			
			step = STEP.WAIT;
			break;
		case STEP.TUTORIAL_STEP12:
    		
    		step = STEP.TUTORIAL_STEP13;
			break;
		case STEP.TUTORIAL_STEP13:

			GameObject leftButton = psBottomRight.transform.FindChild( "PartsDetailView(Clone)/Base/LeftButton" ).gameObject;
			DockPartsSelectButtonMessage partsSelectButtonMessage = leftButton.GetComponent<DockPartsSelectButtonMessage>();
			partsSelectButtonMessage.enabled = false;

			step = STEP.TUTORIAL_STEP14;
			break;
			
			
		case STEP.TUTORIAL_STEP14:
			
			step = STEP.TUTORIAL_STEP15;
			break;
		case STEP.TUTORIAL_STEP15:

			WaitTime += Time.deltaTime;
			
			// With deltaTime near 1/60, the timer passes 1 after 61 frames; the step then moves on
			// and WaitTime is zeroed.
			if( WaitTime > 1 )
			{
				step = STEP.TUTORIAL_STEP15_WAIT;
				WaitTime = 0;
			}

			break;
		case STEP.TUTORIAL_STEP15_WAIT:
			// The label is searched by name across the whole scene, and the step then shows four
			// caption messages in one window.
			GameObject.Find("PartsEquipmentCountLabel").GetComponent<UILabel>().text = "1";
			List<string> mes_list1 = new List<string>();
            mes_list1.Add(DockStrings.tutorial_mes_00);
            mes_list1.Add(DockStrings.tutorial_mes_01);
            mes_list1.Add(DockStrings.tutorial_mes_02);
            mes_list1.Add(DockStrings.tutorial_mes_03);
            OpenCaptionWindow(mes_list1);
            step = STEP.TUTORIAL_STEP16;
			break;
		case STEP.TUTORIAL_STEP16:
            // Once the caption closes, the parts manager gets the ship000 standard parts and its
            // default parts, then a two-second pause follows.
            if(caption_window == null)
            {
				DockManager dockManager = DockManager.instance;
				dockManager.partsManager.bsi.SetStandardPartsName("ship000");
				dockManager.partsManager.SetShipDefaultParts();
				step = STEP.TUTORIAL_STEP17_WAIT;
            }
            break;
		case STEP.TUTORIAL_STEP17_WAIT:
			WaitTime += Time.deltaTime;

			if( WaitTime > 2 )
			{
				step = STEP.TUTORIAL_STEP17;
				WaitTime = 0;
			}

			break;
		case STEP.TUTORIAL_STEP17:

			List<string> mes_list = new List<string>();
            mes_list.Add(DockStrings.tutorial_mes_04);
            mes_list.Add(DockStrings.tutorial_mes_05);
            OpenCaptionWindow(mes_list);
			step = STEP.TUTORIAL_STEP18;
			break;
		case STEP.TUTORIAL_STEP18:
            if(caption_window == null)
            {
	            step = STEP.TUTORIAL_STEP19;
            }
            break;
            
		case STEP.TUTORIAL_STEP19:
            // Stores the finish URL on the game work before the step manager's Check, then parks
            // in END.
            BaseSingleton<GameWork>.Instance.simple_webview_url = EnvironmentConfig.DockFinishTutorial;
            BaseSingleton<TutorialStepManager>.Instance.Check();
           	step = STEP.END;
			break;
		case STEP.END:
			break;
		}
	}
    
    private void OpenCaptionWindow( List<string> mes_list )
    {
        // Each window is a new CaptionWindow component on this object, shown on the overlay layer
        // with CallbackNext and CallbackClose as its callbacks.
        CaptionWindow new_caption_window = gameObject.AddComponent<CaptionWindow>();
        caption_window = new_caption_window;
        new_caption_window.Open(mes_list.ToArray(),CallbackNext,CallbackClose,850f,200f);
        new_caption_window.ChangeLayer(FrontWindow.LayerType.OVERRAY);
    }
    private void CallbackNext()
    {
        DebugUtils.Log("next");
    }
    private void CallbackClose()
    {
        DebugUtils.Log("close");
        // Destroying the component and nulling the field lets the polling steps advance.
        Destroy(caption_window);
        caption_window = null;
    }
    #endregion
 }
