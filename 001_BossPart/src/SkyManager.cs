/*
 * Builds a sky dome for the stage and keeps it turning. Start takes the sky from the stage data
 * when a "Stage" object exists, and otherwise from a formula over the GvG access day and hour. The
 * public entry points choose it by index or by path instead. Every route stores paths in
 * m_pSkyInfo and instantiates the sky prefab, adding ambient and directional lights for animated
 * types and, outside Start, a weather effect. Each frame, Update rotates the dome about Y
 * according to where the camera faces and copies the animated ambient color into RenderSettings.
 * Color and position calls need sky_obj and its material from LoadSkyBox, and ChangeSkyTypeDel
 * removes the previous objects before a rebuild.
 */
using System;
using System.Collections;
using UnityEngine;
using BossPart;

public class SkyManager : MonoBehaviour
{
    /// <summary>
    /// Seconds over which setAnimation spreads one time-driven light clip: the clip speed is
    /// length/1800, so a clip started at zero reaches its end 1800 seconds later.
    /// </summary>
    private const float MAX_TIME = 1800f;

    /// <summary>
    /// Static instance behind Instance. Awake sets it only when an "Initialize" object exists,
    /// SetSkyFromName and ChangeSkyTypeProc also set it, and OnDestroy clears it.
    /// </summary>
    private static SkyManager sky_manager = null;
    
    // 大元global object
    GameObject sky_obj = null;
    
    // NGUI_RUSH
    GameObject rush_obj = null;
    
    // スカイタイプ
    public int skyType;

    // スカイ回転角度
    float sky_rot_ang_y;
    
    // アンビエント
    Light ambient_obj = null;
    
    // 光源
    GameObject light_obj = null;

    // エフェクト
    GameObject effect_obj = null;
    
    // アニメーションPLAY状態
    WrapMode wrapMode = WrapMode.Default;

    // タイムコード
    string timeLate;

    // NO_TIME用ファイル配列(.assetbundle対応)

    private string[] sky_name = new string[]
    {
        "SKY_BLUE000",
        "SKY_BLUE001",
        "SKY_CLOUDY000",
        "SKY_CLOUDY001",
        "SKY_SUNSET000",
        "SKY_SUNSET001",
        "SKY_SUNSET002",
        "SKY_SUNSET003",
        "SKY_NIGHT000",
        "SKY_LIGHTNING000",
        "SKY_AURORA000",
        "SKY_AURORA001",
        "SKY_AURORA002",
        "SKY_HOLYWAR000",
        "SKY_SNOW000",
    };

    // GVGスカイタイプ
    public enum GVG_SKY_TYPE
    {
        /// <summary>
        /// Values 0 to 8 equal indices into sky_name and gvg_base_path. The code compares skyType
        /// against BLUE001 (1), CLOUDY001 (3), SUNSET000 (4) and SUNSET003 (7) to group skies into
        /// blue, cloudy and sunset bands.
        /// </summary>
        BLUE000,
        BLUE001,
        CLOUDY000,
        CLOUDY001,
        SUNSET000,
        SUNSET001,
        SUNSET002,
        SUNSET003,
        NIGHT000,
        ANI_BLUE000,
        ANI_BLUE001,
        ANI_CLOUDY000,
        ANI_CLOUDY001,
        ANI_SUNSET000,
        ANI_SUNSET001,
        ANI_SUNSET002,
        ANI_SUNSET003,
        ANI_NIGHT000,
        ANI_LIGHTNING,
        ANI_AURORA000,
        ANI_AURORA001,
        ANI_AURORA002,
        ANI_HOLYWAR000,
        ANI_SNOW000,
		SKY_MAX,
    };

    /// <summary>
    /// Folder paths indexed by skyType, in step with sky_name. Index 13 is the holy-war sky and
    /// index 14 the snow sky, which InitTotalWarSky and InitSnowSky build.
    /// </summary>
    private string[] gvg_base_path = new string[]
    {
        "Sky/Blue/BLUE000/",
        "Sky/Blue/BLUE001/",
        "Sky/Cloudy/CLOUDY000/",
        "Sky/Cloudy/CLOUDY001/",
        "Sky/Sunset/SUNSET000/",
        "Sky/Sunset/SUNSET001/",
        "Sky/Sunset/SUNSET002/",
        "Sky/Sunset/SUNSET003/",
        "Sky/Night/SKY_NIGHT000/",
        "Sky/Lightning/SKY_LIGHTNING000/",
        "Sky/Aurora/SKY_AURORA000/",
        "Sky/Aurora/SKY_AURORA001/",
        "Sky/Aurora/SKY_AURORA002/",
        "Sky/Holywar/HOLYWAR000/",
        "Sky/Snow/SNOW000/",
    };

