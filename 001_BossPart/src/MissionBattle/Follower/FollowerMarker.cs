/*
 * On-screen lock-on marker that follows one enemy part. Init takes the scene camera and the UI
 * camera and links the marker to a ship control. Open then sets the target, fills the health bar
 * and shows the marker, and Update keeps the marker over the target each frame. Alert turns the
 * marker red and blinks it until Close, which plays the close animation and runs a callback once
 * that clip's length has elapsed.
 */
using System;
using AssemblyCSharp;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MissionBattle.Follower;

namespace MissionBattle.Follower
{
	public class FollowerMarker : MonoBehaviour
	{
		private const string open_anim_name = "target01_open_Follower";
		private const string idle_anim_name = "target01_Idle_Follower";
		private const string close_anim_name = "target01_close_Follower";
		
		/// <summary>
		/// Normal tint: full red and green with blue at 100/255.
		/// </summary>
		private static readonly Color color = new Color(1f, 1f, 100f / 255f, 1f);
		private static readonly Color colorAlert = new Color(1f, 0f, 0f, 1f);

		private Camera mainCamera;
		private Camera uiCamera;

		private GameObject background;

		[SerializeField] private Animation markerAnim;
		[SerializeField] private UISprite markerCenter;
		[SerializeField] private UISprite markerCursor;
		[SerializeField] private UISprite markerVector;

		[SerializeField] private List<AnimatedAlpha> animatedAlphaList = new List<AnimatedAlpha>();
		
		[SerializeField] private HealthBar healthBar;
		
		/// <summary>
		/// isAlert records that an alert is wanted, and isAlerting that the blink coroutine is
		/// running; OnEnable checks the pair to start blinking when the marker shows.
		/// </summary>
		private bool isAlert;
		private bool isAlerting;
		
		private Transform targetTransform;
		
		private bool flash;

		/// <summary>
		/// Runs on every activation, including the one in Open, so the color is set and the open
		/// animation replayed each time the marker shows.
		/// </summary>
		private void OnEnable ()
		{
			if (isAlert && !isAlerting) {
				Alert();
			} else {
				SetColor(color);
			}
			
			markerAnim.wrapMode = WrapMode.Default;
			markerAnim.Play(open_anim_name);
		}

		private void Update ()
		{
			Marking();
		}
		
		public void Init(FollowerEnemyShipControl enemyShipControl)
		{
			mainCamera = MissionCameraManager.Get().main_camera.GetComponent<Camera>();
			// The UI camera comes from the enemy manager's camera object and turns screen points
			// back into UI world space.
			uiCamera = BaseSingleton<FollowerEnemyManager>.Instance.cameraObj.GetComponent<Camera>();
			enemyShipControl.marker = this;
		}

		public void Open(Transform target)
		{
			SoundManager.PlaySound("se_1029", true);
			
			targetTransform = target;
			FollowerEnemyShipControl follower_control = targetTransform.GetComponent<FollowerEnemyShipControl>();
			healthBar.Init(follower_control.NowHP, follower_control.MaxHP, follower_control.shipInfo.element);
			
			gameObject.SetActive(true);
			healthBar.gameObject.SetActive(true);
			
			// Only in tutorial battles while FollowerTutorialManager's IsRockOn is false.
			if (MissionBattleManager.IsTutorial && !FollowerTutorialManager.Instance.IsRockOn) {
				StartCoroutine(Tutorial1RockOn());
			}
		}
		
		/// <summary>
		/// Projects the target to screen coordinates with the main camera, then back to world with
		/// the UI camera at depth 1, so the marker sits over the target in the UI layer; does
		/// nothing before Open sets a target.
		/// </summary>
		private void Marking()
		{
			if (targetTransform == null) return;
			
			Vector3 pos2d = mainCamera.WorldToScreenPoint(targetTransform.position);
			pos2d.z = 1;

			transform.position = uiCamera.ScreenToWorldPoint(pos2d);
		}
		
		public void Close(Action callback)
		{
			isAlert = isAlerting = false;
			
			markerAnim.wrapMode = WrapMode.Default;
			// The callback waits the close clip's length, so it runs after the close animation has
			// had time to finish.
			float close_length = markerAnim[close_anim_name].length;
			markerAnim.Play(close_anim_name);
			healthBar.gameObject.SetActive(false);
			
			// When the marker is already inactive no wait is started, and the callback is never
			// invoked.
			if (gameObject.activeSelf) {
				this.WaitThenCallbackRoutine(close_length, () => {
					if (callback != null) callback();
				});
			}
		}

		public void HealthBarSetHP(long hp)
		{
			healthBar.SetHp(hp);
		}
		
		public void Alert()
		{
			isAlert = true;
			
			// If inactive now, isAlert stays set and OnEnable starts the blinking at the next
			// activation.
			if (gameObject.activeSelf) {
				StartCoroutine(Alerting());
			}
		}

		private IEnumerator Alerting()
		{
			isAlerting = true;
			
			SetColor(colorAlert);
			
			// Toggles alpha every 0.05 s, one full blink each 0.1 s; Close ends the loop by
			// clearing isAlerting, and the step after the loop restores full alpha.
			while (isAlerting) {
				ReverseActive();
				
				flash = !flash;
				
				yield return new WaitForSeconds(0.05f);
			}
			
			SetActive();
		}
		
		private void ReverseActive()
		{
			if (flash) {
				SetMarkerAlpha(1f);
			} else {
				SetMarkerAlpha(0f);
			}
		}

		private void SetActive()
		{
			SetMarkerAlpha(1f);
		}

		private void SetMarkerAlpha(float alhpa)
		{
			foreach (AnimatedAlpha animatedAlpha in animatedAlphaList) {
				animatedAlpha.alpha = alhpa;
			}
		}

		private void SetColor(Color color)
		{
			markerCenter.color = color;
			markerCursor.color = color;
			markerVector.color = color;
		}
		
		/// <summary>
		/// Waits until the open animation stops, then queues the tutorial task at the target's
		/// position projected into UI space, computed the same way as in Marking.
		/// </summary>
		private IEnumerator Tutorial1RockOn ()
		{
			while (markerAnim.isPlaying) {
				yield return null;
			}
			
			FollowerEnemyShipControl control = targetTransform.GetComponent<FollowerEnemyShipControl>();
			
			Vector3 pos2d = mainCamera.WorldToScreenPoint(targetTransform.position);
			pos2d.z = 1;
			Vector3 pos  = uiCamera.ScreenToWorldPoint(pos2d);
			
			new Tutorial1RockOn(pos, control).AddTask();
		}
	}
}
