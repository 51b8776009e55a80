/*
 * Builds a ship GameObject from per-location part prefabs. Setting ShipName, directly or through
 * SetStandardPartsName, resolves the prefab-level ShipDataSetting from ShipData. When that setting
 * exists, it also sizes three jagged arrays of seven location rows each: part paths, loaded
 * prefabs and instances. The row lengths come from the setting's location counts. Paths are filled
 * by the SetPrefabPartsName overloads. LoadPrefab then loads them, instantiates the hull from slot
 * [0][0] and the other parts, adds rigidbodies, colliders and colour-variant textures, parents
 * each part to its joint on the hull's own ShipDataSetting, and computes bounds. Ship codes are
 * "ship" plus three characters, or eight characters when index 7 is a digit, optionally followed
 * by one uppercase colour letter.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class ShipBaseScript : MonoBehaviour
{
	public string ShipName
	{
		get 
		{
			return this.shipName;
		}
		// The setter forgets the cached shot points and instance setting so they are re-read from
		// the next hull. It reloads the prefab setting and reallocates all part arrays when that
		// setting resolves, which drops any part names set before.
		set 
		{
			this.shipName = this.GetShipNameFromPath(value); // 入力がship108だったとしても、ship108C等として入れ込まれた時も考慮。
			this.shotPoint = null;
			this.mineShipSetting = null;
			this.shipSettingResource = ShipData.GetShipSetting(this.shipName);
			if(this.shipSettingResource == null)
			{
				Debug.Log(value + " null");
			}

			this.InitShipPartsObject();
		}
	}

	/// <summary>
	/// Lazily refetches from the ShipData cache; stays null when the ship prefab or its
	/// ShipDataSetting is missing.
	/// </summary>
	public ShipDataSetting ShipSettingResource{ get{ 
			if(this.shipSettingResource == null)
			{
				this.shipSettingResource = ShipData.GetShipSetting(this.shipName);
			}
			return this.shipSettingResource; } }

	/// <summary>
	/// This is the ShipDataSetting on the instantiated hull, separate from ShipSettingResource on
	/// the prefab. It stays null until LoadPrefab or Clone has created obj_ship.
	/// </summary>
	public ShipDataSetting MineShipSetting
	{
		get 
		{
			if(this.mineShipSetting == null && this.obj_ship != null)
			{
				this.mineShipSetting = this.obj_ship.GetComponent<ShipDataSetting>();
			}
			
			return this.mineShipSetting;
		}
	}

	/// <summary>
	/// Filled on first read through UpdateShotPoint; still null if no hull exists yet.
	/// </summary>
	public GameObject[][] ShotPoint
	{
		get {
			if(this.shotPoint == null)
			{
				this.UpdateShotPoint();
			}
			return this.shotPoint;
		}
	}

	/// <summary>
	/// Cached after the first successful lookup; returns null while there is no hull, which makes
	/// the colour and alpha setters below no-ops.
	/// </summary>
	public CombineMesh CombineInfo
	{
		get 
		{ 
			if(this.combineInfo == null)
			{
				if(this.obj_ship == null)
				{
					return null;
				}
				this.combineInfo = this.obj_ship.GetComponent<CombineMesh>();
			}
			return this.combineInfo;
		}
	}

	/// <summary>
	/// Path of the hull part at location 0, slot 0; prfName must already be allocated.
	/// </summary>
	public string PrfShipName
	{
		get
		{
			return this.PrfName[0][0];
		}
	}

	public string[][] PrfName
	{
		get
		{
			return this.prfName;
		}
	}

    /// <summary>
    /// PARTS_MASS goes on each attached part's kinematic rigidbody and BODY_MASS on the hull's
    /// dynamic one, both set in LoadPrefab.
    /// </summary>
    protected const float PARTS_MASS = 100f;
    
    protected const float BODY_MASS = 500f;
    
    private string shipName;
    
    private ShipDataSetting shipSettingResource;
    
    private ShipDataSetting mineShipSetting;
    
    private GameObject[][] shotPoint;
    
    /// <summary>
    /// Root instance of the hull; LoadPrefab destroys and replaces it, and Clone copies another
    /// script's.
    /// </summary>
    public GameObject obj_ship;
    
    /// <summary>
    /// Collider holder returned by AttachCapsule, or found by name in Clone.
    /// </summary>
    public GameObject hit_obj;
    
    /// <summary>
    /// World-space union of the enabled renderers, rebuilt by CalcBounds.
    /// </summary>
    public Bounds bounds = default(Bounds);
    
    /// <summary>
    /// Loaded prefabs per [location][slot]; same shape as prfName and partsObject, so one index
    /// pair addresses all three.
    /// </summary>
    protected GameObject[][] partsResource;
    
    protected GameObject[][] partsObject;
    
    /// <summary>
    /// Layer given to every collider of the ship, set at the start of LoadPrefab.
    /// </summary>
    protected int collision_layer;
    
    private CombineMesh combineInfo;

    public string user_name = "test_name";

    //パーツ名。部位ごとの二次元配列で格納する。
    protected string[][] prfName;

    //部位ごとの配列を確保
    private void InitShipPartsObject()
	{
		if(this.ShipSettingResource == null)
		{
			Debug.LogError("ShipSetting is null " + this.ShipName);
			return;
		}
		this.prfName = new string[7][];
        for (int i = 0; i < this.prfName.Length; i++)
		{
			this.prfName[i] = new string[this.ShipSettingResource.GetLocationCount(i)];
		}
		this.partsObject = new GameObject[7][];
        for (int j = 0; j < this.partsObject.Length; j++)
		{
			this.partsObject[j] = new GameObject[this.ShipSettingResource.GetLocationCount(j)];
		}
		this.partsResource = new GameObject[7][];
        for (int k = 0; k < this.partsResource.Length; k++)
		{
			this.partsResource[k] = new GameObject[this.ShipSettingResource.GetLocationCount(k)];
		}
	}

	public void UpdateShotPoint()
	{
		if(this.MineShipSetting != null)
		{
			this.shotPoint = this.MineShipSetting.GetShotPoints();
		}
	}

	/// <summary>
	/// Setting ShipName first reallocates the arrays; prfName is then replaced wholesale by the
	/// setting's defaults. The folder prefix uses the argument as given, so "ship108C" yields
	/// ShipName "ship108" but prefix "Ships/ship108C/".
	/// </summary>
	public void SetStandardPartsName(string base_ship_name)
	{
		this.ShipName = base_ship_name;

        if (this.ShipSettingResource == null)
        {
            return;
        }

        this.ClearPrefabPartsName();
        this.ClearPrefabPartsObject();

		this.prfName = this.ShipSettingResource.GetDefaultPartsNames("Ships/" + base_ship_name + "/");
    }

	public void SetDummyPartsName(string base_ship_name)
	{
		this.SetStandardPartsName(base_ship_name);
	}

	/// <summary>
	/// Reuses an existing CapsuleCollider on hit_obj or adds one; hit_obj must already be set by
	/// LoadPrefab or Clone.
	/// </summary>
	public CapsuleCollider GetCapsuleCollider()
	{
		CapsuleCollider capsuleCollider = this.hit_obj.GetComponent<CapsuleCollider>();
		if (capsuleCollider == null)
		{
			capsuleCollider = this.hit_obj.AddComponent<CapsuleCollider>();
		}
		return capsuleCollider;
	}

	//パーツ名を消去
    public void ClearPrefabPartsName()
	{
		for (int i = 0; i < this.prfName.Length; i++)
		{
			for (int j = 0; j < this.prfName[i].Length; j++)
			{
				this.prfName[i][j] = null;
			}
		}
	}

    //パーツオブジェクトを消去
    protected void ClearPrefabPartsObject()
    {
        for (int i = 0; i < this.partsObject.Length; i++)
        {
            for (int j = 0; j < this.partsObject[i].Length; j++)
            {
                this.partsObject[i][j] = null;
                this.partsResource[i][j] = null;
            }
        }
    }

    public void SetDefaultPrefabName()
	{
		this.SetStandardPartsName("ship000");
    }

	/// <summary>
	/// Slots past the row length return an empty string instead of throwing; index must still be
	/// non-negative and location a valid row.
	/// </summary>
	public string GetPrefabPartsName(ShipPartsLocation location, int index)
	{
		if (index < this.prfName[(int)location].Length)
		{
			return this.prfName[(int)location][index];
		}
		return string.Empty;
	}

	/// <summary>
	/// Null or empty entries leave their slot untouched. SIDE_R names get "_R" appended before path
	/// resolution. Entries beyond the row length are only logged by the overload below.
	/// </summary>
	public void SetPrefabPartsName(ShipPartsLocation location, List<string> prf_parts_name)
	{
		if (prf_parts_name == null)
		{
			return;
		}
		for (int i = 0; i < prf_parts_name.Count; i++)
		{
			if (prf_parts_name[i] != null && prf_parts_name[i].Length != 0)
			{
				string partsName = prf_parts_name[i];
				if (location == ShipPartsLocation.SIDE_R)
				{
					partsName += "_R";
				}
				this.SetPrefabPartsName(location, i, partsName);
			}
		}
	}

	/// <summary>
	/// Turns a part name into a resource path. Example: "ship108_TOPP01" has no "/", and "ship" is
	/// found at 0; index 7 is '_', so the folder is 7 characters, giving
	/// "Ships/ship108/ship108_TOPP01". A name matching none of the rules stores an empty string,
	/// which LoadPartsPrefab later skips.
	/// </summary>
	public void SetPrefabPartsName(ShipPartsLocation location, int index, string prf_parts_name)
	{
		// Out-of-range or unallocated input is only logged; nothing is stored.
		if (index < 0 || this.prfName == null || index >= this.prfName[(int)location].Length)
		{
			Debug.Log("SetPrefabPartsNameError!! shipName : " + this.ShipName + " location : " + location.ToString() + " index : " + index + " name : " + prf_parts_name);
		}
		else if (prf_parts_name == null)
		{
			this.prfName[(int)location][index] = null;
		}
		else if (prf_parts_name.IndexOf("/") >= 0)
		{
			this.prfName[(int)location][index] = prf_parts_name;
		}
		else
		{
			string partsPath = string.Empty;
			// The last "ship" occurrence is used, so a name holding several ship codes takes the
			// final one as its folder.
			int shipIndex = prf_parts_name.LastIndexOf("ship");
			if (shipIndex >= 0)
			{
				int prefixLength = 0;
				if (this.IsIdiotShipName(prf_parts_name))
				{
					prefixLength = 8;
				}
				else
				{
					prefixLength = 7;
				}
				string shipFolder = prf_parts_name.Substring(shipIndex, prefixLength);
				partsPath = "Ships/" + shipFolder + "/" + prf_parts_name.Substring(shipIndex);
			}
			// Each "U" prefix test runs after the ship rule and overwrites its result, but only
			// when the name starts with that prefix, e.g. "UHEADP0012" becomes
			// "Parts/Head/UHEADP0012/UHEADP0012".
			int prefixIndex = prf_parts_name.IndexOf("UHEAD");
			if (prefixIndex == 0)
			{
				partsPath = "Parts/Head/" + prf_parts_name + "/" + prf_parts_name;
			}
			prefixIndex = prf_parts_name.IndexOf("UTOP");
			if (prefixIndex == 0)
			{
				partsPath = "Parts/Top/" + prf_parts_name + "/" + prf_parts_name;
			}
			prefixIndex = prf_parts_name.IndexOf("UBOT");
			if (prefixIndex == 0)
			{
				partsPath = "Parts/Bot/" + prf_parts_name + "/" + prf_parts_name;
			}
			prefixIndex = prf_parts_name.IndexOf("UTAIL");
			if (prefixIndex == 0)
			{
				partsPath = "Parts/Tail/" + prf_parts_name + "/" + prf_parts_name;
			}
			prefixIndex = prf_parts_name.IndexOf("USIDEP");
			if (prefixIndex == 0)
			{
				// Stripping "_R" and "_L" makes both sides resolve to the same prefab path, e.g.
				// "USIDEP0003_R" becomes "Parts/Side/USIDEP0003/USIDEP0003". LoadPrefab mirrors
				// the row-6 copy.
				prf_parts_name = prf_parts_name.Replace("_R", string.Empty).Replace("_L", string.Empty);
				partsPath = "Parts/Side/" + prf_parts_name + "/" + prf_parts_name;
			}
			this.prfName[(int)location][index] = partsPath;
		}
	}

	/// <summary>
	/// Keeps only ASCII digits, so "P012a" becomes "012" and then 12. An id with no digits makes
	/// int.Parse throw a FormatException.
	/// </summary>
	public void SetPrefabPartsName(ShipPartsLocation location, int index, string partsId, bool isUnique)
	{
		if (partsId == null)
		{
			this.prfName[(int)location][index] = null;
			return;
		}
		string digits = string.Empty;
		for (int i = 0; i < partsId.Length; i++)
		{
			if (partsId[i] >= '0' && partsId[i] <= '9')
			{
				digits += partsId[i];
			}
		}
		this.SetPrefabPartsName(location, index, int.Parse(digits), isUnique);
	}

	/// <summary>
	/// The id is passed unpadded; ShipData.GetPartsPath does the zero padding and may return null,
	/// which is stored as is.
	/// </summary>
	public void SetPrefabPartsName(ShipPartsLocation location, int index, int partsId, bool isUnique)
	{
		this.prfName[(int)location][index] = ShipData.GetPartsPath(location, index, partsId.ToString(), isUnique);
	}

	/// <summary>
	/// Empty string rather than null, so LoadPartsPrefab skips the slot; the live instance in
	/// partsObject is not touched.
	/// </summary>
	public void SetPartsEmpty(ShipPartsLocation location, int index)
	{
		this.partsResource[(int)location][index] = null;
		this.prfName[(int)location][index] = string.Empty;
	}

	/// <summary>
	/// True only when the name has at least eight characters and index 7 is a digit. For example,
	/// "ship1234" gets an 8-character code and "ship108C" a 7-character one.
	/// </summary>
	protected bool IsIdiotShipName(string name)
	{
		if (name.Length < 8)
		{
			return false;
		}
		int digit = 0;
		return int.TryParse(string.Empty + name[7], out digit);
	}

	public void SetColorRGB(Color color)
	{
		if(this.CombineInfo == null)
		{
			return;
		}
		this.CombineInfo.SetColorRGB(color);
	}

	public void SetAlpha(float alpha)
	{
		if(this.CombineInfo == null)
		{
			return;
		}
		this.CombineInfo.SetColorA(alpha);
	}

	public void SetAlphaAnimation(float to , float time)
	{
		if(this.CombineInfo == null)
		{
			return;
		}
		this.CombineInfo.SetAlphaAnimation(to, time);
	}

	protected virtual void Awake()
	{
    }

    protected virtual void Start()
    {
	}

	/// <summary>
	/// Missing prefabs are warned about, except names containing "_R" or "_DMY", which may be
	/// absent without a warning; null is returned either way.
	/// </summary>
	protected GameObject ResourceLoad(string file_name)
	{
		GameObject resource = ResourceLoader.Load<GameObject>(file_name, true, false);
		if (resource == null && file_name.LastIndexOf("_R") == -1 && file_name.LastIndexOf("_DMY") == -1)
		{
			DebugUtils.LogWarning("file not found: " + file_name);
		}
		return resource;
	}

	/// <summary>
	/// Recursively adds a disabled BoxCollider to every object with a MeshFilter, set to ignore the
	/// collider on ignore_object.
	/// </summary>
	protected void CalcBoundingBox(GameObject go, GameObject ignore_object)
	{
		
		MeshFilter meshFilter = go.GetComponent<MeshFilter>();
		if (meshFilter != null)
		{
			BoxCollider boxCollider = go.AddComponent<BoxCollider>();
            Physics.IgnoreCollision(ignore_object.GetComponent<Collider>(),boxCollider);
            boxCollider.enabled = false;

        }
        for (int i = 0; i < go.transform.childCount; i++)
		{
			this.CalcBoundingBox(go.transform.GetChild(i).gameObject, ignore_object);
		}
    }

	/// <summary>
	/// Every renderer object, inactive ones excluded, gets its own BoxCollider with a fresh
	/// PhysicMaterial. The collider ignores ignore_object's collider when one exists and is moved
	/// to collision_layer.
	/// </summary>
	protected void AddBoundingBox(GameObject go, GameObject ignore_object)
	{
		//Renderが含まれるGameObjectを配列に取り出す
		Renderer[] renderers = go.GetComponentsInChildren<Renderer>();
		for (int i = 0; i < renderers.Length; i++)
		{
			//BoxCollider付ける
			Renderer renderer = renderers[i];
			BoxCollider boxCollider = renderer.gameObject.AddComponent<BoxCollider>();
			PhysicMaterial physicMaterial = new PhysicMaterial("ship_parts");
			boxCollider.material = physicMaterial;
			if (ignore_object != null && ignore_object.GetComponent<Collider>() != null)
			{
				Physics.IgnoreCollision(ignore_object.GetComponent<Collider>(), boxCollider);
			}
			renderer.gameObject.layer = this.collision_layer;
		}
	}

	/// <summary>
	/// Removes the uppercase colour letter after every ship code. Example:
	/// "Ships/ship108/ship108C_TOPP01" finds "ship" at 6, followed by '/', and keeps it. The next
	/// search from 13 finds it at 14, and the 'C' at 21 is removed, giving
	/// "Ships/ship108/ship108_TOPP01". Null or empty input returns null.
	/// </summary>
	protected string GetPathExceptColor(string path)
    {
		if (path == null || path.Length == 0)
		{
			return null;
		}
        string shipPrefix = "ship"; //string形の"ship"という変数
		int shipIndex = path.IndexOf(shipPrefix); //path中で"ship"が入っている位置
        while (shipIndex >= 0) //shipIndexが"-1"になるまで繰り返す
		{
            int prefixLength = 0;
            if (IsIdiotShipName(path.Substring(shipIndex)))
            {
                prefixLength = 8;
            }
            else
            {
                prefixLength = 7;
            }
            // A code that ends the string has no colour letter, so the scan stops.
            if (shipIndex + prefixLength >= path.Length)
            {
                break;//path文字列長オーバーでブレイク
            }
			string colorLetter = path.Substring(shipIndex + prefixLength, 1); //文字列"ship000"でshipIndex=0・prefixLength=7ならindex 7の文字＝すなわち種類区分（A,B,C...）を切り出して取る
            if (char.IsLetter(colorLetter, 0) && char.IsUpper(colorLetter, 0))
			{
				path = path.Remove(shipIndex + prefixLength, 1); //色データの文字を消去する
			}
            shipIndex = path.IndexOf(shipPrefix, shipIndex + prefixLength); //次の"ship"を探す
        }
        return path;
	}

	/// <summary>
	/// Starts at the last "ship", so in practice only that code is inspected.
	/// "Ships/ship108/ship108C_TOPP01" yields "C", and a path without a colour letter yields an
	/// empty string.
	/// </summary>
	protected string GetColorFromPath(string path)
	{
		if (path == null)
		{
			return null;
		}
		string color = string.Empty;
		string shipPrefix = "ship";
		int shipIndex = path.LastIndexOf(shipPrefix);
		while (shipIndex >= 0)
		{
            int prefixLength = 0;
			if (this.IsIdiotShipName(path.Substring(shipIndex)))
			{
				prefixLength = 8;
			}
			else
			{
				prefixLength = 7;
			}
			if (shipIndex + prefixLength >= path.Length)
			{
				break;
			}
			string colorLetter = path.Substring(shipIndex + prefixLength, 1); //色
			if (char.IsLetter(colorLetter, 0) && char.IsUpper(colorLetter, 0))
			{
				if (!(color == string.Empty) && !(color == colorLetter))
				{
					DebugUtils.LogError("invalid color data:" + path);
				}
				color = colorLetter;
			}
			shipIndex = path.IndexOf(shipPrefix, shipIndex + prefixLength);
		}
		return color;
	}

	/// <summary>
	/// Returns the 7- or 8-character code at the last "ship". The input comes back unchanged when
	/// there is no "ship" or too few characters follow it, e.g. "ship10".
	/// </summary>
	protected string GetShipNameFromPath(string path)
	{
		if (path == null)
		{
			return null;
		}
		string shipPrefix = "ship";
		int shipIndex = path.LastIndexOf(shipPrefix);
		while (shipIndex >= 0)
		{
			int prefixLength = 0;
			if (this.IsIdiotShipName(path.Substring(shipIndex)))
			{
				prefixLength = 8;
			}
			else
			{
				prefixLength = 7;
			}
			if (shipIndex + prefixLength > path.Length)
			{
				break;
			}
			return path.Substring(shipIndex, prefixLength);
		}
		return path;
	}

	/// <summary>
	/// Inserts color_str right after the last ship code, or appends it when the code ends the
	/// string, e.g. "ship108_body" with "C" becomes "ship108C_body". An existing uppercase letter
	/// is kept, and a different one is logged as a mismatch.
	/// </summary>
	protected string AddColorString(string path, string color_str)
	{
		if (path == null)
		{
			return null;
		}
		string shipPrefix = "ship";
		int shipIndex = path.LastIndexOf(shipPrefix);
		while (shipIndex >= 0)
		{
			int prefixLength = 0;
			if (this.IsIdiotShipName(path.Substring(shipIndex)))
			{
				prefixLength = 8;
			}
			else
			{
				prefixLength = 7;
			}
			if (shipIndex + prefixLength > path.Length)
			{
				break;
			}
			if (shipIndex + prefixLength == path.Length)
			{
				path += color_str;
				break;
			}
			string colorLetter = path.Substring(shipIndex + prefixLength, 1);
			if (char.IsLetter(colorLetter, 0) && char.IsUpper(colorLetter, 0))
			{
				if (colorLetter != color_str)
				{
					DebugUtils.LogError("mismatch color");
				}
			}
			else
			{
				path = path.Insert(shipIndex + prefixLength, color_str);
			}
			shipIndex = path.IndexOf(shipPrefix, shipIndex + prefixLength);
		}
		return path;
	}

	//色差し替え
	protected bool ChangeColorVariation(GameObject go, string path)
	{
        
		if (path == null)
		{
			return false;
		}
		string colorFromPath = GetColorFromPath(path);
		if (colorFromPath == string.Empty)
		{
			return false;
		}
        string userShipName = this.GetShipNameFromPath(path);
        if (userShipName == string.Empty)
		{
			return false;
		}
		MeshRenderer[] componentsInChildren = go.GetComponentsInChildren<MeshRenderer>();
		for(int i = 0; i < componentsInChildren.Length; i++)
		{
			Material material = componentsInChildren[i].material;
			Material materialCopy = new Material(material);
			componentsInChildren[i].material = materialCopy;
			string textureName = materialCopy.mainTexture.name;
            string colorTextureName = AddColorString(textureName, colorFromPath);
            string texturePath = string.Concat(new string[]
            {
                "Ships/",
                userShipName,
                "/",
                userShipName,
                colorFromPath,
                "tex/",
                colorTextureName
            });
            Texture texture = ResourceLoader.Load<Texture>(texturePath, true, false);
            if (texture == null)
            {
                DebugUtils.LogError("texture error!! " + texturePath);
            }
            materialCopy.SetTexture("_MainTex", texture);

        }
		SkinnedMeshRenderer[] componentsInChildren2 = go.GetComponentsInChildren<SkinnedMeshRenderer>();
		for (int j = 0; j < componentsInChildren2.Length; j++)
		{
			Material material = componentsInChildren2[j].material;
			Material materialCopy = new Material(material);
			componentsInChildren2[j].material = materialCopy;
			string textureName = materialCopy.mainTexture.name;
			string colorTextureName = this.AddColorString(textureName, colorFromPath);
			string texturePath = string.Concat(new string[]
			{
				"Ships/",
				userShipName,
				"/",
                userShipName,
                colorFromPath,
				"tex/",
				colorTextureName
			});
			Texture texture = ResourceLoader.Load<Texture>(texturePath, true, false);
			if (texture == null)
			{
				DebugUtils.LogError("texture error!! " + texturePath);
			}
			materialCopy.SetTexture("_MainTex", texture);
		}
        return true;
    }

    /// <summary>
    /// Names are stripped of colour before loading, because colour is applied later by
    /// ChangeColorVariation on the instances. Empty or null names are skipped.
    /// </summary>
    protected void LoadPartsPrefab()
	{
        string pathPrefix = string.Empty;
        if (this.PrfName == null)
		{
			Debug.LogError("LoadPartsPrefab:" + this.ShipName);
			return;
		}
		for (int i = 0; i < this.PrfName.Length; i++)
		{
			for (int j = 0; j < this.PrfName[i].Length; j++)
			{
				//パーツ名を色抜きのパスに変更
				string path = pathPrefix + this.GetPathExceptColor(this.PrfName[i][j]);
				if (path == string.Empty)
				{
					continue;
				}
				// USIDEP parts load in row 5 unless the path contains "_RONLY", and in row 6
				// unless it contains "_LONLY".
				if (path.IndexOf("USIDEP") >= 0)
				{
					if (i == 5 && path.LastIndexOf("_RONLY") < 0)
					{
						this.partsResource[i][j] = this.ResourceLoad(path);
					}
					if (i == 6 && path.LastIndexOf("_LONLY") < 0)
					{
						this.partsResource[i][j] = this.ResourceLoad(path);
					}
				}

				else
				{
					this.partsResource[i][j] = this.ResourceLoad(path);
                }
			}
		}
        // A row-5 part is kept only when row 6 has a part in the same slot; this indexes row 6
        // with row 5's slot count.
        for (int l = 0; l < this.partsResource[5].Length; l++)
        {
            if (this.partsResource[6][l] == null)
            {
                this.partsResource[5][l] = null;
            }
        }
    }

	/// <summary>
	/// Returns null without building anything when the hull prefab at [0][0] did not load, but the
	/// old obj_ship has already been destroyed by then.
	/// </summary>
	public virtual GameObject LoadPrefab(int collision_layer)
	{
        //既存のobj_shipを破棄
        if (this.obj_ship != null)
        {
            UnityEngine.Object.DestroyImmediate(this.obj_ship);
        }
        this.collision_layer = collision_layer;
        // This disables collisions between all objects on this layer, other ships included, not
        // only this ship's parts.
        Physics.IgnoreLayerCollision(collision_layer, collision_layer);
        this.LoadPartsPrefab();
        if (this.partsResource == null || partsResource.Length == 0)
        {
            DebugUtils.LogError("parts not found.");
            return null;
        }
        if (partsResource[0][0] == null)
        {
            return null;
        }
        this.obj_ship = GameObject.Instantiate(this.partsResource[0][0]);
        this.obj_ship.name = this.partsResource[0][0].name;
        //色差し替え
        this.ChangeColorVariation(this.obj_ship, this.PrfName[0][0]);
        //船体全体にRigidbody=物体のような質量を持たせる
        Rigidbody rigidbody = this.obj_ship.AddComponent<Rigidbody>();
        rigidbody.mass = BODY_MASS;
        rigidbody.drag = 3f;
        rigidbody.angularDrag = 1f;
        rigidbody.useGravity = true;
        rigidbody.isKinematic = false;
        rigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
        this.hit_obj = this.AttachCapsule(this.obj_ship);
        // Row 0 is skipped because it is the hull instantiated above.
        for (int i = 0; i < 7; i++)
        {
            if (i != 0)
            {
                for (int j = 0; j < this.partsResource[i].Length; j++)
                {
                    if (this.partsResource[i][j] != null)
                    {
                        //値が入っていれば
                        this.partsObject[i][j] = UnityEngine.Object.Instantiate(this.partsResource[i][j]);
                        this.ProcessSpecialParts((ShipPartsLocation)i, j, this.partsObject[i][j]);
                        // Both sides share one side prefab path, so the row-6 copy is mirrored by
                        // negating its x scale, and its rotation is reset.
                        if (i == 6 && this.PrfName[i][j].IndexOf("USIDEP") >= 0)
                        {
                            Vector3 localScale = this.partsObject[i][j].transform.localScale;
                            localScale.x *= -1f;
                            this.partsObject[i][j].transform.localScale = localScale;
                            this.partsObject[i][j].transform.localEulerAngles = Vector3.zero;
                        }
                        this.ChangeColorVariation(this.partsObject[i][j], this.PrfName[i][j]);
                        // Parts are kinematic and gravity-free; they follow the hull once
                        // AttachParts parents them.
                        rigidbody = this.partsObject[i][j].AddComponent<Rigidbody>();
                        rigidbody.mass = PARTS_MASS;
                        rigidbody.useGravity = false;
                        rigidbody.isKinematic = true;
                        rigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
                        this.partsObject[i][j].AddComponent<ShipPartsCollision>();
                        this.AddBoundingBox(this.partsObject[i][j], this.obj_ship);
                    }
                }
            }
        }
        // Must run after the hull exists, because joints come from the hull's own MineShipSetting;
        // shot points are then read from the same hull.
        this.AttachParts();
        this.UpdateShotPoint();
        // Ratio 0.25 gives an outline of (0.03 - 0.002) * 0.25 + 0.002 = 0.009.
        this.ChangeToonSetting(this.obj_ship, 0.25f);
        if (DebugConfig.QuestBattleSetting.is_combine_texture_material)
        {
            CombineMesh.CombineObject(this.obj_ship);
        }
        // Bounds are computed after optional mesh combining, and the layer pass below also covers
        // colliders created by AttachCapsule and AddBoundingBox.
        this.CalcBounds();
        Collider[] componentsInChildren = this.obj_ship.GetComponentsInChildren<Collider>();
        for (int k = 0; k < componentsInChildren.Length; k++)
        {
            componentsInChildren[k].gameObject.layer = collision_layer;
        }
        ShipUtility.ChangeShader(this.obj_ship);
        return this.obj_ship;
    }

	//ボーディングボックスの値を確定
	public void CalcBounds()
	{
		if (this.obj_ship == null)
		{
			return;
		}
		Renderer[] renderers = this.obj_ship.GetComponentsInChildren<Renderer>(false);
		this.bounds = default(Bounds);
		for (int i = 0; i < renderers.Length; i++)
		{
			Renderer renderer = renderers[i];
			if (renderer.enabled)
			{
				if (this.bounds.min == this.bounds.max)
				{
					this.bounds.SetMinMax(renderer.bounds.min, renderer.bounds.max);
				}
				else
				{
					this.bounds.Encapsulate(renderer.bounds);
				}
			}
		}
	}

	/// <summary>
	/// Only side parts whose path names ship022_SIDEP00 to 02 are changed. Each slot's animation
	/// time is set to length minus index * 8/60 seconds, so slot 3 starts 0.4 s before the end,
	/// staggering the copies.
	/// </summary>
	protected void ProcessSpecialParts(ShipPartsLocation location, int index, GameObject parts)
	{
        if (location != ShipPartsLocation.SIDE_L && location != ShipPartsLocation.SIDE_R)
        {
            return;
        }
		string partsPath = this.PrfName[(int)location][index];
		if (partsPath == null)
		{
			return;
		}
		if (partsPath.IndexOf("ship022_SIDEP00") >= 0 || partsPath.IndexOf("ship022_SIDEP01") >= 0 || partsPath.IndexOf("ship022_SIDEP02") >= 0)
		{
			Animation[] animations = parts.GetComponentsInChildren<Animation>();
			for (int i = 0; i < animations.Length; i++)
			{
				Animation animation = animations[i];
				AnimationState animationState = animation["ship022_sidep00_anim"];
				if (animationState != null)
				{
					animationState.time = animationState.length - (float)index * 8f / 60f;
				}
				AnimationState animationState2 = animation["ship022_sidep00_R_anim"];
				if (animationState2 != null)
				{
					animationState2.time = animationState2.length - (float)index * 8f / 60f;
				}
			}
		}
	}

	/// <summary>
	/// Includes inactive children, unlike most lookups in this class.
	/// </summary>
	protected void SetAnimationEnable(GameObject obj, bool enable)
	{
		Animation[] animations = obj.GetComponentsInChildren<Animation>(true);
		for (int i = 0; i < animations.Length; i++)
		{
			Animation animation = animations[i];
			animation.enabled = enable;
		}
	}

	/// <summary>
	/// Turns shadows off on every renderer. On shaders whose name contains "Toon/", ratio 0 to 1
	/// maps the outline linearly from 0.002 to 0.03.
	/// </summary>
	public void ChangeToonSetting(GameObject obj, float ratio)
	{
		float maxOutline = 0.03f;
		Renderer[] renderers = obj.GetComponentsInChildren<Renderer>();
		for (int i = 0; i < renderers.Length; i++)
        {
            Renderer renderer = renderers[i];

            if (renderer != null)
            {
                renderer.shadowCastingMode = ShadowCastingMode.Off;
                renderer.receiveShadows = false;
                string shaderName = renderer.material.shader.name;
                if (shaderName.IndexOf("Toon/") >= 0)
                {
                    float outline = (maxOutline - 0.002f) * ratio + 0.002f;
                    renderer.material.SetFloat("_Outline", outline);
                }
            }
        }
    }

	/// <summary>
	/// The code length follows IsIdiotShipName, or the length of "capital000" when the runtime type
	/// is exactly CapitalInfo; hullName is only logged. When the setting has a ShipCollider prefab,
	/// a copy is parented at the hull's position and renamed, and all its colliders go to
	/// collision_layer.
	/// </summary>
	protected GameObject AttachCapsule(GameObject ship_obj)
	{
		GameObject colliderObject = null; //obj_ship複製先
		int prefixLength = 0;
		if (this.IsIdiotShipName(ship_obj.name))
		{
			prefixLength = 8;
		}
		else
		{
			prefixLength = 7;
		}
		string hullName = ship_obj.name.Substring(0, prefixLength);
		string colliderName = "ShipCollider";
		if (base.GetType() == typeof(CapitalInfo))
		{
			hullName = ship_obj.name.Substring(0, "capital000".Length);
			colliderName = "CapitalCollider";
		}
		DebugUtils.Log("ship_name->" + hullName);
        GameObject colliderPrefab = null;
        if (this.ShipSettingResource != null && this.ShipSettingResource.ShipCollider != null)
        {
            colliderPrefab = this.ShipSettingResource.ShipCollider;
        }
		if (colliderPrefab != null)
		{
			colliderObject = UnityEngine.Object.Instantiate(colliderPrefab);
			colliderObject.transform.position = ship_obj.transform.position;
			colliderObject.transform.parent = ship_obj.transform;
			colliderObject.name = colliderName;
			Collider[] componentsInChildren = colliderObject.GetComponentsInChildren<Collider>();
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				componentsInChildren[i].gameObject.layer = this.collision_layer;
			}
			colliderPrefab = null;
			return colliderObject;
		}

        // エラー回避のための苦肉の策
        Transform tra = ship_obj.transform.Find(colliderName);
        if (tra == null)
        {
            colliderObject = new GameObject(colliderName);
            colliderObject.transform.parent = ship_obj.transform;
        }
        else
        {
            colliderObject = tra.gameObject;
            colliderObject.transform.parent = ship_obj.transform;
        }
        
        colliderObject.layer = this.collision_layer;
        return colliderObject;
	}

	/// <summary>
	/// The part comes from slot parts_index and the joint from jnt_index, and the name at jnt_index
	/// must be non-null. The position is set before parenting so the part lands on the joint, then
	/// its local rotation is zeroed. MineShipSetting is called directly, so a hull with a
	/// ShipDataSetting must exist.
	/// </summary>
	protected void AttachParts(ShipPartsLocation location, int jnt_index, int parts_index)
	{
		GameObject parts = this.partsObject[(int)location][parts_index];
		if (parts != null && this.PrfName[(int)location][jnt_index] != null) //partsObjectがnull以外・PrfNameが非null
		{
			GameObject partsLocation = this.MineShipSetting.GetPartsLocation(location, jnt_index);
			if (partsLocation != null)
			{
                parts.transform.position = partsLocation.transform.position;
                parts.transform.parent = partsLocation.transform;
				parts.transform.localEulerAngles = Vector3.zero;
			}
		}
	}

	//名前から"(Clone)"を取り除く
	public void DeleteCloneFromName(GameObject go)
	{
		go.name = go.name.Replace("(Clone)", string.Empty);
		for (int i = 0; i < go.transform.childCount; i++)
		{
			this.DeleteCloneFromName(go.transform.GetChild(i).gameObject); //さしずめ再帰関数
		}
	}

	//orgのobj_shipを複製する
	public void Clone(ShipBaseScript org)
	{
		if (org.obj_ship == null)
		{
			Debug.LogError("clone failed.");
			return;
		}
		this.obj_ship = UnityEngine.Object.Instantiate(org.obj_ship);
		this.obj_ship.name = org.obj_ship.name; 
		this.hit_obj = this.obj_ship.transform.FindChild("ShipCollider").gameObject;
		this.DeleteCloneFromName(this.obj_ship);
	}

	/// <summary>
	/// Attaches every slot to the joint with the same index.
	/// </summary>
	protected void AttachParts()
	{
		for (int i = 0; i < this.partsObject.Length; i++)
		{
			for (int j = 0; j < this.partsObject[i].Length; j++)
			{
				this.AttachParts((ShipPartsLocation)i, j, j);
			}
		}
	}
}