    // インスタンス？
    public static SkyManager Instance
    {
        // Null until Awake runs with an "Initialize" object present or a build entry point runs,
        // and null again after OnDestroy.
        get
        {
            return sky_manager;
        }
    }

    // StageObject
    private GameObject m_pStageObj = null;

    // SkyMeshRenderer
    private MeshRenderer m_pSkyRenderer = null;

    // SkyMaterial
    private Material m_pSkyMt = null;

    // SkyInfo
    private SkyInfo m_pSkyInfo = null;

    // カメラ(スカイ回転に利用)
    private Camera m_camera = null;

    void Awake()
    {
        // Created before the early return, so Start and the entry points can use m_pSkyInfo even
        // in scenes without "Initialize".
        if (m_pSkyInfo == null)
        {
            // スカイインフォ初期化
            m_pSkyInfo = new SkyInfo();
        }

        // データ設定準備チェック(タイトルシーン対応)
        if (GameObject.Find("Initialize") == null)
        {
            // Returning here also leaves m_pStageObj null, so Start then takes the GvG branch.
            return;
        }

        // インスタンス保存
        sky_manager = this;

        // StageObject検索
        m_pStageObj = GameObject.Find("Stage");
    }
    
    /// <summary>
    /// Chooses and builds the first sky. With a stage, the sky and cloud paths come from the
    /// mission's stage_info and selectType stays 0, so no ambient or directional light is loaded.
    /// Without a stage, the GvG formula below chooses the type and animation. The rest places the
    /// dome, disables its Animation and starts the wind sound.
    /// </summary>
    void Start()
    {
        m_pSkyInfo.Clear();

		// 0 keeps the sky static with no lights; 1 and 2 mark animated choices, which also load
		// the ambient and light objects.
		int selectType = 0;
		bool tuto_gvg = false;

        //ゲームチェック
        bool bMission = ( m_pStageObj != null ) ? true: false;

        // AreaInfo作成
        StageInfo _stageInfo = BaseSingleton<MissionBattleWork>.Instance.Model.stage_info;
		
        wrapMode = WrapMode.Default;

        // 存在チェック(念のため)
        if (sky_obj != null)
        {
            // A sky already exists, so nothing is rebuilt and the wind sound is not scheduled
            // again.
            return;
        }

		if (bMission)
		{
			// MISSION時
			m_pSkyInfo.SetSkyPath(_stageInfo.sky_path, true);

			//クラウドパス
			m_pSkyInfo.SetCloudPath( _stageInfo.cloud_path );
		}
		else
		{
			// GVG時
			if (BaseSingleton<GameWork>.Instance.guild_battle_work.tutorial_type == GuildBattleWork.TUTORIAL_TYPE.NORMAL)
			{
				// modVal = (day × hour) mod 31 falls in 0..30 and picks the band. For example, day
				// 10 and hour 14 give 140 mod 31 = 16, so selectType 1 and skyType 16 mod 10 = 6
				// (SUNSET002). Day 3 and hour 5 give 15, so selectType 0 and skyType 3
				// (CLOUDY001).
				int cTime = GvGManager.instance.accessTime.Hour;
				int modVal = (GvGManager.instance.accessTime.Day * cTime) % 31;

				if (modVal < 16)
				{
					// No Animation
					selectType = 0;
					// modVal 0..15 give indices 0..3, the blue and cloudy skies.
					skyType = modVal % 4;
				}
				else if (modVal < 30)
				{
					// 判定タイム
					selectType = 1;
					// modVal 16..29 give indices 0..9, from blue up to lightning.
					skyType = modVal % 10;
				}
				else
				{
					// 特殊タイム
					selectType = 2;
					// Only modVal 30 lands here; adding the hour spreads it over the aurora
					// indices 10..12. For example, hour 14 gives (44 mod 3) + 10 = 12.
					skyType = ((modVal + cTime) % 3) + 10;
				}

				m_pSkyInfo.SetSkyInfo(gvg_base_path[skyType], sky_name[skyType]);

				// アニメ設定
				if (selectType > 0)
				{
					// Blue and sunset skies play a time-driven light animation from the "UP"
					// folder, or from "DN" on even days. Every other type loops the "ANI"
					// animation.
					if (skyType <= (int)GVG_SKY_TYPE.BLUE001 || 
						(skyType >= (int)GVG_SKY_TYPE.SUNSET000 && skyType <= (int)GVG_SKY_TYPE.SUNSET003))
					{
						timeLate = "UP";

						if (GvGManager.instance.accessTime.Day % 2 == 0)
						{
							timeLate = "DN";
						}
					}
					else
					{
						wrapMode = WrapMode.Loop;
					}

					m_pSkyInfo.SetAnimPath(wrapMode == WrapMode.Loop ? "ANI" : timeLate);
				}
			}
        }

        // データ無し対応
        if (string.IsNullOrEmpty(m_pSkyInfo.GetSkyPath()))
        {
            // With no sky path, the default sky is used and tuto_gvg suppresses the lights below.
            m_pSkyInfo.SetSkyInfo(AreaInfo.DEFAULT_SKY_BASE, AreaInfo.DEFAULT_SKY_NAME);
            tuto_gvg = true;
        }

        // スカイ本体作成
        LoadSkyBox(ref tuto_gvg);

        // Lights load only for animated GvG choices whose own sky prefab loaded; LoadSkyBox sets
        // tuto_gvg when it had to fall back.
        if (selectType > 0 && tuto_gvg == false)
        {
            //アンビエント作成
            LoadAmbient();

            //光源ロード
            LoadLight();
        }

		//ゲーム時
        if (bMission)
        {
            // データ無し対応
            if (string.IsNullOrEmpty(m_pSkyInfo.GetCloudPath()))
            {
                m_pSkyInfo.SetCloudPath(AreaInfo.DEFAULT_CLOUD_PATH);
            }

            LoadRushEffect();

            // スカイ親指定
            sky_obj.transform.parent = m_pStageObj.transform;
            rush_obj.transform.parent = m_pStageObj.transform;
            
            //クラウド作成
            GameObject _prefab = ResourceLoader.Load<GameObject>(m_pSkyInfo.GetCloudPath());
            // The cloud instance is kept only as a child of the stage. No field refers to it, so
            // ChangeSkyTypeDel does not remove it.
            GameObject _cloud_obj = GameObject.Instantiate(_prefab) as GameObject;
            _cloud_obj.transform.parent = m_pStageObj.transform;
            _prefab = null;

            //スカイシェーダー指定
            Renderer _spRenderer = sky_obj.GetComponent<Renderer>();
            // Renderer.material gives this sky its own material instance, so swapping the shader
            // here leaves the prefab's material untouched.
            _spRenderer.material.shader = Shader.Find("Toon/Basic");
        }

        // スカイPOS
        sky_obj.transform.position = new Vector3(0, 0, 0);
        // Doubled scale; LoadSkyMain applies the same position and scale.
        sky_obj.transform.localScale = new Vector3(2.0f, 2.0f, 2.0f);

        // Animation無効化(必要な場合あらためて有効にする)
        Animation _anim = sky_obj.GetComponent<Animation>();
        if (_anim != null)
        {
            // Keeps the dome's own Animation from playing; the light clips run on their own
            // objects through setAnimation.
            _anim.enabled = false;
        }


        // PlaySkySound fires after 2 seconds and then every 2.5 seconds.
        InvokeRepeating("PlaySkySound", 2.0f, 2.5f);
    }

