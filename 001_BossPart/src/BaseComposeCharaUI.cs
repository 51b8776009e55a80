/*
 * Base MonoBehaviour that keeps a TUserChar in crew_info, which subclasses can set, and exposes it
 * read-only through TUserChar.
 */
using UnityEngine;

/// <summary>
/// 合成作業専用デフォルトスクリプトのクラス
/// </summary>
public class BaseComposeCharaUI : MonoBehaviour
{
  protected TUserChar crew_info = null;

	public TUserChar TUserChar
	{
		get { return this.crew_info; }
	}
}
