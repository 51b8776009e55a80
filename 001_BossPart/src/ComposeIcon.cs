/*
 * Shows one character icon slot. SetIcon stores the character, starts an icon load by CharId from
 * the image pool, shows the icon over the back and picks a frame by element. ResetIcon returns the
 * slot to its empty back and default frame.
 */
using UnityEngine;

public class ComposeIcon : MonoBehaviour
{
	public GameObject m_objIcon;

	public GameObject m_iconBack;

	public UISprite m_iconFrame;

	private TUserChar m_crew;

	public int idx;

	private void Start()
	{
	}

	// Update is called once per frame
	private void Update()
	{
	}

	public TUserChar TUserChar
	{
		get
		{
			return m_crew;
		}
		set
		{
			m_crew = value;
		}
	}

	public void SetIcon(TUserChar info)
	{
		m_crew = info;
		SetIcon();
	}

	public void SetIcon()
	{
		LoadCharaImage(m_objIcon.GetComponent<UITexture>(), m_crew.CharId);
		m_objIcon.SetActive(true);
		m_iconBack.SetActive(false);
		// Substring takes one character of " rgb" at index Element: 1 gives "chara_back3r" and 0
		// gives "chara_back3 ". Values outside 0 to 3 throw ArgumentOutOfRangeException.
		m_iconFrame.spriteName = "chara_back3" + " rgb".Substring(m_crew.Element, 1);
	}

	public void ResetIcon()
	{
		m_objIcon.SetActive(false);
		m_iconBack.SetActive(true);
		m_iconFrame.spriteName = "chara_button02";
	}

	private void LoadCharaImage(UITexture tex, int id)
	{
		string path = ImagePathDefine.CHARA_ICON + id;
		// The texture is assigned whenever the coroutine delivers it, so the icon can appear a
		// frame or more after SetIcon returns.
		StartCoroutine(BaseSingleton<ImagesPoolLoader>.Get().TryToLoadImageFromCache(path, delegate(Texture2D texture)
		{
			tex.mainTexture = texture;
		}));
	}
}
