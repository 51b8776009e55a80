/*
 * Controls a character button in battle: its texture, its white or gray tint, whether it takes
 * input, an attack effect, and the callbacks hooked to it. SetSkillGaugeActive and
 * SetCoolDownGaugeActive both go through SetEventEnable and the 0.1 s colour tween. The first
 * always hides the attack effect, while the second shows it only while active. Click callbacks go
 * on the UIButton; press, release and drag-over callbacks go on a UIEventTrigger that must sit on
 * the same object.
 */
using System.Collections.Generic;

using UnityEngine;

namespace MissionBattle.UI
{
	public class MissionBattleButtonCharaHandler : MonoBehaviour
	{
		/// <summary>
		/// QuestButton小キャラのテクスチャ
		/// </summary>
		[SerializeField]
		private UITexture textureChara = null;

		/// <summary>
		/// キャラ表示ボタンコンポーネント
		/// </summary>
		[SerializeField]
		private UIButton btn;

		[SerializeField]
		private UIButtonScale btnScale;

		/// <summary>
		/// QuestButton小キャラ攻撃エフェクト
		/// </summary>
		[SerializeField]
		private GameObject objAttackEffect;

		/// <summary>
		/// ボタンのキャラのテクスチャのセット
		/// </summary>
		/// <param name="charaId">キャラID</param>
		public void SetCharaTexture(int charaId)
		{
			// The texture path is built from the character id and the QuestButton texture type.
			string path = AssetBundlePath.GetCharacterTexturePath(AssetBundlePath.CharacterTextureType.QuestButton, charaId);

			Texture tex = ResourceLoader.Load<Texture>(path, true, false);

			this.textureChara.mainTexture = tex;
		}

		public void SetCharaTextureColor (Color color)
		{
			this.textureChara.color = color;
		}

		public void SetCharaEmpty()
		{
			// Loads a fixed empty-slot texture in place of a character.
			string path = AssetBundlePath.GetCharacterTexturePath(AssetBundlePath.CharacterTextureType.Empty, "btn_q_empty");

			Texture tex = ResourceLoader.Load<Texture>(path, true, false);
			
			this.textureChara.mainTexture = tex;
		}

		private void SetCharaIconActive(bool active)
		{
			Color color = active ? Color.white : Color.gray;

			// Tweens the whole object's colour over 0.1 s: white when active, gray when not.
			TweenColor.Begin(this.gameObject, 0.1f, color);
		}

		public void SetSkillGaugeActive(bool flg,bool isChange = true)
		{
			// Input is switched even when isChange is false; only the tint and the effect are
			// skipped.
			this.SetEventEnable (flg);

			//アイコン画像を切り替えない場合はここまで
			if (!isChange) 
			{
				return;
			}

			this.SetCharaIconActive (flg);

			this.objAttackEffect.SetActive (false);
		}

		public void SetCoolDownGaugeActive(bool flg)
		{
			this.SetEventEnable (flg);
			
			this.SetCharaIconActive (flg);

			this.objAttackEffect.SetActive (flg);
		}

		public void SetEventEnable(bool flg)
		{
			this.btn.enabled = flg;
			// Disabling the collider as well stops touches from reaching the button at all.
			this.btn.GetComponent<Collider> ().enabled = flg;
			this.btnScale.enabled = flg;
		}

		public void RegisterEvent(EventDelegate.Callback callback)
		{
			EventDelegate.Add(this.btn.onClick, callback);
		}

		public void RegisterPressEvent(EventDelegate.Callback callback)
		{
			// Each Remove method uses the same list as its matching Register method, so a callback
			// is removed only from the list it was added to.
			EventDelegate.Add(this.btn.GetComponent<UIEventTrigger>().onPress, callback);
		}

		public void RegisterReleaseEvent(EventDelegate.Callback callback)
		{
			EventDelegate.Add(this.btn.GetComponent<UIEventTrigger>().onRelease, callback);
		}

		public void RegisterDragOverEvent(EventDelegate.Callback callback)
		{
			EventDelegate.Add(this.btn.GetComponent<UIEventTrigger>().onDragOver, callback);
		}
		
		public void RemoveEvent(EventDelegate.Callback callback)
		{
			EventDelegate.Remove(this.btn.onClick, callback);
		}

		public void RemoveOnPressEvent(EventDelegate.Callback callback)
		{
			EventDelegate.Remove(this.btn.GetComponent<UIEventTrigger>().onPress, callback);
		}

		public void RemoveOnReleaseEvent(EventDelegate.Callback callback)
		{
			EventDelegate.Remove(this.btn.GetComponent<UIEventTrigger>().onRelease, callback);
		}
		
		public void RemoveOnDragOverEvent(EventDelegate.Callback callback)
		{
			EventDelegate.Remove(this.btn.GetComponent<UIEventTrigger>().onDragOver, callback);
		}

		private void OnDestroy()
		{
			this.textureChara.mainTexture = null;
			this.textureChara = null;
		}
	}
}
