/*
 * Shows a rotating set of downloaded banner textures with page dots. Awake runs Init, which hides
 * disableObjectList and starts the loading coroutine. That coroutine reads Setting.txt from the
 * image host, or uses generated names when it lists none; it then downloads each texture through
 * CacheTextureManager, picks a start index, re-shows the objects, rebuilds the dots and shows the
 * first texture. Once isLoadTexture is set, Update advances on a horizontal flick or every
 * textureChangeTime seconds. OnLeftSlide and OnRightSlide only move textureIndex and fire an
 * animator trigger; the image changes when OnTextureChange is called, and further slides stay
 * blocked until OnFinish clears isMoveSlide.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//ロード時に流すバナー=====================
public class DownloadTextureSlide : MonoBehaviour
{

	#region SerializeField

	//変更時間
	[SerializeField]
	private float	textureChangeTime = 5.0f;

	//一斉に非表示にするオブジェクト(子孫も含む)
	[SerializeField]
	private List<GameObject>	disableObjectList = new List<GameObject>();


	//バナー用のTexture
	[SerializeField]
	private UITexture targetTexture;

	//ページドットのアクティブ色
	[SerializeField]
	private Color pagedotActiveColor = new Color(0.0f, 1.0f, 1.0f, 1.0f);

	//ページドットのノンアクティブ色
	[SerializeField]
	private Color pagedotInactiveColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

	//アニメーター
	[SerializeField]
	private Animator targetAnimator;

	//ページドットを格納する親オブジェクト
	[SerializeField]
	private GameObject pagedotRoot;

	//ページドットを管理するオブジェクト
	[SerializeField]
	private GameObject pagedotObject;

	#endregion SerializeField

	#region Const/Static

	//テクスチャ数。指定していない場合は本定数の個数取得する
	private const	int	TEXTURE_COUNT	= 9;

	//フリック量
	private const	int	FLICK_SLIDE	= 10;
	#endregion Const/Static


	#region Member

	//テクスチャのあるURL
	private string folderPath;

	//各タイプのTextureList
	private Texture2D[] textures;

	//テクスチャ名
	private List<string> textureNames = new List<string>();

	//ページドットのスプライト
	private UISprite[] pagedotSprites;

	//テクスチャのロードが完了したか
	private bool isLoadTexture;

	//TextureのIndex
	private int textureIndex;

	//スライドしているかどうか
	private bool isMoveSlide;

	//テクスチャを切り替える時間
	private float textureChangeTimeCount;

	//テクスチャ一覧を読み込むコルーチン
	private Coroutine loadCoroutine;

	#endregion Member


	/// <summary>
	/// URLからテクスチャをロードする
	/// </summary>
	/// <returns>The URL texture.</returns>
	IEnumerator LoadTextureData( int index )
	{
		// Fills textures[index]. The slot is set to null when the file is still not cached after
		// the wait, and SetTexture then tries this load again when that index is shown.
		var url = folderPath + textureNames[ index ].Trim( );

		if( !CacheTextureManager.ExistsCache( url ) )
		{
			CacheTextureManager.LoadTexture( url, url );
			while( true )
			{
				// The loop is checked once per frame and ends only when
				// CacheTextureManager.DownloadCount is 0. The cache is then checked again, so a
				// download that did not land leaves the slot null.
				if( CacheTextureManager.DownloadCount == 0 )
				{
					break;
				}
				yield return null;
			}
		}

		if( CacheTextureManager.ExistsCache( url ) )
		{
			this.textures[ index ] = CacheTextureManager.LoadTextureFromCache( url );
			this.textures[ index ].filterMode = FilterMode.Bilinear;
			this.textures[ index ].wrapMode = TextureWrapMode.Clamp;
		}
		else
		{
			this.textures[ index ] = null;
		}
		yield return null;
	}

	/// <summary>
	/// 各タイプテクスチャデータを取得する
	/// </summary>
	/// <returns>The texture data.</returns>
	IEnumerator LoadTextureData( )
	{
		//<####### 取得したテクスチャ一覧を取得するために取得
		textureNames.Clear( );
		WWW www = null;
		int firstTextureIndex = -1;
		using( www = new WWW( folderPath + "Setting.txt" ) )
		{
			yield return www;
			if( www.error == null )
			{
				// Entries are separated by ';' and each is split at '='. For "TextureNames=a.png,
				// b.png;FirstTexture=1", the names become "a.png" and "b.png" (trimmed, with empty
				// ones skipped) and firstTextureIndex becomes 1. A failed request leaves the name
				// list empty and the index at -1.
				var downLoadText = www.text.Split( ';' );
				for( int ii = 0; ii < downLoadText.Length; ii++ )
				{
					var data = downLoadText[ ii ].Split( '=' );
					switch( data[ 0 ].Trim( ) )
					{
						case "TextureNames":
							var downLoadTextureNames = data[ 1 ].Split( ',' );
							for( int jj = 0; jj < downLoadTextureNames.Length; jj++ )
							{
								downLoadTextureNames[ jj ] = downLoadTextureNames[ jj ].Trim( );
								if( downLoadTextureNames[ jj ] == null || downLoadTextureNames[ jj ].Length == 0 )
								{
									continue;
								}
								textureNames.Add( downLoadTextureNames[ jj ] );
							}
							break;
						case "FirstTexture":
							// TryParse writes 0 on failure. The explicit -1 is what sends a bad
							// value to the random start instead of index 0.
							if( !int.TryParse( data[ 1 ], out firstTextureIndex ) )
							{
								firstTextureIndex = -1;
							}
							break;
					}
				}
			}
		}
		//############

		//ダウンロードガチャからファイル名を取得できなかった場合は固定
		if( textureNames.Count == 0 )
		{
			// Produces LoadingImage_01.png through LoadingImage_09.png. Because of this,
			// textureNames, and so textures, is never empty, which keeps the modulo in
			// OnRightSlide and the Random.Range below valid.
			for( int ii = 0; ii < TEXTURE_COUNT; ++ii )
			{
				textureNames.Add( "LoadingImage_" + ( ii + 1 ).ToString( ).PadLeft( 2, '0' ) + ".png" );
			}
		}

		this.textures = new Texture2D[ textureNames.Count ];
		for( int ii = 0; ii < textures.Length; ii++ )
		{
			yield return StartCoroutine( LoadTextureData( ii ) );
		}

		//firstTextureIndexがあさしい範囲にある場合はランダムで決める
		if( firstTextureIndex < 0 || firstTextureIndex >= textures.Length )
		{
			// Random.Range with ints excludes the upper bound. With 9 textures and
			// FirstTexture=12, the start index is one of 0 to 8.
			this.textureIndex = UnityEngine.Random.Range( 0, textures.Length );
		}
		else
		{
			this.textureIndex = firstTextureIndex;
		}

		isLoadTexture = true;

		//一斉に表示する
		for( int ii = 0; ii < disableObjectList.Count; ii++ )
		{
			disableObjectList[ ii ].SetActive( true );
		}

		if( pagedotSprites != null )
		{
			// Dot 0 is pagedotObject itself and is kept. Earlier clones from index 1 on are
			// detached before Destroy, because Destroy takes effect only at the end of the frame
			// and the grid repositioned below would otherwise still count them.
			for( int ii = 1; ii < pagedotSprites.Length; ii++ )
			{
				if( pagedotSprites[ ii ] != null )
				{
					pagedotSprites[ ii ].transform.SetParent( null );
					UnityEngine.Object.Destroy( pagedotSprites[ ii ].gameObject );
				}
			}
		}
		pagedotSprites = new UISprite[ textures.Length ];

		pagedotSprites[ 0 ] = this.pagedotObject.GetComponent< UISprite >( );
		// Makes one clone of pagedotObject per extra texture, reset to unit scale and zero
		// position so the grid alone decides its place. For example, 9 textures give the template
		// plus 8 clones.
		for( int ii = 1; ii < textures.Length; ii++ )
		{
			var dot = UnityEngine.Object.Instantiate< GameObject >( this.pagedotObject );
			dot.transform.SetParent( this.pagedotRoot.transform );
			dot.transform.localScale = Vector3.one;
			dot.transform.localPosition = Vector3.zero;
			pagedotSprites[ ii ] = dot.GetComponent<UISprite>( );
		}
		//画面を開いたときに一瞬表示してから位置合わせが行われるので、リポジションを行う。１フレームで済むため間隔はあく。
		this.pagedotRoot.GetComponent< UIGrid >( ).repositionNow = true;

		SetTexture( textureIndex );

		yield return null;
	}

	/// <summary>
	/// テクスチャをセットするコルーチン
	/// </summary>
	/// <returns>The texture cor.</returns>
	/// <param name="index">Index.</param>
	private IEnumerator SetTextureCor( int index )
	{
		yield return StartCoroutine( LoadTextureData( index ) );
		targetTexture.mainTexture = textures[ index ];
	}

	/// <summary>
	/// ページドットのアクティブを切り替える
	/// </summary>
	/// <param name="index">Index.</param>
	private void SetPageDotActive( int index )
	{
		for( int ii = 0; ii < pagedotSprites.Length; ii++ )
		{
			pagedotSprites[ ii ].color = (ii == index) ? pagedotActiveColor : pagedotInactiveColor;
		}
	}

	/// <summary>
	/// Textureを入れ替える
	/// </summary>
	/// <param name="index">Index.</param>
	private void SetTexture( int index )
	{
		// A null slot means the download did not reach the cache. SetTextureCor retries it and
		// then assigns whatever it got to targetTexture.
		if( textures[ index ] == null )
		{
			StartCoroutine( SetTextureCor( index ) );
			return;
		}

		targetTexture.mainTexture = textures[ index ];
		SetPageDotActive( index );
	}

	#region Public

	/// <summary>
	/// 左のスライドボタン
	/// </summary>
	public void OnLeftSlide( )
	{
		// isMoveSlide stays true until OnFinish, so flicks and the timer cannot start a second
		// slide while one is running.
		if( isMoveSlide )
		{
			return;
		}

		isMoveSlide = true;
		this.textureIndex--;
		// Resetting the timer gives a full textureChangeTime after a manual slide before the next
		// automatic one.
		this.textureChangeTimeCount = 0.0f;
		if( textureIndex < 0 )
		{
			// Wraps backwards: with 9 textures, index 0 becomes 8.
			textureIndex = textures.Length - 1;
		}
		targetAnimator.SetTrigger( "SlidePrev" );
	}

	/// <summary>
	/// 右のスライドボタン
	/// </summary>
	public void OnRightSlide( )
	{
		if( isMoveSlide )
		{
			return;
		}

		isMoveSlide = true;
		this.textureIndex++;
		this.textureChangeTimeCount = 0.0f;
		// Wraps forwards: with 9 textures, index 8 becomes 9 % 9 = 0.
		this.textureIndex %= textures.Length;
		targetAnimator.SetTrigger( "SlideNext" );
	}

	/// <summary>
	/// スライド終了時に行う処理
	/// </summary>
	public void OnFinish( )
	{
		isMoveSlide = false;
	}

	/// <summary>
	/// テクスチャを切り替える処理
	/// </summary>
	public void OnTextureChange( )
	{
		SetTexture( textureIndex );
	}
	#endregion Public

	private void Init( )
	{
		//ImageHostURL/character/LoadingImage/Setting.txt　のようになるはず
		folderPath = EnvironmentConfig.ImageHostURL + "/character/LoadingImage/";

		//大量のTextureをロード中に再描画は重いので非表示にしておく
		for( int ii = 0; ii < disableObjectList.Count; ii++ )
		{
			disableObjectList[ ii ].SetActive( false );
		}

		// Reloads the settings file and rebuilds the textures array and the page dots.
		loadCoroutine = StartCoroutine( this.LoadTextureData( ) );
	}

	//------------------------------------
	// 基本フレームワーク
	//------------------------------------
	// Use this for initialization

	void Awake( )
	{
		Init( );
	}


	/// <summary>
	/// ホームへリダイレクトして戻ってきたときに再呼出が行われるため初期化をさせている
	/// </summary>
	public void OnRedirect( )
	{
		//テクスチャ読み込みが終わっていなかった時のためにStopCoroutineを行っておく
		if( loadCoroutine != null )
		{
			// The old coroutine is stopped first so that two loads never fill textureNames,
			// textures and the dots at once, since Init starts a fresh one.
			StopCoroutine( loadCoroutine );
		}
		Init( );
	}

	// Update is called once per frame
	void Update( )
	{
		if( !isLoadTexture )
		{
			return;
		}

		if( Input.touchCount > 0 )
		{
			if( Input.touches[ 0 ].phase == TouchPhase.Moved )
			{
				// A finger moving more than 10 pixels left in one frame shows the next texture,
				// and more than 10 right shows the previous one. While isMoveSlide is set, both
				// calls do nothing.
				if( Input.touches[ 0 ].deltaPosition.x < -FLICK_SLIDE )
				{
					OnRightSlide( );
				}
				if( Input.touches[ 0 ].deltaPosition.x > FLICK_SLIDE )
				{
					OnLeftSlide( );
				}
			}
		}

		textureChangeTimeCount += Time.deltaTime;
		if( textureChangeTimeCount >= textureChangeTime )
		{
			// Subtracting keeps the overshoot (5.03 becomes 0.03), though a started slide resets
			// the timer to 0. If a slide is still running, OnRightSlide returns at once and this
			// tick is skipped until the next interval.
			textureChangeTimeCount -= textureChangeTime;
			OnRightSlide( );
		}
	}
}