    void Update()
    {
        if (sky_obj == null)
        {
            return;
        }

        // スカイ自動回転
        Vector3 axis = new Vector3(0.0f, 1.0f, 0.0f);
        // The rotation is rebuilt each frame from the accumulated angle rather than added to the
        // current transform.
        Quaternion quat = Quaternion.AngleAxis(sky_rot_ang_y, axis);
        sky_obj.transform.rotation = quat;

        // Looked up lazily and retried every frame until a mission or boss-quest camera manager
        // exists; until then the angle does not change.
        if (m_camera == null)
        {
            // カメラ指定
            if( MissionCameraManager.Get() != null )
            {
                m_camera = MissionCameraManager.Get().cam_main;
            }
            else if( BossQuestCameraManager.Instance != null )
            {
                m_camera = BossQuestCameraManager.Instance.cam_main;
            }
        }

        if (m_camera != null)
        {
            // カメラによる自動回転
            Vector3 vCamVec = m_camera.transform.forward;
            // fDot is the cosine between the camera's view and world forward, clamped to 0 when
            // facing backward. fSinTheta is the matching sine, so the turn speed is 1.5 degrees
            // per second times that sine. Looking along +X gives dot 0, sine 1 and 1.5°/s; looking
            // straight forward gives 0°/s; looking backward is clamped to full speed.
            float fDot = Vector3.Dot(vCamVec, Vector3.forward);
            if (fDot < 0.0f)
            {
                fDot = 0.0f;
            }
            float fSinTheta = Mathf.Sqrt(1.0f - fDot * fDot);
            float fSinTemp = fSinTheta * Time.deltaTime * 1.5f;

            // Facing toward +X increases the angle, and facing toward -X decreases it.
            if (vCamVec.x >= 0.0f)
            {
                sky_rot_ang_y += fSinTemp;
            }
            else
            {
                sky_rot_ang_y -= fSinTemp;
            }
        }

        // Y回転補正
        if (sky_rot_ang_y > 180.0f)
        {
            sky_rot_ang_y -= 360.0f;
        }

        if (sky_rot_ang_y < -180.0f)
        {
            sky_rot_ang_y += 360.0f;
        }
        
        // アンビエント有効チェック
        if (ambient_obj != null)
        {
            // The ambient Light is disabled in LoadAmbient, so its animated color reaches the
            // scene only through this copy each frame.
            RenderSettings.ambientLight = ambient_obj.color;
        }
    }
    
