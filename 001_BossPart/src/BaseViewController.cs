/*
 * Base for screen controllers. It stores the arguments passed when a page is opened and plays a
 * subclass-chosen background track on enable. It also has transform and layer helpers and
 * parameterless wrappers around SoundManager, so UI events can trigger sounds by method name.
 * Subclasses override DefaultBGM to pick a track and SetPageMoveArgs to check or unpack the
 * arguments, calling the base version so PageMoveArgs stays in step.
 */
using UnityEngine;
using System;

public class BaseViewController : MonoBehaviour
{
	/// <summary>
	/// Holds the array reference as given, so callers and the PageMoveArgs getter share one array
	/// rather than a copy.
	/// </summary>
	protected object[]	  page_move_args;
	public object[] PageMoveArgs{get{return page_move_args;}}
	protected GameObject  clicked_obj;

	public virtual void Awake()
	{
	}

	protected virtual void OnEnable() 
	{
		// Runs each time the object is enabled, so a reopened page restarts its DefaultBGM; a
		// subclass that overrides OnEnable without calling base skips this.
		PlayDefaultBGM ();
	}

	public virtual void SetPageMoveArgs(object[] args)
	{
		this.page_move_args = args;
	}

	protected void ResetTransform(GameObject target, GameObject parent = null)
	{
		if (parent != null)
		{
			// Assigning transform.parent keeps the world pose, which is why the local position,
			// rotation and scale are reset afterward: the target ends on its parent's origin with
			// unit scale.
			target.transform.parent = parent.transform;
		}

		target.transform.localPosition = Vector3.zero;
		target.transform.localRotation = Quaternion.identity;
		target.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// layerを指定した階層下の全てのオブジェクトに変更する
	/// </summary>
	/// <param name="target"></param>
	/// <param name="layer"></param>
	protected void ChangeLayerRecursively(GameObject target, int layer)
	{
		target.layer = layer;
		// GetComponentsInChildren includes the target itself but, without the includeInactive
		// flag, leaves out inactive children, so those keep their old layer.
		Transform[] targetTransformArr = target.GetComponentsInChildren<Transform>();
		foreach (Transform ts in targetTransformArr)
		{
			ts.gameObject.layer = layer;
		}
	}

	/// <summary>
	/// for fallthrough
	/// </summary>
	public virtual void StoreClickedObject()
	{
		// Must run from a button's event callback, where UIButton.current names the button being
		// handled.
		clicked_obj = UIButton.current.gameObject;
	}

	private void PlaySelect()
	{
		SoundManager.PlaySelectSound();
	}
	private void PlayCancel()
	{
		SoundManager.PlayCancelSound();
	}

	// 基本
	public void PlayBGM(string bgm)
	{
		SoundManager.PlayBgm(bgm);
	}
	public void PlaySE(string se)
	{
		SoundManager.PlaySound(se, true);
	}
	
	public void PlayVoice(string voice){
		SoundManager.PlayVoice (voice, true, false);
	}

	public void PlayVoice(string voice, string identify){
		SoundManager.PlayVoice (voice, true, false);
	}

	//各VCでデフォルトのBGMを入れておくプロパティ
	protected virtual string DefaultBGM {
		get { return null;}
	}
	
	//もし、VCにDefaultBGMが入ってたらそのBGMを流す。
	public void PlayDefaultBGM(){
		// Null or empty means no track, so the base class's null default keeps a screen silent
		// unless a subclass overrides DefaultBGM.
		if(!String.IsNullOrEmpty(DefaultBGM)){
			PlayBGM(DefaultBGM);
		}
	}
	
	//その他よく使うSE
	public void PlaySESelect(){
		SoundManager.PlaySelectSound ();
	}
	public void PlaySEDecide(){
		SoundManager.PlayDecideSound ();
	}
	public void PlaySECancel(){
		SoundManager.PlayCancelSound ();
	}
	public void PlaySE0001(){
		PlaySE("se_0001");
	}
	public void PlaySE0002(){
		PlaySE("se_0002");
	}
	public void PlaySE0003(){
		PlaySE("se_0003");
	}
	
	public void PlaySE0004(){
		PlaySE("se_0004");
	}
	
	public void PlaySE0006(){
		PlaySE("se_0006");
	}
	
	public void PlaySE0007(){
		PlaySE("se_0007");
	}
	
	public void PlaySE0008(){
		PlaySE("se_0008");
	}
	public void PlaySE0009(){
		PlaySE("se_0009");
	}
	public void PlaySE0010(){
		PlaySE("se_0010");
	}
	
	public void PlaySE0011(){
		PlaySE("se_0011");
	}
	
	public void PlaySE0012(){
		PlaySE("se_0012");
	}
	
	public void PlaySE0013(){
		PlaySE("se_0013");
	}
	
	public void PlaySE0014(){
		PlaySE("se_0014");
	}
	
	public void PlaySE0015(){
		PlaySE("se_0015");
	}
	
	public void PlaySE0016(){
		PlaySE("se_0016");
	}
	
	public void PlaySE0017(){
		PlaySE("se_0017");
	}
	
	public void PlaySE0018(){
		PlaySE("se_0018");
	}
	
	public void PlaySE1001(){
		PlaySE("se_1001");
	}
	
	public void PlaySEScrollTate(){
		PlaySE("se_scroll_tate");
	}
	public void PlaySELoginBonus(){
		PlaySE("se_loginbonus_choice");
	}
	
	public void PlaySELoginBonusGet(){
		PlaySE("se_loginbonus_get");
	}
	
	public void PlaySEGachaAppearan(){
		PlaySE("se_gacha_appearance");
	}
	
	public void PlaySEBingo1Clear(){
		PlaySE("se_bingo_1clear");
	}

	public void PlaySEResultWindow(){
		PlaySE("se_result_window");
	}
	public void PlaySEResultGauge(){
		PlaySE("se_result_gage");
	}
	public void PlaySEResultCount(){
		PlaySE("se_result_count");
	}
	public void PlaySEResultLevelUp(){
		PlaySE("se_result_levelup");
	}
}
