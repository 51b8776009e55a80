/*
 * Exposes a readable and writable TUserChar through the After property.
 */
using UnityEngine;

namespace GachaCharaUtil
{
	/** UserCharから値を取得する.
	 */
	public interface IGetTUserChar
	{
		TUserChar After {get; set;}
	}
}