    public Color GetSkyColor()
    {
        // Returns white when no sky has been built; otherwise returns the current _TintColor of
        // the sky's material instance.
        Color sky_color = Color.white;

        if (sky_obj == null)
        {
            return sky_color;
        }

        sky_color = m_pSkyMt.GetColor("_TintColor");
        return sky_color;
    }
    
    /// <summary>
    /// 背景の色を変える
    /// </summary>
    public void SetSkyColor(Color color, float time = 0f)
    {
        if (sky_obj == null)
        {
            return;
        }

        iTween tween = base.gameObject.GetComponent<iTween>();
        if (tween != null && tween.name == "SkyTween")
        {
            // 既存トゥイーンがあるなら削除する(色付き岩の光除去対応)
            UnityEngine.Object.Destroy(tween);
        }

        // Tweens from the current tint to the new color over time seconds. iTween calls
        // UpdateHandler on each step, and UpdateHandler writes the value into _TintColor.
        Color old_color = this.GetSkyColor();
        Hashtable ht = iTween.Hash("from", old_color, "to", color, "time", time, "onupdate", "UpdateHandler", "name", "SkyTween");
        iTween.ValueTo(base.gameObject, ht);
    }

    public void InitTotalWarSky()
    {
        // Removes the current sky, lights and effect before the rebuild.
        ChangeSkyTypeDel();

        // Index 13 is the holy-war sky, which ChangeSkyTypeProc always builds without lights.
        skyType = 13;
        timeLate = "UP";

        ChangeSkyTypeProc();

        InvokeRepeating("PlaySkySound", 2.0f, 2.5f);
    }

    public void InitSnowSky()
    {
        ChangeSkyTypeDel();

        // Index 14 is the snow sky. It is neither blue, cloudy nor sunset, so ChangeSkyTypeProc
        // gives it a looping animation and loads its lights.
        skyType = 14;
        timeLate = "UP";

        ChangeSkyTypeProc();

        InvokeRepeating("PlaySkySound", 2.0f, 2.5f);
    }
    
    /// <summary>
    /// スカイー作成開始(IDから)
    /// </summary>
    public void SetSkyFromID(int skyID, int animType)
    {
        // IDs above 14 fall back to index 0 (BLUE000).
        if (skyID > gvg_base_path.Length-1)
        { 
            skyID = (int)GVG_SKY_TYPE.BLUE000;
        }
        
        string basepath = gvg_base_path[skyID];
        string skyname = sky_name[skyID];

        // animType picks the light-animation folder: 0 for none, 1 for "DN", 2 for "UP" and 3 for
        // "ANI". Values above 3 become 0.
        string[] animstr = new string[] {
            string.Empty,
            "DN",
            "UP",
            "ANI",
        };

        if (animType > animstr.Length-1)
        {
            animType = 0;
        }

		if (animType != 0)
		{
            string animname = skyname + "_AMBLGT_" + animstr[animType];
            // Probes for the ambient clip. For example, skyID 4 with animType 2 loads
            // "Sky/Sunset/SUNSET000/LGT_UP/SKY_SUNSET000_AMBLGT_UP". If the clip is missing, the
            // sky is built with an empty animation folder.
            AnimationClip _animclip = ResourceLoader.Load<AnimationClip>(basepath + "LGT_" + animstr[animType] + "/" + animname);

            if (_animclip == null)
            {
		    	animType = 0;
            }
		}

        skyType = skyID;

        // The sky prefab lives under SKYOBJ in the type's folder, for example
        // "Sky/Blue/BLUE000/SKYOBJ/SKY_BLUE000".
        SetSkyFromName(basepath + "SKYOBJ/" + skyname, animstr[animType]);
    }

