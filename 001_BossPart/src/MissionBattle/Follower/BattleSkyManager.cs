/*
 * Builds a battle backdrop by instantiating a sky, a cloud and an ambient object under one parent,
 * then turns the sky about the world up axis each frame. Start calls Init before caching the quest
 * camera manager, so the camera is only read once Update runs. The sky's yaw changes faster the
 * further the main camera looks away from world forward, and the direction of change follows the
 * sign of the camera's forward x.
 */
using UnityEngine;

namespace MissionBattle.Follower
{
	public class BattleSkyManager : MonoBehaviour
	{
		[SerializeField]
		private GameObject parentObj;
		private GameObject skyObj;
		private float skyRotationY;
		
		private QuestCameraManager cameraManager;
        /// <summary>
        /// Index into skyPathList that picks the sky Init loads; it must lie from 0 to 12.
        /// </summary>
        public int PATH_NUMBER;
		private string[] skyPathList = new string[]
		{
		"Sky/Blue/BLUE000/SKY_BLUE000",
		"Sky/Blue/BLUE001/SKY_BLUE001",
		"Sky/Cloudy/CLOUDY000/SKY_CLOUDY000",
		"Sky/Cloudy/CLOUDY001/SKY_CLOUDY001",
		"Sky/Sunset/SUNSET000/SKY_SUNSET000",
		"Sky/Sunset/SUNSET001/SKY_SUNSET001",
		"Sky/Sunset/SUNSET002/SKY_SUNSET002",
		"Sky/Sunset/SUNSET003/SKY_SUNSET003",
		"Sky/Night/SKY_NIGHT000/SKY_NIGHT000",
		"Sky/Lightning/SKY_LIGHTNING000/SKY_LIGHTNING000",
		"Sky/Aurora/SKY_AURORA000/SKY_AURORA000",
		"Sky/Aurora/SKY_AURORA001/SKY_AURORA001",
		"Sky/Aurora/SKY_AURORA002/SKY_AURORA002"
		};
		void Start()
		{
			Init();
			cameraManager = QuestCameraManager.Instance;
		}
		void Update()
		{
			if(skyObj == null)
			{
				return;
			}
			Vector3 axis = new Vector3(0, 1, 0);
			Quaternion rot = Quaternion.AngleAxis(skyRotationY, axis);
			skyObj.transform.rotation = rot;
			if(cameraManager != null && cameraManager.cam_main != null)
			{
				Vector3 cameraZaxis = cameraManager.cam_main.transform.forward;
				// The dot with world forward is clamped to zero, so a camera facing backwards
				// turns the sky at full rate; sqrt(1 - dot²) is the sine of the view angle. A
				// camera facing +x gives dot 0 and 1.5 degrees per second, and one facing straight
				// ahead gives 0.
				float dot = Vector3.Dot(cameraZaxis, Vector3.forward);
				if(dot < 0)
				{
					dot = 0;
				}
				float cos = Mathf.Sqrt(1.0f - dot * dot);
				float angle =  cos * Time.deltaTime * 1.5f;	
				if( cameraZaxis.x >= 0 )
				{
					skyRotationY += angle;
				}
				else
				{
					skyRotationY -= angle;
				}
			}
			// Keeps the yaw between -180 and 180 degrees, so 181 becomes -179.
			if(skyRotationY > 180)
			{
				skyRotationY -= 360;
			}
			if(skyRotationY < -180)
			{
				skyRotationY += 360;
			}
		}	
		
		public void Init()
		{
			string ambientAdd = "_AMBLGT";
			AreaInfo prop = new AreaInfo();
			
			string skyPath = prop.sky_path;
			if(string.IsNullOrEmpty(skyPath))
			{
				skyPath = AreaInfo.DEFAULT_SKY_BASE;
			}
			InitSky(skyPathList[PATH_NUMBER]);
			
			string cloudPath = prop.cloud_path;
			if(string.IsNullOrEmpty(cloudPath))
			{
				cloudPath = AreaInfo.DEFAULT_CLOUD_PATH;
			}
			InitCloud(cloudPath);
			
			// The ambient path is built from skyPath, not from the skyPathList entry that was
			// loaded.
			string ambientPath = skyPath + ambientAdd;
			InitAmbient(ambientPath);
		}
		
		public void InitSky(string bundlePath)
		{
			string shaderName = "Toon/Basic";
			skyObj = BundleInstantiate(bundlePath);
			skyObj.transform.parent = parentObj.transform;
			skyObj.transform.position = Vector3.zero;
			skyObj.transform.localScale = new Vector3(2.0f, 2.0f, 2.0f);
			
			MeshRenderer mr = skyObj.GetComponent<MeshRenderer>();
			mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			mr.receiveShadows = false;
			
			Renderer r = skyObj.GetComponent<Renderer>();
			r.material.shader = Shader.Find(shaderName);
			if(skyObj == null)
			{
				return;
			}
			Animation anm = skyObj.GetComponent<Animation>();
			if(anm != null)
			{
				anm.enabled = false;
			}
		}
		
		public void InitCloud(string bundlePath)
		{
			GameObject cloud = BundleInstantiate(bundlePath);
			cloud.transform.parent = parentObj.transform;
		}
		public void InitAmbient(string bundlePath)
		{
			GameObject ambient = BundleInstantiate(bundlePath);
			ambient.transform.parent = parentObj.transform;
		}
		
		private GameObject BundleInstantiate(string bundlePath)
		{
			GameObject go = ResourceLoader.Load<GameObject>(bundlePath, true, false);
			return Instantiate(go) as GameObject;
		}
	}
}
