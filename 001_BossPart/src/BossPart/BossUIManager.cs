using UnityEngine;

namespace BossPart
{

	public class BossUIManager : UIManager
	{
		//----------------------------------------------------------------------------------------------------//
		//【 生成・破棄 】﻿
		//----------------------------------------------------------------------------------------------------//
		protected override void Awake()
		{
			GameObject go = GameObject.Find(UIFRAME_PATH);
			go.transform.localScale = NguiSetting.GetAdjustScreen();
		}
	}
}
