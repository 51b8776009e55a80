/*
 * Drives the gacha slot lighting. Initialize gathers the green and blue spinning lights under this
 * transform, and from then on Update swaps the positions of paired big lights every frame.
 * PlayEffect and PlayEffect2 start coroutines that alternate light colours on a fixed interval and
 * step the left and right tail lights toward each other, wrapping them back to the edges. These
 * coroutines run until StopEffect clears lightEffectFlg. Anything touching Green or Blue needs
 * Initialize first, since both stay null until then.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


public class LightEffects : MonoBehaviour
{
	/// <summary>
	/// Assets/Textures/UI/Common/gacha_000_light00.png内の名前
	/// </summary>
	public static readonly string BLUE_LIGHT_NAME = "light_blue";
	public static readonly string GREEN_LIGHT_NAME = "light_green";
	public static readonly string RED_LIGHT_NAME = "light_red";
	public static readonly string YELLOW_LIGHT_NAME = "light_yellow";
	public static readonly string WHITE_LIGHT_NAME = "light_white";

	/// <summary>
	/// MoveTail reads TailRList using TailLList's count, so both lists must be the same length, and
	/// TailLList must not be empty once an effect runs.
	/// </summary>
	public List<GameObject> TailLList = new List<GameObject>();
	public List<GameObject> TailRList = new List<GameObject>();

	public List<GameObject> Slot1Light = new List<GameObject>();
	public List<GameObject> Slot2Light = new List<GameObject>();
	public List<GameObject> Slot3Light = new List<GameObject>();


	public GameObject[] GrassEffects1;
	public GameObject[] GrassEffects2;

	public SpinLights Green = null;
	public SpinLights Blue = null;

	public bool lightEffectFlg = true;

	/// <summary>
	/// Seconds between colour flips and tail steps. LIGHT_TIME and TAIL_TIME pace PlayLightEffect;
	/// LIGHT_TIME2 and TAIL_TIME2 pace PlayLightEffect2.
	/// </summary>
	static readonly float LIGHT_TIME = 0.2f;
	static readonly float LIGHT_TIME2 = 0.125f;
	static readonly float TAIL_TIME = 0.045f;
	static readonly float TAIL_TIME2 = 0.0375f;

	/// <summary>
	/// Each tail step moves TailLList sprites right and TailRList sprites left by this many units.
	/// </summary>
	static readonly float TAIL_OFFSET = 50f;

	bool isInitialized = false;

	void Update()
	{
		if (isInitialized)
		{
			OnUpdate();
		}
	}

	public void Initialize ()
	{
		this.Green = new SpinLights("Green", 3, 6);
		this.Blue = new SpinLights("Blue", 3, 6);
		this.Green.SetLights(this.transform);
		this.Blue.SetLights(this.transform);

		this.isInitialized = true;
	}

	public void SwitchBigLights()
	{
		// Swaps each green big light's position with the blue one at the same index. Because this
		// runs every frame, the two sets trade places back and forth. Blue needs at least as many
		// big lights as Green.
		for (int i = 0, j = this.Green.BigLights.Count; i < j; ++i)
		{
			var g = this.Green.BigLights[i];

			var t = this.Green.BigLights[i].transform.localPosition;

			g.transform.localPosition = this.Blue.BigLights[i].transform.localPosition;

			this.Blue.BigLights[i].transform.localPosition = t;
		}
	}

	private TweenPosition TweenL = null;
	private TweenPosition TweenR = null;

	public void MoveTailLight()
	{
		var l = this.transform.Find("TailLightL");
		var r = this.transform.Find("TailLightR");

		if (l != null && r != null)
		{
			var lo = l.gameObject;
			var ro = r.gameObject;

			lo.SetActive(true);
			ro.SetActive(true);

			this.TweenL = lo.GetComponent<TweenPosition>();
			this.TweenR = ro.GetComponent<TweenPosition>();
		}
	}

	private void OnUpdate()
	{
		this.SwitchBigLights();
	}

	public float lightChangeTime = 0f;
	public float tailUpdateTime = 0f;

	public void PlayEffect()
	{
		StartCoroutine(PlayLightEffect());
	}

	public void StopEffect()
	{
		lightEffectFlg = false;
		ActivateTailLight (false);
	}

	public void PlayEffect2()
	{
		StartCoroutine(PlayLightEffect2());
	}

	public void ActivateLight(bool flg)
	{
		this.Green.Activate(flg);
		this.Blue.Activate(flg);
	}

	public void ActivateTailLight(bool flg)
	{
		foreach (GameObject go in TailLList) {
						go.SetActive (flg);
				}

		foreach (GameObject go in TailRList) {
						go.SetActive (flg);
				}
	}

	IEnumerator PlayLightEffect()
	{
		// lightEffectFlg is set true only after this one-frame wait, so a StopEffect called in the
		// same frame as PlayEffect is overwritten.
		yield return null;

		SoundManager.instance.PlaySE(SoundManager.SELabel.SE_0016);
		ActivateLight (true);
		ActivateTailLight (true);
		this.lightChangeTime = 0;
		lightEffectFlg = true;

		//光る順番で色分け
		bool colorFlg = false;

		while(lightEffectFlg)
		{
			// The interval is subtracted rather than reset, so leftover time carries over. With
			// LIGHT_TIME 0.2, a total of 0.23 flips the colour once and keeps 0.03. At most one
			// flip happens per frame.
			this.lightChangeTime += Time.deltaTime;

			if(this.lightChangeTime > LIGHT_TIME)
			{
				this.lightChangeTime -= LIGHT_TIME;

				//光の色変更
				SwitchLightColor(colorFlg);


				// The first flip passes false, which gives each set its own colour; the next flip
				// swaps them.
				colorFlg = !colorFlg;
			}

			tailUpdateTime += Time.deltaTime;
			if(tailUpdateTime > TAIL_TIME)
			{
				tailUpdateTime -= TAIL_TIME;

				MoveTail();
			}

			yield return null;
		}
	}

	IEnumerator PlayLightEffect2()
	{
		yield return null;

		ActivateLight(true);
		ActivateTailLight(true);
		this.lightChangeTime = 0;
		lightEffectFlg = true;

		//光る順番で色分け
		bool colorFlg = false;

		SwitchTailColor (YELLOW_LIGHT_NAME);
		
		while(lightEffectFlg)
		{
			this.lightChangeTime += Time.deltaTime;
			
			if(this.lightChangeTime > LIGHT_TIME2)
			{
				this.lightChangeTime -= LIGHT_TIME2;

				//光の色変更
				string color = string.Empty;
				// colorFlg starts false, so the first flip paints every spin light white, then
				// yellow, alternating every 0.125 seconds.
				if(colorFlg)
				{
					color = YELLOW_LIGHT_NAME;
				}
				else
				{
					color = WHITE_LIGHT_NAME;
				}
				SwitchLightColor(color);

				colorFlg = !colorFlg;
			}
			
			tailUpdateTime += Time.deltaTime;
			if(tailUpdateTime > TAIL_TIME2)
			{
				tailUpdateTime -= TAIL_TIME2;
				
				MoveTail();
			}
			

			yield return null;
		}
	}

	void MoveTail()
	{
		foreach (GameObject go in TailLList) {
						Vector3 pos = go.transform.localPosition;
						pos.x += TAIL_OFFSET;
						go.transform.localPosition = pos;
				}

		foreach (GameObject go in TailRList) {
						Vector3 pos = go.transform.localPosition;
						pos.x -= TAIL_OFFSET;
						go.transform.localPosition = pos;
				}

		int maxLight = TailLList.Count;

		// Only the last left sprite is checked. Once it passes x 640, both lists are rebuilt from
		// the edges, 45 apart. With 4 sprites, the left ones get -505, -550, -595, -640 and the
		// right ones 505, 550, 595, 640.
		if (TailLList [maxLight - 1].transform.localPosition.x > 640f) {
						for (int i = maxLight-1; i >= 0; i--) {
								Vector3 pos = TailLList [i].transform.localPosition;
								pos.x = -640f + 45f * (maxLight - i - 1);
								TailLList [i].transform.localPosition = pos;
						}
			
			for (int i = maxLight-1; i >= 0; i--) {
								Vector3 pos = TailRList [i].transform.localPosition;
								pos.x = 640f - 45f * (maxLight - i - 1);
								TailRList [i].transform.localPosition = pos;
						}

				}
	}

	void SwitchLightColor(bool color)
	{
		// true paints the blue set green and the green set blue; false restores each set's own
		// colour.
		if (color) {		//光る順番で色分け
			foreach(UISprite sp in this.Blue.LightsSprites){
				sp.spriteName = LightEffects.GREEN_LIGHT_NAME;
			}
			foreach(UISprite sp in this.Green.LightsSprites){
				sp.spriteName = LightEffects.BLUE_LIGHT_NAME;
			}
		} else {
			foreach(UISprite sp in this.Blue.LightsSprites){
				sp.spriteName = LightEffects.BLUE_LIGHT_NAME;
			}
			foreach(UISprite sp in this.Green.LightsSprites){
				sp.spriteName = LightEffects.GREEN_LIGHT_NAME;
			}
		}
	}

	//尻尾光の色変更
	public void SwitchTailColor(string color)
	{
		foreach (GameObject go in this.TailLList) {
			UISprite sp = go.GetComponent<UISprite>();
			sp.spriteName = color;
		}

		foreach (GameObject go in this.TailRList) {
			UISprite sp = go.GetComponent<UISprite>();
			sp.spriteName = color;
		}
	}

	/// <summary>
	/// 指定した色に変更
	/// </summary>
	/// <param name="color"></param>
	public void SwitchLightColor(string color)
	{
		foreach(UISprite sp in this.Blue.LightsSprites){
			sp.spriteName = color;
		}
		foreach(UISprite sp in this.Green.LightsSprites){
			sp.spriteName = color;
		}
	}

	public void Stop()
	{
		ActivateLight (false);
		StopEffect ();
	}

	/// <summary>
	/// Collects one colour's big and small light objects under a parent. Their UISprites go into
	/// LightsSprites, big lights first. Counts come from the constructor, and SetLights must run
	/// before Activate or colour changes have anything to act on.
	/// </summary>
	public class SpinLights
	{
		public List<GameObject> BigLights = new List<GameObject>();
		public List<GameObject> SmallLights = new List<GameObject>();

		public List<UISprite> LightsSprites = new List<UISprite>();

		public SpinLights(string color, int bigCount = 0, int smallCount = 0)
		{
			this.Color = color;
			
			this.BigCount = bigCount;
			this.SmallCount = smallCount;
		}

		public int BigCount { get; set; }
		public int SmallCount { get; set; }
		public string Color { get; set; }

		public void SetLights(Transform parent)
		{
			for (int i = 0; i < this.BigCount; ++i)
			{
				// Names are 1-based, such as GreenLight1 to GreenLight3 and GreenLightS1 to
				// GreenLightS6. Missing children are skipped, so the lists can end up shorter than
				// the counts.
				var name = this.Color + "Light" + (i + 1);
				Debug.Log(name);

				var l = parent.Find(name);
				if (l != null)
				{
					var g = l.gameObject;
					this.BigLights.Add(g);
					this.LightsSprites.Add(g.GetComponent<UISprite>());
				}
			}

			for (int i = 0; i < this.SmallCount; ++i)
			{
				var name = this.Color + "LightS" + (i + 1);
				Debug.Log(name);

				var l = parent.Find(name);
				if (l != null)
				{
					var g = l.gameObject;
					this.SmallLights.Add(g);
					this.LightsSprites.Add(g.GetComponent<UISprite>());
				}
			}

			Debug.Log(this.BigLights.Count);
			Debug.Log(this.SmallLights.Count);
		}

		public void Activate(bool flg)
		{
			foreach (var b in this.BigLights)
			{
				b.SetActive(flg);
			}
			foreach (var s in this.SmallLights)
			{
				s.SetActive(flg);
			}
		}
	}
}
