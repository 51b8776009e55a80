using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GachaPopUpBase : MonoBehaviour
{
	/// <summary>
	/// The Fix methods recompute this sprite's size to enclose the labels and buttons, then pin
	/// button_close to its top-right corner.
	/// </summary>
	public UISprite sprite_bg;
	public UIButton button_close;
	public UIButton button_ok;
	public UIButton button_cancel;
	public UILabel label_title;
	public UILabel label_message;

	/// <summary>
	/// Click handlers stay null until a caller assigns them; the matching Action method then does
	/// nothing.
	/// </summary>
	public System.Action action_close;
	public System.Action action_cancel;
	public System.Action action_ok;

	/// <summary>
	/// Run by OpenCallBack and CloseCallBack; ResetActions clears them together with the click
	/// handlers.
	/// </summary>
	public System.Action action_open_anim;
	public System.Action action_close_anim;

	static int BUTTON_MAX_LENGTH = 400;
	
	private System.Action start_action;
	private System.Action fix_action;

	void Start()
	{
	}

	public void SetDefaultAction()
	{
		// Assigning onClick replaces any click handlers the prefab gave the button with this
		// single callback; a missing child name makes FindChild return null and GetComponent
		// throw.
		transform.FindChild("ButtonClose").GetComponent<UIButton>().onClick = new EventDelegate.Callback(CloseAction).CreateEvent();
		transform.FindChild("ButtonOK").GetComponent<UIButton>().onClick = new EventDelegate.Callback(OKAction).CreateEvent();
		transform.FindChild("ButtonCancel").GetComponent<UIButton>().onClick = new EventDelegate.Callback(CancelAction).CreateEvent();
	}

	/// <summary>
	/// Waits until the end of the current frame, after rendering, then runs the action if it is not
	/// null.
	/// </summary>
	IEnumerator DelayFix(System.Action action)
	{
		yield return new WaitForEndOfFrame();
		if (action != null)
		{
			action();
		}
	}

	public void FixAction()
	{
		if (fix_action != null)
		{
			fix_action();
		}
	}

	public void FixMessageOKButton()
	{
		// The closure reads label sizes when it runs, so set the message text before FixAction is
		// called.
		fix_action = () => {
			button_ok.gameObject.SetActive(true);
			button_cancel.gameObject.SetActive(false);
			label_title.gameObject.SetActive(false);

			int height_message = label_message.height;
			int height_button = button_ok.GetComponent<UISprite>().height;
			int width_button = button_ok.GetComponent<UISprite>().width;
			// Width is the message width plus 50, then 150 more when under 810: a 600-wide message
			// gives 650, then 800; a 900-wide message stays at 950.
			int dimensionW = label_message.width + 50;
			Debug.Log("dimensionW:" + dimensionW);
			if (dimensionW < 810)
			{
				dimensionW = dimensionW + 150;
			}
			// Height stacks the message, two font sizes of padding and one and a half button
			// heights: message 100, font 30, button 80 gives 100+60+120 = 280.
			int dimensionH = (int)(height_message + label_message.fontSize*2 +height_button*1.5f);
			sprite_bg.SetDimensions(dimensionW,dimensionH);

			int labelFix = label_message.fontSize;
			// The button's bottom edge sits one font size above the background's bottom: with 280,
			// 80 and 30, y = -140+40+30 = -70.
			button_ok.transform.localPosition = new Vector3(0,-dimensionH/2 + height_button*0.5f + labelFix,0);
			// The message's top edge sits one font size below the background's top: 140-30-50 =
			// 60, so a 100-high label spans 10 to 110.
			label_message.transform.localPosition = new Vector3(0,dimensionH/2 - label_message.fontSize -label_message.height/2,0);
			// Places the close button flush inside the background's top-right corner, offset by
			// half its own size.
			button_close.transform.localPosition = new Vector3(dimensionW*0.5f -  button_close.GetComponent<UISprite>().width*0.5f,dimensionH*0.5f -  button_close.GetComponent<UISprite>().height*0.5f,0);
		};
	}

	public void FixMessageDoubleButton()
	{
		fix_action = () => {
			button_ok.gameObject.SetActive(true);
			button_cancel.gameObject.SetActive(true);
			label_title.gameObject.SetActive(true);
			
			int height_message = label_message.height;
			int height_title = label_title.height;
			int height_button = button_ok.GetComponent<UISprite>().height;
			int width_button = button_ok.GetComponent<UISprite>().width;
			
			int dimensionW = 0;
			// dimensionW becomes the larger of the title width and the message width, each plus
			// 50.
			int dimensionMesageW = label_title.width + 50;
			int dimensionTitleW = label_message.width + 50;

			if (dimensionMesageW > dimensionTitleW)
			{
				dimensionW = dimensionMesageW;
			}else{
				dimensionW = dimensionTitleW;
			}
			Debug.Log("dimensionW:" + dimensionW);
			if (dimensionW < 810)
			{
				dimensionW = dimensionW + 150;
			}
			// Three font sizes of padding here: message 100, title 40, font 30, button 80 gives
			// 100+40+90+120 = 350.
			int dimensionH = (int)(height_message + height_title + label_message.fontSize*3 + height_button*1.5f);
			sprite_bg.SetDimensions(dimensionW,dimensionH);
			
			int labelFix = label_message.fontSize;
			// Buttons sit at ±0.75 button widths, leaving half a button width between them; their
			// y depends only on the message height, not on dimensionH.
			button_ok.transform.localPosition = new Vector3(width_button*0.75f,-height_message*0.5f-height_button*0.5f,0);
			button_cancel.transform.localPosition = new Vector3(-width_button*0.75f,-height_message*0.5f-height_button*0.5f,0);
			
			// With height 350, font 30 and title 40 the title centre is 125, spanning 105 to 145;
			// the message centre is 125-20-30-50 = 25, leaving a 30 gap below the title.
			Vector3 titlePos = new Vector3(0,dimensionH/2 - labelFix - height_title/2,0);
			label_title.transform.localPosition = titlePos;
			label_message.transform.localPosition = new Vector3(0,titlePos.y -height_title/2 - labelFix - height_message/2,0);
			button_close.transform.localPosition = new Vector3(dimensionW*0.5f -  button_close.GetComponent<UISprite>().width*0.5f,dimensionH*0.5f -  button_close.GetComponent<UISprite>().height*0.5f,0);
		};
	}

	/// <summary>
	/// Lays out immediately rather than through fix_action: the button goes below the message, the
	/// title above it, and the background height comes from the distance between the two.
	/// </summary>
	public void FixOKButton()
	{
		button_ok.gameObject.SetActive(true);
		button_cancel.gameObject.SetActive(false);

		int height = label_message.height;
		int button_height = button_ok.GetComponent<UISprite>().height;
		int button_width = button_ok.GetComponent<UISprite>().width;
		button_ok.transform.localPosition = new Vector3(0,-height*0.5f-button_height*0.5f,0);
		label_title.transform.localPosition = new Vector3(0,height*0.5f +button_height,0);

		// With message height 100 and button 80, the button is at -90 and the title at 130, so
		// dimensionH = 220.
		float dimensionH = label_title.transform.localPosition.y - button_ok.transform.localPosition.y;
		int dimensionW = 0;

		int dimensionTitleW = label_title.width + 50;
		int dimensionMessageW = label_message.width + 50;
		// The two conditions cover every case, so dimensionW is never left at 0.
		if (dimensionTitleW > dimensionMessageW)
		{
			dimensionW = dimensionTitleW;
		}
		if (dimensionMessageW >= dimensionTitleW)
		{
			dimensionW = dimensionMessageW;
		}
		// Widths up to and including 810 get 150 more; exactly 810 becomes 960.
		if (dimensionW <= 810)
		{
			dimensionW = dimensionW + 150;
		}
		// Continuing the example with font 30: 220+40+15+50 = 325.
		int dimensionWH = (int)(dimensionH + button_height*0.5f +label_title.fontSize*0.5f + 50);
		sprite_bg.SetDimensions(dimensionW,dimensionWH);
		button_close.transform.localPosition = new Vector3(dimensionW*0.5f -  button_close.GetComponent<UISprite>().width*0.5f,dimensionWH*0.5f -  button_close.GetComponent<UISprite>().height*0.5f,0);
	}

	public void FixCancelButton()
	{
	}


	public void FixDoubleButton()
	{
		button_ok.gameObject.SetActive(true);
		button_cancel.gameObject.SetActive(true);
		int height = label_message.height;
		int button_height = button_ok.GetComponent<UISprite>().height;
		int button_width = button_ok.GetComponent<UISprite>().width;
		button_ok.transform.localPosition = new Vector3(button_width*0.75f,-height*0.5f-button_height*0.5f,0);
		button_cancel.transform.localPosition = new Vector3(-button_width*0.75f,-height*0.5f-button_height*0.5f,0);
		label_title.transform.localPosition = new Vector3(0,height*0.5f +button_height,0);

		float dimensionW = button_ok.transform.localPosition.x - button_cancel.transform.localPosition.x;
		float dimensionH = label_title.transform.localPosition.y - button_ok.transform.localPosition.y;

		// Width comes from the button positions, not the labels: button width 200 puts the buttons
		// at ±150, a span of 300, plus 400 gives 700.
		int dimensionWfix = (int)(dimensionW + button_width*2);	
		int dimensionWH = (int)(dimensionH + button_height*0.5f +label_title.fontSize*0.5f + 50);
		sprite_bg.SetDimensions(dimensionWfix,dimensionWH);
		button_close.transform.localPosition = new Vector3(dimensionWfix*0.5f -  button_close.GetComponent<UISprite>().width*0.5f,dimensionWH*0.5f -  button_close.GetComponent<UISprite>().height*0.5f,0);
	}

	public void FixCloseButton()
	{
	}

	/// <summary>
	/// These wrappers do nothing while their delegate is null, so a click before a handler is
	/// assigned has no effect.
	/// </summary>
	public void CloseAction()
	{
		if (action_close != null)
		{
			action_close();
		}
	}
	public void CancelAction()
	{
		if (action_cancel != null)
		{
			action_cancel();
		}
	}

	public void OKAction()
	{
		if (action_ok != null)
		{
			action_ok();
		}
	}

	public void OpenCallBack()
	{
		if (action_open_anim != null)
		{
			action_open_anim();
		}
	}

	public void CloseCallBack()
	{
		if (action_close_anim != null)
		{
			action_close_anim();
		}
	}

	/// <summary>
	/// fix_action is not cleared, so a stored layout survives a reset.
	/// </summary>
	public void ResetActions()
	{
		action_close = null;
		action_cancel = null;
		action_ok = null;
		action_open_anim = null;
		action_close_anim = null;
	}
}
