/*
 * Scene manager for the flashback story scene. Awake shows the loading overlay, runs the
 * initialization check and publishes itself as instance. Start sets the page category for this
 * page, and each enable re-registers the back action.
 */
using UnityEngine;

public class FlashBackManager : BaseSceneManager
{
	public static FlashBackManager instance { get; private set;}
	public PlayMakerFSM fsm;

	public override void Awake()
	{
		base.Awake();
		BaseSingleton<Loading>.Instance.SetActive(true);
		Initialize.Check();

		instance = this;
	}

	public override void Start()
	{
		base.Start();
		PageMoveCategory = MyPageSceneManager.PAGE_NAMES.FlashBackStory.ToString();
	}
	protected override void OnEnable()
	{
		base.OnEnable();

		// ハードウェア端末戻るボタンの動作を設定する
		SetBackAction();

	}
}
