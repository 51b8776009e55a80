using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

/// <summary>
/// サウンドを管理するクラス
/// </summary>
public class SoundManager : MonoBehaviour
{
	static private SoundManager _instance;
	static public SoundManager instance { get { return Instance; } }

	#region ゲームオブジェクト

	private GameObject _soundObjectRoot;			// サウンド用のオブジェクトのルート
	private GameObject _voiceObjectRoot;			// ボイス用のオブジェクトのルート
	private GameObject _threeDObjectRoot;			// 3D用のオブジェクトのルート

	static public SoundManager Instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType <SoundManager>();

				if (_instance == null) {
					
					SoundManager[] objs = Resources.FindObjectsOfTypeAll <SoundManager>();
					if (objs.Length > 0) {
						_instance = Resources.FindObjectsOfTypeAll<SoundManager>()[0];
					} else {
						_instance = new GameObject("SoundManager").AddComponent <SoundManager>();
					}
				}
			}

			return _instance;
		}
	}
	
	GameObject SoundObjectRoot {
		get {
			if(_soundObjectRoot == null) {
				_soundObjectRoot = new GameObject("SoundRoot");
				_soundObjectRoot.transform.SetParent(transform);
				_soundObjectRoot.transform.localPosition = Vector3.zero;
			}
			return _soundObjectRoot;
		}
	}

	GameObject VoiceObjectRoot {
		get {
			if(_voiceObjectRoot == null) {
				_voiceObjectRoot = new GameObject("VoiceRoot");
				_voiceObjectRoot.transform.SetParent(transform);
				_voiceObjectRoot.transform.localPosition = Vector3.zero;
			}
			return _voiceObjectRoot;
		}
	}

	GameObject ThreeDObjectRoot {
		get {
			if(_threeDObjectRoot == null) {
				_threeDObjectRoot = new GameObject("ThreeDSoundRoot");
				_threeDObjectRoot.transform.SetParent(transform);
				_threeDObjectRoot.transform.localPosition = Vector3.zero;
			}
			return _threeDObjectRoot;
		}
	}
	#endregion

	#region その他
	static void DebugLog(string log)
	{
	}

	static void InitializeAudioSource(AudioSource targetClip)
	{
		targetClip.playOnAwake = false;
		targetClip.rolloffMode = AudioRolloffMode.Linear;
		targetClip.minDistance = 0;
		targetClip.maxDistance = float.MaxValue;
		targetClip.bypassEffects = true;
		targetClip.bypassListenerEffects = true;
		targetClip.bypassReverbZones = true;
		targetClip.spatialBlend = 0;
	}
	#endregion

	#region 音楽
	#region 効果音
	AudioSource playingBgm;
	string playingBgmPath;
	private List<AudioSource> threeDSoundList = new List<AudioSource>();

	private static AudioSource Get3DSound()
	{
		for (int i = 0; i < Instance.threeDSoundList.Count; i++)
		{
			if (!Instance.threeDSoundList[i].isPlaying || !Instance.threeDSoundList[i].gameObject.activeSelf)
			{
				Instance.threeDSoundList[i].gameObject.SetActive(true);
				return Instance.threeDSoundList[i];
			}
		}
		AudioSource threeDSound = new GameObject("Sound3D").AddComponent<AudioSource>();
		threeDSound.transform.SetParent(Instance.ThreeDObjectRoot.transform);
		threeDSound.playOnAwake = false;
		threeDSound.rolloffMode = AudioRolloffMode.Linear;
		threeDSound.maxDistance = 100.0f;
		threeDSound.spatialBlend = 1.0f;
		threeDSound.volume = SoundSetting.Instance.Se;
		Instance.threeDSoundList.Add(threeDSound);
		return Get3DSound();
	}
	#endregion

	/// <summary>
	/// 効果音を読み込んでいるかを判定
	/// </summary>
	/// <param name="path"></param>
	/// <returns></returns>
	static public bool IsLoadedSound(string path)
	{
		return Instance.soundList.ContainsKey(path);
	}

	/// <summary>
	/// BGM音を読み込んでいるかを判定
	/// </summary>
	static public bool IsLoadedBgm(string path)
	{
		return Instance.bgmList.ContainsKey(path);
	}

	/// <summary>
	/// ボイスを読み込んでいるかを判定
	/// </summary>
	static public bool IsLoadedVoice(string path)
	{
		return Instance.voiceList.ContainsKey(path);
	}

	/// <summary>
	/// ボイスを読み込んでいるかを判定
	/// </summary>
	static public bool IsLoadedVoice(int charId, VoiceType voiceType)
	{
		string path = GetVoiceFilePath(charId, voiceType);
		return IsLoadedVoice(path);
	}

	/// <summary>
	/// ファイル名からcharIdを取得
	/// </summary>
	static public int GetCharIdFromVoiceName(string fileName)
	{
		string[] splArray = fileName.Split('_');
		int charId = int.Parse(splArray[1]);

		return charId;
	}

	/// <summary>
	/// ファイルがあるかどうかだけ判定
	/// </summary>
	static public bool ExistVoice(int charId, VoiceType voiceType)
	{
		return LoadVoice(charId, voiceType);
	}

	/// <summary>
	/// 効果音を読み混む
	/// </summary>
	static public bool LoadSound(string path)
	{
		// すでに読み込んでいたら何もしない。
		if (IsLoadedSound(path)) return true;

#if UNITY_EDITOR
		//AssetBundlePathによるフォルダ区切りを使ってるか?
		if (System.IO.Path.GetDirectoryName(path).Length > 0)
		{
			DebugUtils.LogWarning("path is directory base. path:" + path);
		}
#endif //UNITY_EDITOR

		AudioClip clip = ResourceLoader.Load<AudioClip>(PATH_SE_PREFIX + path, ResourceLoader.LoadType.BundleAndLocal);
		if (clip == null)
		{
			DebugLog("LoadSound error : " + path);
			return false;
		}

		AudioSource targetClip = new GameObject(Path.GetFileNameWithoutExtension(path)).AddComponent<AudioSource>();

		Instance.soundList.Add(path, targetClip);
		targetClip.transform.SetParent(Instance.SoundObjectRoot.transform);
		
		targetClip.clip = clip;

		InitializeAudioSource(targetClip);

		targetClip.volume = SoundSetting.Instance.Se;
		return true;
	}

	/// <summary>
	/// BGM音を読み混む
	/// </summary>
	static public bool LoadBgm(string path)
	{
		// すでに読み込んでいたら何もしない。
		if (IsLoadedBgm(path)) return true;


#if UNITY_EDITOR
		//AssetBundlePathによるフォルダ区切りを使ってるか?
		if (System.IO.Path.GetDirectoryName(path).Length > 0)
		{
			DebugUtils.LogWarning("path is directory base. path:" + path);
		}
#endif //UNITY_EDITOR


		AudioClip clip = ResourceLoader.Load<AudioClip>(PATH_BGM_PREFIX + path, ResourceLoader.LoadType.BundleAndLocal);
		if (clip == null) {
			DebugLog("LoadBgm error : " + path);
			return false;
		}

		AudioSource targetAudio = new GameObject(Path.GetFileNameWithoutExtension(path)).AddComponent <AudioSource>();
		
		Instance.bgmList.Add(path, targetAudio);
		targetAudio.transform.SetParent(Instance.transform);
		
		targetAudio.clip = clip;

		InitializeAudioSource(targetAudio);

		targetAudio.volume = SoundSetting.Instance.Bgm;
		targetAudio.loop = true;

		return true;
	}

	private static string GetVoiceFilePath(int charId, VoiceType voiceType)
	{
		switch (voiceType)
		{
			case VoiceType.MissionStart:		return charId + "/cv_" + charId.ToString() + "_m";		// 出撃時
			case VoiceType.Damage:				return charId + "/cv_" + charId.ToString() + "_d";		// 敵から攻撃を受けた時にランダムで鳴る
			case VoiceType.IsDead:				return charId + "/cv_" + charId.ToString() + "_f";		// 死亡時
			case VoiceType.Kill:				return charId + "/cv_" + charId.ToString() + "_g";		// 敵を撃破
			case VoiceType.Result:				return charId + "/cv_" + charId.ToString() + "_r";		// 以下を処理に全て混ぜる
																										// 敵の消滅時にランダムで鳴る(70パーの確率)
																										// 審判者の鐘を破壊(3パーの確率)
																										// 人喰花による自爆
																										// 腐汁花による自爆
																										// 空蝉メダル回収
																										// 拡散地雷による自爆
																										// 自爆
																										// 樹葬花
			case VoiceType.Skill:				return charId + "/cv_" + charId.ToString() + "_s";		// スキル使用時
			case VoiceType.LvUp:				return charId + "/cv_" + charId.ToString() + "_l";		// 昇格パーティールでレベルアップ時
			default:
				return null;
		}
	}

	/// <summary>
	/// ボイスを読み混む
	/// </summary>
	static public bool LoadVoice(string path)
	{
		if (IsLoadedVoice(path)) return true;

		AudioClip clip = ResourceLoader.Load<AudioClip>(AssetBundlePath.CharacterFolderPath + "/" + path, ResourceLoader.LoadType.Bundle);
		if (clip == null)
		{
			DebugLog("LoadVoice error : " + path);
			return false;
		}

		AudioSource targetClip = new GameObject(Path.GetFileNameWithoutExtension(path)).AddComponent<AudioSource>();

		Instance.voiceList.Add(path, targetClip);
		targetClip.transform.SetParent(Instance.VoiceObjectRoot.transform);

		targetClip.clip = clip;

		InitializeAudioSource(targetClip);

		targetClip.volume = SoundSetting.Instance.Voice;
		return true;
	}

	static public bool LoadVoice(int charId, VoiceType voiceType)
	{
		string path = GetVoiceFilePath(charId, voiceType);
		return LoadVoice(path);
	}

	/// <summary>
	/// 音を鳴らす
	/// </summary>
	static public AudioSource GetSound(string path)
	{
		if (LoadSound(path) == false) return null;
		return Instance.soundList[path];
	}

	static public AudioClip GetSoundClip(string path)
	{
		if (LoadSound(path) == false) return null;
		
		if (Instance.soundList.ContainsKey(path))
		{
			return Instance.soundList[path].clip;
		}
		else
		{
			return null;
		}
	}

	/// <summary>
	/// 音楽を再生しているAudioSource
	/// </summary>
	static public AudioSource GetBgmAudioSource()
	{
		return Instance.playingBgm;
	}

	/// <summary>
	/// <para>BGMをフェードアウトする</para>
	/// </summary>
	static public void FadeoutBgm(float time)
	{
		ChangeBgmVolume(0.0f, time);
	}

	/// <summary>
	/// <para>BGMのボリュームの変更する</para>
	/// </summary>
	static public void ChangeBgmVolume(float targetVolume, float time)
	{
		Instance.bgmVolumeFrom = Instance.playingBgm.volume;
		Instance.bgmVolumeTo = targetVolume;
		Instance.bgmFadeTime = time;
		Instance.bgmFadeCurrentTime = time;
	}

	private float bgmVolumeFrom;
	private float bgmVolumeTo;
	private float bgmFadeTime;
	private float bgmFadeCurrentTime;

	/// <summary>
	/// フェードアウトを更新
	/// </summary>
	private void UpdateChangeVolume()
	{
		if (bgmFadeCurrentTime <= 0) return;

		bgmFadeCurrentTime -= Time.deltaTime;
		if (bgmFadeCurrentTime < 0.0f) bgmFadeCurrentTime = 0.0f;
		float volume = bgmVolumeTo + (bgmVolumeFrom - bgmVolumeTo) * (bgmFadeCurrentTime / bgmFadeTime);

		playingBgm.volume = volume;
	}

	private float bgmChangeTime;		// フェードアウトの時間
	private string bgmChangePath;		// フェードアウトの前にかけてた音楽

	/// <summary>
	/// 音楽を切り替える
	/// </summary>
	static public void ChangeBgm(float time, string path)
	{
		if (LoadBgm(path) == false)
		{
			DebugLog("ChangeBgm error : " + path);
			return;
		}
		Instance.bgmChangeTime = time;
		Instance.bgmChangePath = path;
	}

	/// <summary>
	/// 音楽切り替えの更新
	/// </summary>
	private void UpdateBgmChange()
	{
		if (bgmChangeTime <= 0) return;

		bgmChangeTime -= Time.deltaTime;
		if (bgmChangeTime <= 0)
		{
			PlayBgm(bgmChangePath);
		}
	}

	/// <summary>
	/// 音を鳴らす
	/// </summary>
	static public void PlaySound(string path, bool oneShot = true)
	{
		if (LoadSound(path) == false)
		{
			DebugLog("PlaySound error : " + path);
			return;
		}
		
		if(oneShot)
		{
			Instance.soundList[path].PlayOneShot(	Instance.soundList[path].clip);
		}
		else
		{
			Instance.soundList[path].Play();
		}
	}

	/// <summary>
	/// 3D音
	/// </summary>
	static public void Play3DSound(string path, Vector3 position, bool oneShot = true)
	{
		if (LoadSound(path) == false)
		{
			DebugLog("PlaySound error : " + path);
			return;
		}

		AudioSource targetSound = Get3DSound();
		targetSound.gameObject.transform.position = position;

		targetSound.clip = GetSound(path).clip;

		if(oneShot)
		{
			targetSound.PlayOneShot(targetSound.clip);
		}
		else
		{
			targetSound.Play();
		}
		Instance.StartCoroutine(Instance.ThreeDSoundDisable(targetSound.gameObject, targetSound.clip.length + 0.1f));
	}

	IEnumerator ThreeDSoundDisable(GameObject obj, float time)
	{
		yield return new WaitForSeconds(time);

		if (obj == null)
		{
			yield break;
		}

		obj.SetActive(false);
		yield return null;
	}

	/// <summary>
	/// IntentionalTouchFieldとかで3DのSoundOneShotを誤爆させるので、付けた。
	/// （bug!! 22781）
	/// </summary>
	/// <param name="obj"></param>
	void ThreeDSoundDisable(GameObject obj)
	{
	}

	/// <summary>
	/// 選択音
	/// </summary>
	static public void PlaySelectSound()
	{
		PlaySound("se_0001", true);
	}

	/// <summary>
	/// キャンセル音
	/// </summary>
	static public void PlayCancelSound()
	{
		PlaySound("se_0003", true);
	}

	/// <summary>
	/// 決定音
	/// </summary>
	static public void PlayDecideSound()
	{
		PlaySound("se_0004", true);
	}

	/// <summary>
	/// リザルト画面
	/// ウィンドウ出現音
	/// </summary>
	static public void PlayResultWindow()
	{
		PlaySound("se_result_window", true);
	}

	/// <summary>
	/// リザルト画面
	/// カウント音
	/// </summary>
	static public void PlayResultCount()
	{
		PlaySound("se_result_count", true);
	}

	/// <summary>
	/// リザルト画面
	/// ゲージ音
	/// </summary>
	static public void PlayResultGauge()
	{
		PlaySound("se_result_gage", true);
	}



	/// <summary>
	/// 音楽を再生
	/// </summary>
	static public void PlayBgm(string path)
	{
		if (LoadBgm(path) == false)
		{
			DebugLog("PlayBgm error : " + path);
			return;
		}

		// 停止するもの以外の時は何もしない
		if (Instance.playingBgm != null && Instance.bgmList.ContainsKey(path) && Instance.playingBgm == Instance.bgmList[path])
		{
			Instance.bgmFadeTime = 0;
			Instance.bgmFadeCurrentTime = 0;

			if (Instance.playingBgm != null)
			{
				Instance.playingBgm.volume = SoundSetting.Instance.Bgm;
				if (!Instance.playingBgm.isPlaying)
				{
					Instance.playingBgm.Play();
				}
			}
			return;
		}

		// BGMが掛かってるなら、停止
		if (Instance.playingBgm != null)
		{
			Instance.playingBgm.Stop();
			Destroy(Instance.playingBgm.gameObject);
			Instance.playingBgm = null;
			Instance.bgmList.Remove(Instance.playingBgmPath);
			Instance.playingBgmPath = null;
		}

		// 音楽の再生
		Instance.bgmFadeCurrentTime = 0;
		Instance.playingBgmPath = path;
		Instance.playingBgm = Instance.bgmList[path];
		Instance.playingBgm.volume = SoundSetting.Instance.Bgm;
		Instance.playingBgm.Play();
	}

	/// <summary>
	/// <para>BGMを停止する</para>
	/// </summary>
	static public void StopBgm()
	{
		if (Instance.playingBgm != null)
			{
				Instance.playingBgm.Stop();
			}
	}

	/// <summary>
	/// 再生中の音声
	/// </summary>
	private AudioSource playingVoice;

	/// <summary>
	/// ボイス再生
	/// </summary>
	static public void PlayVoice(string path, bool isStopVoice = true, bool isWaitPlayingVoice = false)
	{
		if (LoadVoice(path) == false)
		{
			DebugLog("PlayVoice error : " + path);
			return;
		}

		AudioSource voice = Instance.voiceList[path];

		PlayVoice(voice, isStopVoice, isWaitPlayingVoice);
	}
	/// <summary>
	/// ボイス再生
	/// </summary>
	static public void PlayVoice(int charId, VoiceType voiceType, bool isStopVoice = true, bool isWaitPlayingVoice = false)
	{
		string path = GetVoiceFilePath(charId, voiceType);
		PlayVoice(path, isStopVoice, isWaitPlayingVoice);
	}


	/// <summary>
	/// ボイス再生
	/// </summary>
	static public void PlayVoice(AudioSource voice, bool isStopVoice = true, bool isWaitPlayingVoice = false)
	{
		if (isWaitPlayingVoice == true && Instance.playingVoice != null && Instance.playingVoice.isPlaying == true)
		{
			return;
		}
		if (isStopVoice)
		{
			StopAllVoice();
		}

		Instance.playingVoice = voice;
		voice.Play();
	}

	/// <summary>
	/// ボイス再生
	/// </summary>
	static public AudioSource GetVoice(int charId, VoiceType voiceType)
	{
		string path = GetVoiceFilePath(charId, voiceType);
		if (LoadVoice(path) == false)
		{
			DebugUtils.LogError("Cant load audio. path is " + path);
			return null;
		}

		AudioSource voice = Instance.voiceList[path];

		return voice;
	}

	/// <summary>
	/// 効果音のボリューム変更
	/// </summary>
	static public void SetSoundVolume(float volume)
	{
		foreach (KeyValuePair<string, AudioSource> source in Instance.soundList)
		{
			source.Value.volume = volume;
		}
	}

	/// <summary>
	/// 音楽のボリューム変更
	/// </summary>
	static public void SetBgmVolume(float volume)
	{
		foreach (KeyValuePair<string, AudioSource> source in Instance.bgmList)
		{
			source.Value.volume = volume;
		}
	}

	/// <summary>
	/// ボイスのボリューム変更
	/// </summary>
	static public void SetVoiceVolume(float volume)
	{
		foreach (KeyValuePair<string, AudioSource> source in Instance.voiceList)
		{
			source.Value.volume = volume;
		}
	}

	// <summary>
	/// すべての音声を止める
	/// (Hitもついでに消しちゃうので動作用)
	/// ゲーム内で同時にボイス再生なんてないし。
	/// </summary>
	static public void StopAllVoice()
	{
		foreach (KeyValuePair<string, AudioSource> source in Instance.voiceList)
		{
			if(source.Value.isPlaying == false) continue;
			source.Value.Stop();
		}
	}
	static public List<string> HasVoiceList(int charId)
	{
		List<string> voiceList = new List<string>();

		foreach (VoiceType voiceType in VoiceType.GetValues(typeof(VoiceType)))
		{
			string path = GetVoiceFilePath(charId, voiceType);
			if (LoadVoice(path) == true)
			{
				voiceList.Add(Path.GetFileNameWithoutExtension(path));
			}
		}

		return voiceList;
	}

	/// <summary>
	/// <para>すべての効果音を開放する</para>
	/// </summary>
	static public void ReleaseAllSound()
	{
		foreach (KeyValuePair<string, AudioSource> source in Instance.soundList)
		{
			Destroy(source.Value.gameObject);
		}
		Instance.soundList.Clear();
	}
	static public void ReleaseThreeDAllSound()
	{
		for (int i = 0; i < Instance.threeDSoundList.Count; i++)
		{
			Destroy(Instance.threeDSoundList[i].gameObject);
		}
		Instance.threeDSoundList.Clear();
	}

	/// <summary>
	/// <para>すべての音楽を開放する</para>
	/// </summary>
	static public void ReleaseAllBgm()
	{
		foreach (KeyValuePair<string, AudioSource> source in Instance.bgmList)
		{
			Destroy(source.Value.gameObject);
		}
		Instance.bgmList.Clear();
	}

	static public void ReleaseAllVoice()
	{
		foreach (KeyValuePair<string, AudioSource> source in Instance.voiceList)
		{
			Destroy(source.Value.gameObject);
		}
		Instance.voiceList.Clear();
	}

	/// <summary>
	/// すべてリリース
	/// </summary>
	[ContextMenu("ReleaseAll")]
	static public void ReleaseAll()
	{
		Instance.StopAllCoroutines();
		ReleaseAllSound();
		ReleaseThreeDAllSound();
		ReleaseAllBgm();
		ReleaseAllVoice();
	}

	[ContextMenu("ReleaseAllWithoutBgm")]
	static public void ReleaseAllWithoutBgm()
	{
		Instance.StopAllCoroutines();
		ReleaseAllSound();
		ReleaseThreeDAllSound();
		ReleaseAllVoice();
	}
	#endregion

	void Awake()
	{
		if (Instance != null && Instance != this)
		{
			GameObject.Destroy(gameObject);
			return;
		}
		_instance = this;
	}

	void LateUpdate()
	{
		UpdateChangeVolume();
		UpdateBgmChange();
	}

	#region 効果音再生関係
	private const string PATH_SE_PREFIX = "Sound/se/";
	private const string PATH_BGM_PREFIX = "Sound/Bgm/";
	
	/// <summary>
	/// 効果音
	/// </summary>
	private Dictionary<string, AudioSource> soundList = new Dictionary<string, AudioSource>();

	/// <summary>
	/// BGM
	/// </summary>
	private Dictionary<string, AudioSource> bgmList = new Dictionary<string, AudioSource>();

	/// <summary>
	/// ボイス
	/// </summary>
	private Dictionary<string, AudioSource> voiceList = new Dictionary<string, AudioSource>();

	// 効果音・BGMの名前
	public static readonly string SE_SELECT = "se_0001";
	public static readonly string SE_CANCEL = "se_0003";
	public static readonly string SE_DECIDE = "se_0004";

	public static class SELabel
	{
		public const string SE_0007 = "se_0007";
		public const string SE_0008 = "se_0008";
		public const string SE_0016 = "se_0016";
		public const string SE_0017 = "se_0017";
		public const string SE_0018 = "se_0018";
		public const string SE_GACHA_APPEARANCE = "se_gacha_appearance";
	}

	public static class BGMLabel
	{
		public const string BGM_1005 = "bgm_1005";
	}

	/// <summary>
	/// 効果音をdelay秒後に鳴らす
	/// </summary>
	public void PlaySE(string path, float delay = 0f)
	{
		StartCoroutine(PlayDelayed(delay, () => PlaySound(path, true)));
	}

	/// <summary>
	/// ボイスをdelay秒後に鳴らす
	/// </summary>
	public void PlayVoice(string path, float delay = 0f)
	{
		StartCoroutine(PlayDelayed(delay, () => PlayVoice(path, true, false)));
	}

	IEnumerator PlayDelayed(float delay, System.Action play)
	{
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}
		play();
	}

	/// <summary>
	/// ボイスの種類
	/// これの追加したら、SystemData にどんなボイスがあるか追加した方がいいと思う・・・。
	/// </summary>
	public enum VoiceType
	{
		MissionStart,		// 出撃時
		Damage,				// 敵から攻撃を受けた時にランダムで鳴る
		IsDead,				// 死亡時
		Kill,				// 敵を撃破
		Result,				// 以下を処理に全て混ぜる
							// 敵の消滅時にランダムで鳴る(70パーの確率)
							// 審判者の鐘を破壊(3パーの確率)
							// 人喰花による自爆
							// 腐汁花による自爆
							// 空蝉メダル回収
							// 拡散地雷による自爆
							// 自爆
							// 樹葬花
		Skill,				// スキル使用時
		LvUp,				// 昇格パーティールでレベルアップ時
	};
	#endregion
}

