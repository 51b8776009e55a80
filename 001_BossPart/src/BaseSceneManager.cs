/*
 * Base behaviour for managers that switch between sub-scene GameObjects inside one loaded scene.
 * Awake runs shared setup and frees sounds, cached textures and loaded resources. Update turns the
 * Escape key into backAction, which SetBackAction points at OnBack. ChangeScenes activates the
 * child named "Scenes_" plus a name and pushes the previous scene onto stackScenesStack, and going
 * back pops it again. When that stack is empty, going back falls through to MyPageSceneManager's
 * scene stack and loads asynchronously; isBack stays set until that load ends, so further Escape
 * presses are ignored.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Linq;

public class BaseSceneManager : MonoBehaviour
{
	public GameObject			header;
	public GameObject			body;
	public GameObject			background;
	public Action				specialAction;
	public UILabel				messageLabel;
	public UILabel				titleLabel;
	public Action				backAction = null;

	public Scenes				currentScenes;
	public List<GameObject>		scenes_obj_list;
	public Stack< Scenes >		stackScenesStack = new Stack<Scenes>( );
	[HideInInspector]
	private bool				isBack;
	[HideInInspector]
	public bool					IsBackEnabled = true;

	public string				PageMoveCategory { get;set;}

	public bool					IsBack { get { return isBack; } }

	public virtual void Awake()
	{
		isBack = false;
		Application.targetFrameRate = 60;

		/* シーン共通の初期化処理 */
		Initialize.Check( );
		SoundManager.ReleaseAllWithoutBgm();

		//非表示の物を開放
		CacheTextureManager.CacheClearNonCommon();
		CacheTextureManager.Unload();
		ResourceLoader.Unload();
		AtlasUtil.CheckAndSetAllMaterialTexture();
		MypageNguiSetting.ResizeScreen();

		IsBackEnabled = true;
	}

	public virtual void Start()
	{
	}

	// 戦闘でここをChangeSceneしないように注意
	public virtual void Update()
	{
		// Escape acts only when IsBackEnabled is set, a backAction exists and no back step is
		// already under way.
		if ((Input.GetKeyDown(KeyCode.Escape)) && (IsBackEnabled))
		{
			DebugUtils.Log("■Update() OnBack()");
			Debug.Log("■(backAction != null)="+(backAction != null));
			Debug.Log("■Update IsBack="+IsBack);
			if (backAction != null && ! IsBack)
			{
				DebugUtils.Log("■Update() OnBack() backAction != null");
				this.backAction();
			}
		}
	}

	//共通クラスにて戻る処理を設定出来ます
	public void SetBackAction()
	{
		this.backAction = () => OnBack();
	}

	//共通クラスでの戻る処理を解除する場合に使用
	public void ReleaseBackAction()
	{
		this.backAction = null;
	}

	protected virtual void OnEnable()
	{
	}

	protected virtual void OnDestroy()
	{
	}

	//前のページ
	public void OnBack()
	{
		// Any exception during the back step is logged, and the player is sent to the MyPage scene
		// instead.
		try
		{
			IsBackEnabled = true;
			this.BackScenes();
		}
		catch(Exception e)
		{
			Debug.LogError(e.Message);
			TFSceneManager.ChangeScene("MyPage", false);
		}
	}

	private void BackScenes()
	{
		// A pending specialAction replaces one back step and is then cleared, so it runs only
		// once.
		if (specialAction != null)
		{
			specialAction();
			specialAction = null;
			return;
		}
		// isBack is raised here and lowered in every branch, except the async one, where the
		// coroutine lowers it once loading is done.
		isBack = true;
		if (stackScenesStack.Count > 0)
		{
			currentScenes.scene_obj.SetActive(false);
			SetSceneOnCurrent(stackScenesStack.Pop());
			isBack = false;
		}
		else if(MyPageSceneManager.sceneStack.Count > 0)
		{
			// If the first entry of that stack is the MyPage page, going back does nothing.
			MyPageSceneManager.Scene scene = MyPageSceneManager.sceneStack.First();
			if(scene.pageName == MyPageSceneManager.PAGE_NAMES.MyPage.ToString())
			{
				isBack = false;
				return;
			}
			AsyncOperation ao = MyPageSceneManager.BackSceneAsync();
			DebugUtils.Log("■WaitBackSceneAsyncEnd");
			StartCoroutine(WaitBackSceneAsyncEnd(ao));
		}
		else
		{
			isBack = false;
		}
	}

	private IEnumerator WaitBackSceneAsyncEnd(AsyncOperation ao)
	{
		// ロードが終わるまで待機する
		while (!ao.isDone)
		{
			yield return 0;	// 1フレーム待機する
		}
		DebugUtils.Log("■BackHardWareKeyAction = false;");
		isBack = false;
		yield break;
	}

	//アクションからの戻る
	public void OnReturn(params object[] args)
	{
		this.ReturnScenes( args );
	}
	/// <summary>
	/// Pops like a back step but hands args to the restored scene, without specialAction or the
	/// MyPage fallback; with an empty stack nothing happens.
	/// </summary>
	public void ReturnScenes(params object[] args)
	{
		DebugUtils.Log("■BaseSceneManager ReturnScenes");

		if( stackScenesStack.Count > 0 )
		{
			currentScenes.scene_obj.SetActive(false);
			Scenes prevScenes = stackScenesStack.Pop();
			prevScenes.args = args;
			SetSceneOnCurrent( prevScenes );
		}
    }

	//前のシーンに戻らず指定したシーンへ飛ばしたい時に使用
	public void ChangeScenes(string scenesName, params object[] args)
	{
		DebugUtils.Log("■BaseSceneManager ChangeScenes "+scenesName);

		// Where never returns null, so an unmatched name just leaves the current scene as it is.
		var find = scenes_obj_list.Where(obj => obj.name.Equals("Scenes_" + scenesName));
		GameObject obj_scene = find != null && find.Count() > 0? find.First():null;

		if( obj_scene == null )
			return;

		// On the first call there is no current scene, so a blank Scenes is assigned and at once
		// replaced by SetSceneOnCurrent.
		if( currentScenes != null )
		{
			if (CheckIgnoreScenes(currentScenes))
				stackScenesStack.Push(currentScenes);
			currentScenes.scene_obj.SetActive(false);
		}
		else
			currentScenes = new Scenes();

		SetSceneOnCurrent( new Scenes( scenesName, obj_scene, args ) );
	}

	private bool CheckIgnoreScenes(Scenes Scns)
	{
		// Joins the loaded level name and the sub-scene name; for example, "MyPage" + "Shop" gives
		// "MyPageShop". A match in IgnoreStringArray keeps that scene off the stack, so going back
		// skips over it.
		var FirstScene = TFSceneManager.loadedLevelName;
		var SubScene = Scns.name;
		var firstSubScene = FirstScene + SubScene;
		DebugUtils.Log("**************FirstScene.sceneName="+FirstScene);
		DebugUtils.Log("**************FirstScene.pageName="+SubScene);
		for(int i = 0; i < MyPageSceneManager.IgnoreStringArray.Length; i ++)
		{
			DebugUtils.Log("**************IgnoreStringArray[i]="+MyPageSceneManager.IgnoreStringArray[i]);
			if(firstSubScene == MyPageSceneManager.IgnoreStringArray[i])
			{
				DebugUtils.Log("======CheckIgnoreScenes : cansel "+ firstSubScene);
				return false;
			}
		}
		DebugUtils.Log("======CheckIgnoreScenes : stack "+ firstSubScene);
		return true;
	}

	/** シーン復帰時デフォルト処理 */
	public virtual void SetSceneOnCurrent(Scenes scenes)
	{
		// Args reach the scene only when non-empty, and the scene object must then carry a
		// BaseViewController.
		if( scenes == null )
			throw new UnityException( "scenes data is null." );

		/** 前画面処理時に渡された引数がある場合、渡す。 */

		if( scenes.args != null && scenes.args.Count( ) > 0 )
		{
			scenes.scene_obj.GetComponent<BaseViewController>( ).SetPageMoveArgs( scenes.args );
		}
		currentScenes = scenes;
		scenes.scene_obj.SetActive( true );
	}


	/**
	 * 	シーンを消す
	 */
	public void RemoveSceneStack( int count)
	{
		// The bottom entry is never popped: with 3 entries and count 5, two are removed and one
		// stays.
		for (int i = 0; i < count; i++)
		{
			if( stackScenesStack.Count > 1 )
			{
				stackScenesStack.Pop();
			}
			else
				break;
		}
	}
	/**
	 * 	特定シーンを消す 間は消えない
	 */
	public void RemoveSceneStack(string sceneName)
	{
		// Counts entries above the first match, so the match and those under it stay. With no
		// match, aboveCount is the full count, trimmed to leave one.
		int aboveCount = 0;
		foreach( Scenes scene in stackScenesStack)
		{
			if(scene.name.Equals(sceneName))
			{
				break;
			}
			++aboveCount;
		}
		RemoveSceneStack(aboveCount);
	}

	/** シーン引数を削除. */
	public void RemoveCurrentSceneArgs()
	{
		currentScenes.args = null;
	}

	/** 前画面シーン情報リストからシーン名を参照しインデックスを返却. */
	public int GetSceneIndex( string sceneName )
	{
		// Stack enumeration runs from the top, so index 0 is the scene a back step would return
		// to; -1 means not found.
		int index = 0;

		foreach( var scene in stackScenesStack )
		{
			if( scene.name.Equals( sceneName ) )
				return index;

			++index;
		}

		return -1;
	}

	public string GetBeforeSceneName( int index )
	{
		// index counts from the top, as in GetSceneIndex; an index past the end, or a negative
		// one, gives null.
		if( stackScenesStack.Count <= index )
		{
			return null;
		}

		int count = 0;
		foreach( var scene in stackScenesStack )
		{
			if( count == index )
				return scene.name;

			++count;
		}

		return null;
	}

	/**
	 * カメラの無効有効化
	 * @param flag
	 */
	public virtual void SwitchUICameraActivity(bool flag)
	{
		if( header != null )
			header.GetComponent<UICamera>().enabled = flag;
		if( body != null )
			body.GetComponent<UICamera>().enabled = flag;
	}

	protected void ChangeLayerRecursively(GameObject target, int layer)
	{
		target.layer = layer;
		// GetComponentsInChildren includes target itself but skips inactive children by default,
		// so those children keep their old layer.
		foreach (Transform childTr in target.GetComponentsInChildren<Transform>())
		{
			childTr.gameObject.layer = layer;
		}
	}

	public void PlayCancel()
	{
		SoundManager.PlayCancelSound();
	}

	////////////////////////////////////////////////////////////
	public class Scenes
	{
		public string		name;
		public GameObject	scene_obj;
		/// <summary>
		/// Passed to the scene's BaseViewController when it becomes current.
		/// </summary>
		public object[]		args;

		public Scenes(){ }			//復元用

		public Scenes( string name, GameObject obj = null, object[] args = null )
		{
			this.name		= name;
			this.scene_obj	= obj;
			this.args		= args;
		}
	}
}