    /// <summary>
    /// スカイー作成開始(名前指定)
    /// </summary>
    public void SetSkyFromName(string strSkyPath, string strSkyAnimPath)
    {
        sky_manager = this;
		
        wrapMode = WrapMode.Default;
        
        m_pSkyInfo.SetSkyPath(strSkyPath, false);
        m_pSkyInfo.SetCloudPath( null );
        m_pSkyInfo.SetAnimPath(strSkyAnimPath);

        // selectType 1 loads lights unless LoadSkyBox falls back to the default sky. The cloud
        // path cleared above is set to the default inside LoadSkyMain.
        LoadSkyMain(1);
    }

    //スカイタイプ変更
    public void ChangeSkyType()
    {
        // Destroys the current sky objects, steps skyType and timeLate to the next combination,
        // then rebuilds from the new values.
        ChangeSkyTypeDel();
        SetSkyTypeIndex();
        ChangeSkyTypeProc();
    }
        
    public void ChangeSkyTypeDel()
    {
        // The rush and cloud objects created in Start are not destroyed here.
        if (sky_obj != null)
        {
            GameObject.Destroy(sky_obj.gameObject);
        }

        if (light_obj != null)
        {
            GameObject.Destroy(light_obj.gameObject);
        }
        
        if (ambient_obj != null)
        {
            GameObject.Destroy(ambient_obj.gameObject);
        }

		ChangeSkyTypeDelCloud();
    }

    // スカイタイプ変更
    public void ChangeSkyTypeDelCloud()
    {
        if (effect_obj != null)
        {
            GameObject.Destroy(effect_obj.gameObject);
        }
    }

    // 風音再生
    private void PlaySkySound()
	{
		SoundManager.PlaySound("se_wind_loop", false);
	}

    /// <summary>
    /// ラッシュ配置
    /// </summary>
    private void UpdateFever()
    {
        bool isFever = false;

        if (BossFeverGauge.Instance != null)
        {
            if (BossFeverGauge.Instance.IsFever() || BossFeverGauge.Instance.IsBurst())
            {
                isFever = true;
            }
        }
        else
        {
            if (FeverGauge.Instance.IsFever())
            {
                isFever = true;
            }
        }

        rush_obj.SetActive(isFever);

        rush_obj.transform.localScale = NguiSetting.GetAdjustScreen();
    }

