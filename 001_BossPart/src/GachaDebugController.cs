/*
 * Debug panel for the gacha slot. Its toggles and inputs write static fields that other gacha code
 * reads; for example, GachaResultListView swaps a result's rarity for slot_rarity while
 * is_slot_debug is set. Buttons show or hide the sub-panels, and the submit handlers parse the
 * typed numbers into the statics.
 */
using UnityEngine;
using System.Security.Cryptography;

public class GachaDebugController : MonoBehaviour
{
	[SerializeField] public GameObject SlotDebug;
	[SerializeField] public UIInput SlotRarityUIInput;
	[SerializeField] public UIInput SlotResultIDUIInput;
	[SerializeField] public UILabel IsSlotDebugLabel;
    [SerializeField] public GameObject CustomSlotDebug;
    [SerializeField] public UILabel IsCustomSlotDebugLabel;
    [SerializeField] public UILabel IsCustomSlotEffectLabel;
    [SerializeField] public UIInput Slot1UIInput;
    [SerializeField] public UIInput Slot2UIInput;
    [SerializeField] public UIInput Slot3UIInput;
    [SerializeField] public UIInput SlotLastUIInput;
    [SerializeField] public UIInput SlotDurationUIInput;
    [SerializeField] public UIInput SlotCountUIInput;
    [SerializeField] public UIInput SlotWaitUIInput;
    [SerializeField] public UIInput SlotDirUIInput;
    [SerializeField] public UIInput SlotTypeUIInput;
    [SerializeField] public UIInput SlotDelay1UIInput;
    [SerializeField] public UIInput SlotDelay2UIInput;
    [SerializeField] public UIInput SlotDelay3UIInput;
    [SerializeField] public UIInput DelayAfterUIInput;
	/// <summary>
	/// These are static, so every instance shares one set and readers need no reference to this
	/// object.
	/// </summary>
	public static bool is_slot_debug = false;
	public static int slot_rarity = 1;
	public static int slot_result_id = 0;

	// Use this for initialization
	void Start () {
		// The panel hides itself as soon as it first runs.
		this.gameObject.SetActive (false);
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void OnDebugEnable()
	{
		this.SlotDebug.SetActive (!this.SlotDebug.activeSelf);
	}

	public void OnIsSlotDebug()
	{
		ChangeFlg (ref GachaDebugController.is_slot_debug, IsSlotDebugLabel);
	}

	public void OnSubmitSlotRarity()
	{
		// UIInput.current is the input that fired this submit. The selected check keeps a submit
		// from another input from overwriting slot_rarity. int.Parse throws a FormatException on
		// non-numeric text, so the old value is kept.
		string input_text = UIInput.current.value;
		if (this.SlotRarityUIInput.selected) {
			slot_rarity = int.Parse(input_text);
		}
	}

	public void OnSubmitSlotResultId()
	{
		// Same pattern as the rarity submit, checked against the result-ID input instead.
		string input_text = UIInput.current.value;
		if (this.SlotResultIDUIInput.selected) {
			slot_result_id = int.Parse(input_text);
		}
	}

    public void OnCustomSlotDebugEnable()
    {
        this.CustomSlotDebug.SetActive (!this.CustomSlotDebug.activeSelf);
    }

	/// <summary>
	/// Flips the flag through ref, so the static field itself changes. The label turns red when the
	/// flag is on and white when it is off.
	/// </summary>
	private void ChangeFlg(ref bool flg, UILabel label)
	{
		flg = !flg;
		if (flg) {
			label.color = Color.red;
		}  else {
			label.color = Color.white;
		}
	}
}