/// <summary>
/// （旧仕様：ユーザーデータに保持）
/// サウンドの設定データ
/// 
/// AudioListenerを保持するユーザデータが、カメラのインスタンス毎に生成されるため、音量の設定が効かなくなるバグを修正。
/// </summary>
public class SoundSetting
{
	private const float DEFAULT_VOLMUE = 0.8f;

	/// <summary>
	/// デフォルト
	/// </summary>
	private SoundSetting()
	{
		bgm = PlayerPrefs.GetFloat("sound_bgm", DEFAULT_VOLMUE);
		se = PlayerPrefs.GetFloat("sound_se", DEFAULT_VOLMUE);
		voice = PlayerPrefs.GetFloat("sound_voice", 1.0f);
	}

	private static SoundSetting instance = new SoundSetting();

	public static SoundSetting Instance
	{
		get { return instance; }
	}

	private float bgm = DEFAULT_VOLMUE;
	public float Bgm
	{
		get { return bgm; }
		set {
			bgm = value;
			if(Application.isPlaying)
			{
				SoundManager.SetBgmVolume(bgm);
			}
			PlayerPrefs.SetFloat("sound_bgm", value);
		}
	}


	private float se = DEFAULT_VOLMUE;
	public float Se
	{
		get { return se; }
		set
		{
			se = value;

			if (Application.isPlaying)
			{
				SoundManager.SetSoundVolume(se);
			}

			PlayerPrefs.SetFloat("sound_se", value);
		}
	}
	
	private float voice = 1.0f;
	/// <summary>
	/// ボイス
	/// AudioListenerを保持するユーザデータが、カメラのインスタンス毎に生成されるため、音量の設定が効かなくなるバグを修正。
	/// ボイスにも音量調整を実装し、ポイント演出以外のボイスにも実装しました。
	/// ボリューム設定できる箇所は全部変えました。
	/// ロビーのユーザ部分再生ボイスは除く。
	/// </summary>
	public float Voice
	{
		get { return voice; }
		set
		{
			voice = value;

			if (Application.isPlaying)
			{
				SoundManager.SetVoiceVolume(voice);
			}

			PlayerPrefs.SetFloat("sound_voice", value);
		}
	}

	public void SetSeSound(GameObject go)
	{
		if (go)
		{
			var audio = go.GetComponent<AudioSource>();
			if(audio)
			{
				audio.volume = se;
			}
		}
	}

	public void SetVoiceSound(GameObject go)
	{
		if (go)
		{
			var audio = go.GetComponent<AudioSource>();
			if (audio)
			{
				audio.volume = voice;
			}
		}
	}
}