    /// <summary>
    /// パーティクルの再生・停止
    /// </summary>
    private void SetParticleEmission(GameObject go, bool enable)
    {
        ParticleSystem[] _particles = go.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem _particle in _particles)
        {
            _particle.enableEmission = enable;
        }
    }
    
    private void UpdateHandler(Color color)
    {
        // Callback named in SetSkyColor's iTween hash; each tween step writes the color into the
        // sky material.
        m_pSkyMt.SetColor("_TintColor", color);
    }
    
    // SET VALUE
    private void setAnimation(Animation setAnim)
    {
        setAnim.playAutomatically = false;

        // Without a GvGManager, the clip plays from its start.
        if (GvGManager.instance == null)
        {
            setAnim.Play();
            return;
        }

        // res is the time left until the match end time.
        TimeSpan res = GvGManager.instance.fieldStatus.matchEndTime - GvGManager.instance.accessTime;

        if (wrapMode == WrapMode.Default)
        {
            // TIME PLAY
            float setTime = (SkyManager.MAX_TIME - (float)res.TotalSeconds) / SkyManager.MAX_TIME;

            foreach (AnimationState state in setAnim)
            {
                state.wrapMode = wrapMode;
                state.speed = state.clip.length / SkyManager.MAX_TIME;

                state.time = state.clip.length * setTime;
            }
        }
        else
        {
            // LOOP PLAY
            float setTime = SkyManager.MAX_TIME - (float)res.TotalSeconds;

            foreach (AnimationState state in setAnim)
            {
                if (wrapMode == WrapMode.Default)
                {
                    state.speed = 0.5f;
                    state.time = (setTime / state.speed) % state.clip.length;
                }

                // Looping skies get WrapMode.Loop on each state before Play.
                state.wrapMode = wrapMode;
            }
        }

        setAnim.Play();
    }

    // スカイ作成開始
    private void ChangeSkyTypeProc()
    {
        bool tuto_gvg = false;

        sky_manager = this;

        wrapMode = WrapMode.Default;

        // Starts as an animated choice; the checks below drop it to 0 for static cases.
        int selectType = 1;

        // Blue and sunset skies are time-driven unless timeLate is "NOMAL" or "NONE", which keep
        // them static. Cloudy skies with "C_NOMAL" are static, and every other case loops.
        if (skyType <= (int)GVG_SKY_TYPE.BLUE001 ||
            (skyType >= (int)GVG_SKY_TYPE.SUNSET000 && skyType <= (int)GVG_SKY_TYPE.SUNSET003))
        {
            // ANIM TIME SET
            if (timeLate == "NOMAL" || timeLate == "NONE")
            {
                selectType = 0;
            }
        }
        else if (skyType <= (int)GVG_SKY_TYPE.CLOUDY001 && timeLate == "C_NOMAL")
        {
            selectType = 0;
        }
        else
        {
            wrapMode = WrapMode.Loop;
        }

        if (skyType == 13)
        {
            // 宣戦布告時は強制でNO_TIMEタイプ
            selectType = 0;
        }

        // スカイ基本情報作成
        m_pSkyInfo.SetSkyInfo(gvg_base_path[skyType], sky_name[skyType]);
        m_pSkyInfo.SetCloudPath(null);
        // The animation path is always "_ANI" here; timeLate only decides selectType and wrapMode.
        m_pSkyInfo.SetAnimPath("_ANI");

        // スカイオブジェ作成
        LoadSkyMain(selectType);
    }

    // スカイ作成開始
    private void LoadSkyMain(int selectType)
    {
        bool tuto_gvg = false;

        // Loads the weather effect before the sky; if its prefab is missing, any existing effect
        // is destroyed.
        LoadSkyEffect(m_pSkyInfo.GetEffectPath());

        // データ無し対応
        if (string.IsNullOrEmpty(m_pSkyInfo.GetSkyPath()))
        {
            m_pSkyInfo.SetSkyInfo(AreaInfo.DEFAULT_SKY_BASE, AreaInfo.DEFAULT_SKY_NAME);
            tuto_gvg = true;
        }

        // データ無し対応
        if (string.IsNullOrEmpty(m_pSkyInfo.GetCloudPath()))
        {
            // Only the path is defaulted; this route instantiates no cloud object.
            m_pSkyInfo.SetCloudPath(AreaInfo.DEFAULT_CLOUD_PATH);
        }

        // スカイ本体作成
        LoadSkyBox(ref tuto_gvg);

        // スカイPOS
        sky_obj.transform.position = new Vector3(0, 0, 0);
        sky_obj.transform.localScale = new Vector3(2.0f, 2.0f, 2.0f);
        
        // Static skies stop after the dome, with no ambient or directional light.
        if (selectType == 0)
        {
            // RETURN
            return;
        }

        if (tuto_gvg == false)
        {
            //アンビエント作成
            LoadAmbient();

            //光源ロード
            LoadLight();
		}
	}


	// スカイエフェクト作成
	public void LoadSkyEffect(string eff_path)
    {
        //天気特殊エフェクト作成
        GameObject _prefab = ResourceLoader.Load<GameObject>(eff_path);

        // The previous effect_obj reference is overwritten here, not destroyed.
        if (_prefab != null)
        {
            // エフェクト本体作成
            effect_obj = GameObject.Instantiate(_prefab) as GameObject;
        }
        else
        {
            if (effect_obj != null)
            {
                GameObject.Destroy(effect_obj.gameObject);
            }
        }
    }

    // スカイボックス作成
    private void LoadSkyBox(ref bool tuto_gvg)
    {
        //スカイ作成
        GameObject _prefab = ResourceLoader.Load<GameObject>(m_pSkyInfo.GetSkyPath());

        // A missing prefab switches to the default sky and sets tuto_gvg through ref, so callers
        // skip the lights of the requested type.
        if (_prefab == null)
        {
            m_pSkyInfo.SetSkyInfo(AreaInfo.DEFAULT_SKY_BASE, AreaInfo.DEFAULT_SKY_NAME);
            tuto_gvg = true;
            _prefab = ResourceLoader.Load<GameObject>(m_pSkyInfo.GetSkyPath());
        }

        // スカイ本体作成
        sky_obj = GameObject.Instantiate(_prefab) as GameObject;

        // The prefab must carry a MeshRenderer; shadows are turned off for the dome.
        m_pSkyRenderer = sky_obj.GetComponent<MeshRenderer>();
        m_pSkyRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        m_pSkyRenderer.receiveShadows = false;

        // Material instance kept for GetSkyColor and UpdateHandler.
        m_pSkyMt = m_pSkyRenderer.material;

        _prefab = null;
    }

    // RUSHエフェクト作成
    private void LoadRushEffect()
    {
        // 初回はFALSEで生成
        GameObject _prefab = ResourceLoader.Load<GameObject>("Effects/skill_effect/Prefabs/rush_bg_light");
        rush_obj = GameObject.Instantiate(_prefab) as GameObject;
        rush_obj.SetActive(false);

        _prefab = null;
    }

    // アンビエント作成
    private void LoadAmbient()
    {
        //アンビエント作成
        GameObject _prefab = ResourceLoader.Load<GameObject>(m_pSkyInfo.GetAmbientPath());

        // With no ambient prefab, no ambient object is made and RenderSettings is left as it is.
        if (_prefab == null)
        {
            return;
        }

        GameObject _ambient = GameObject.Instantiate(_prefab) as GameObject;

        Light _light = _ambient.GetComponent<Light>();
        RenderSettings.ambientLight = _light.color;

        // aniアタッチ
        Animation _anim = _ambient.GetComponent<Animation>();
        // When the prefab has no Animation but an animation path is set, one is added with a dummy
        // clip. With base S and path P, the clip S + "_AMBLGT_" + P + "_DMY" is loaded from S +
        // "LGT_" + P + "/" + that name.
        if (_anim == null && m_pSkyInfo.ANIM_PATH != string.Empty)
        {
            _anim = _ambient.AddComponent<Animation>();

            // anim名作成
            string clipdmy =  m_pSkyInfo.SKY_BASE + "_AMBLGT_" + m_pSkyInfo.ANIM_PATH + "_DMY";
            string animName = m_pSkyInfo.SKY_BASE + "LGT_" + m_pSkyInfo.ANIM_PATH + "/" + clipdmy;

            AnimationClip dmyAnim = ResourceLoader.Load<AnimationClip>(animName);
            if (dmyAnim != null)
            {
                _anim.clip = dmyAnim;
                _anim.AddClip(_anim.clip, clipdmy);
            }

        }

        // Any Animation present, whether it came with the prefab or was added, is placed in time
        // by setAnimation.
        if (_anim != null)
        {
            this.setAnimation(_anim);
        }

        // Disabled so the Light does not shine itself; Update copies its color into
        // RenderSettings.ambientLight every frame.
        _light.enabled = false;
        ambient_obj = _light;
    }

    // ライト作成
    private void LoadLight()
    {
        //ライト作成
        GameObject _prefab = ResourceLoader.Load<GameObject>(m_pSkyInfo.GetLightPath());
        if (_prefab == null)
        {
            return;
        }

        GameObject _light = GameObject.Instantiate(_prefab) as GameObject;

        Animation _anim = _light.GetComponent<Animation>();
        // Same dummy-clip setup as LoadAmbient, with "_LIGHT_" in the clip name.
        if (_anim == null && m_pSkyInfo.ANIM_PATH != string.Empty)
        {
            _anim = _light.AddComponent<Animation>();

            // anim名作成
            string clipdmy =  m_pSkyInfo.SKY_BASE + "_LIGHT_" + m_pSkyInfo.ANIM_PATH + "_DMY";
            string animName = m_pSkyInfo.SKY_BASE + "LGT_" + m_pSkyInfo.ANIM_PATH + "/" + clipdmy;

            AnimationClip dmyAnim = ResourceLoader.Load<AnimationClip>(animName);
            if (dmyAnim != null)
            {
                _anim.clip = dmyAnim;
                _anim.AddClip(_anim.clip, clipdmy);
            }
        }

        if (_anim != null)
        {
            this.setAnimation(_anim);
        }

        light_obj = _light.gameObject;

        //元のライトを削除
        _light = GameObject.Find("Directional light");
        // Destroys the scene's object named "Directional light" so that the instantiated light
        // takes its place; this runs after light_obj is stored.
        MonoBehaviour.Destroy(_light);
    }
    
    
    // スカイタイプ取得
    private void SetSkyTypeIndex()
    {
        // Steps the (skyType, timeLate) pair used by ChangeSkyType. Blue skies cycle NOMAL, UP,
        // DN, NONE, and sunsets cycle UP, DN. When a band ends, the index advances; if the new
        // index is blue or sunset, the method recurses once, which also advances the fresh
        // timeLate. Example: (0,NOMAL) → (0,UP) → (0,DN) → (0,NONE) → (1,UP), and (4,DN) → (5,DN).
        if (skyType <= (int)GVG_SKY_TYPE.BLUE001 ||
            (skyType >= (int)GVG_SKY_TYPE.SUNSET000 && skyType <= (int)GVG_SKY_TYPE.SUNSET003))
        {
            // PATERN1
            if (timeLate == "NOMAL" && skyType <= (int)GVG_SKY_TYPE.BLUE001)
            {
                timeLate = "UP";
            }
            else if (timeLate == "UP" && skyType <= (int)GVG_SKY_TYPE.BLUE001)
            {
                timeLate = "DN";
            }
            else if (timeLate == "DN" && skyType <= (int)GVG_SKY_TYPE.BLUE001)
            {
                timeLate = "NONE";
            }
            else if (timeLate == "NONE" && (skyType >= (int)GVG_SKY_TYPE.SUNSET000) && skyType <= (int)GVG_SKY_TYPE.SUNSET003)
            {
                timeLate = "UP";
            }
            else if (timeLate == "UP" && (skyType >= (int)GVG_SKY_TYPE.SUNSET000) && skyType <= (int)GVG_SKY_TYPE.SUNSET003)
            {
                timeLate = "DN";
            }
            else
            {
                if (skyType <= (int)GVG_SKY_TYPE.BLUE001)
                {
                    timeLate = "NOMAL";
                }
                else
                {
                    timeLate = "UP";
                }

                skyType++;

                // The cycle wraps at 13, so it never reaches the holy-war or snow skies. After the
                // wrap, the recursion turns (0,NOMAL) into (0,UP).
                if (skyType >= 13)
                {
                    skyType = 0;
                    timeLate = "NOMAL";
                }

                if (skyType <= (int)GVG_SKY_TYPE.BLUE001 || (skyType >= (int)GVG_SKY_TYPE.SUNSET000 && skyType <= (int)GVG_SKY_TYPE.SUNSET003))
                {
                    SetSkyTypeIndex();
                }

                return;
            }
        }
        else
        {
            // PATERN2
            if (skyType <= (int)GVG_SKY_TYPE.CLOUDY001 && timeLate != "C_NOMAL")
            {
                // Cloudy skies get one extra static step each: (2,NOMAL) → (2,C_NOMAL) → (3,NONE)
                // → (3,C_NOMAL) → (4,UP).
                timeLate = "C_NOMAL";
                return;
            }
            else
            {
                // Skies from index 8 up advance one index at a time with timeLate NONE, for
                // example (8,UP) → (9,NONE).
                timeLate = "NONE";

                skyType++;

                if (skyType >= 13)
                {
                    skyType = 0;
                    timeLate = "NOMAL";
                }

                if (skyType <= (int)GVG_SKY_TYPE.BLUE001 || (skyType >= (int)GVG_SKY_TYPE.SUNSET000 && skyType <= (int)GVG_SKY_TYPE.SUNSET003))
                {
                    SetSkyTypeIndex();
                }

                return;
            }
        }

        return;
    }

    // スカイ位置設定
    public void SetSkyPosition(Vector3 vPos)
    {
        // Expects a sky already built by LoadSkyBox.
        sky_obj.transform.position = vPos;
    }

    // スカイデストロイ
    void OnDestroy()
    {
        // ステージオブジェ
        if (m_pStageObj != null)
        {
            m_pStageObj = null;
        }

        // SkyMeshRenderer
        m_pSkyRenderer = null;
        
        // SkyMaterial
        if (m_pSkyMt != null)
        {
            m_pSkyMt = null;
        }
        
        // SkyManager
        sky_manager = null;
    }
}
