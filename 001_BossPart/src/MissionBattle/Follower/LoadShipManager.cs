/*
 * Builds a battle ship GameObject from a ship setting. Prefab names for each part slot live in
 * prfName, the prefabs loaded for them in partsResource, and their instances in partsObject; all
 * three are indexed [location][slot], and location 0, slot 0 is the body. A caller first picks the
 * ship through ShipName or SetStandardPartsName, which sizes the arrays from ShipSettingResource.
 * It may then override names with SetPrefabPartsName or ReadShipPrefabName, and finally calls
 * LoadPrefab. LoadPrefab loads the prefabs, builds a dynamic body with a hit object, adds
 * kinematic parts with box colliders, snaps them to joints and applies color variants and shader
 * settings. Path helpers parse the 7- or 8-character 'ship' token and an optional uppercase color
 * letter after it.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using MissionBattle.Follower;

namespace MissionBattle.Follower
{
    /// <summary>
    /// 船の設定リソースを読み込んで実際に船のヘッダ以下の部分を生成するコンポーネント
    /// </summary>
    public class LoadShipManager : BaseSingleton<LoadShipManager>
    {
        // 交差判定されない船のTOPなどのパーツの重さ
        private const float PARTS_MASS = 100;
        // ぶっ飛ばされない船の重さ
        private const float BODY_MASS = 500;

        /// <summary>
        /// Only the ship token is kept here, for example 'ship000'. It is the key passed to
        /// ShipData.GetShipSetting.
        /// </summary>
        private string shipName;
        // 船の設定リソース
        private ShipDataSetting shipSettingResource;

        // 船につける当たり判定用のレイヤー名
        private int collision_layer;
        // parts_object[ShipPartsLocation][parts_index]
        private GameObject[][] partsObject;
        // 船の組み立て時に使用するパーツのプレハブリソース
        private GameObject[][] partsResource;
        // prefName[ShipPartsLocation][parts_index]
        private string[][] prfName;
        /// <summary>
        /// バトルで扱う船の情報
        /// </summary>
        public FollowerBattleShipInfo shipInfo;
        public string ShipName {
            get {
                return shipName;
            }
            // Assigning a path keeps only its token: 'Ships/ship000/ship000' becomes 'ship000',
            // because the last lowercase 'ship' is at 14 and the token is 7 long. The setter then
            // fetches the setting and reallocates all part arrays, so every name and object
            // assigned before is dropped.
            set {
                shipName = GetShipNameFromPath (value);
                shipSettingResource = ShipData.GetShipSetting (shipName);
                if (shipSettingResource == null){
                    Debug.Log (shipName + " null");
                }
                // Runs even when the lookup failed. InitShipPartsObject then retries through
                // ShipSettingResource and, if that is still null, leaves the previous arrays in
                // place.
                InitShipPartsObject ();
            }
        }
        
        /// <summary>
        /// 設定リソース
        /// </summary>
        public ShipDataSetting ShipSettingResource {
            get {
                // Each read repeats ShipData.GetShipSetting for as long as the cached setting is
                // null, so a failed lookup is tried again on every access.
                if (shipSettingResource == null){
                    Debug.Log (shipName);
                    shipSettingResource = ShipData.GetShipSetting (shipName);
                }
                return shipSettingResource;
            }
        }
        
        /// <summary>
        /// 各パーツの配置数を定めた配列と各パーツの３Ｄオブジェクトの配列を初期化する
        /// </summary>
        private void InitShipPartsObject()
        {    
            // Without a setting the arrays are neither created nor resized, so every later method
            // works on whatever arrays existed before, or on null ones.
            if(ShipSettingResource == null){
                Debug.LogError("ShipSetting is null " + ShipName);
                return;
            }
            //パーツの設定を把握するのに必要なパスとファイル名の配列の初期化
            prfName = new string[7][];
            // Seven locations, each sized by GetLocationCount. The three arrays get the same
            // shape, so [location][slot] names the same slot in each of them.
            for (int i = 0; i < prfName.Length; i++) {
                prfName [i] = new string[ShipSettingResource.GetLocationCount (i)];
            }
            partsObject = new GameObject[7][];
            for (int i = 0; i < partsObject.Length; i++){
                partsObject [i] = new GameObject[ShipSettingResource.GetLocationCount (i)];
            }
            partsResource = new GameObject[7][];
            for (int i = 0; i < partsResource.Length; i++){
                partsResource [i] = new GameObject[ShipSettingResource.GetLocationCount (i)];
            }
        }
        
        protected override void Awake ()
        {
            base.Awake ();
        }
        
        /// <summary>
        /// ファイル名を使っているshipの設定に変更する。
        /// </summary>
        public void SetStandardPartsName (string shipName)
        {
            // The ShipName setter reallocates the arrays empty. The two clears matter when the
            // setting lookup failed and the old arrays were kept.
            this.ShipName = shipName;
            this.ClearPrefabPartsName ();
            this.ClearPrefabPartsObject ();
            // Default names arrive only through an existing shipInfo. Before the first LoadPrefab,
            // prfName stays all null unless it is filled with SetPrefabPartsName or
            // ReadShipPrefabName.
            if (shipInfo != null) {
                shipInfo.ShipName = this.ShipName;
                // prfName is replaced as a whole by the setting's default paths. The folder prefix
                // comes from the shipName parameter as passed, not from the extracted token.
                prfName = shipInfo.ShipSettingResource.GetDefaultPartsNames ("Ships/" + shipName + "/");
            }
        }

        /// <summary>
        /// 船のプレハブをメッシュの読み込み
        /// </summary>                
        /// <param name="collisionLayer">Collision layer.</param>
        public GameObject LoadPrefab (int collisionLayer)
        {
            // Colliders on this layer stop colliding with one another. The body, the hit object
            // and the part boxes are all moved onto this layer below, so they do not push each
            // other apart.
            Physics.IgnoreLayerCollision (collisionLayer, collisionLayer);
            this.collision_layer = collisionLayer;
            // Fills partsResource from prfName. The body prefab at [0][0] is required; with no
            // body the method returns null, and ReloadPrefab uses that null to keep the old ship.
            LoadPartsPrefab ();
            if (partsResource == null)
                return null;
            if (partsResource [0] [0] == null)
                return null;
         
            // シップの生成
            GameObject obj_ship = GameObject.Instantiate (partsResource [0] [0]) as GameObject;
            // The info component is added to the new body and becomes the manager's current
            // shipInfo. AttachParts and later calls to SetStandardPartsName read it.
            shipInfo = obj_ship.AddComponent<FollowerBattleShipInfo> ();
            // The instance takes the prefab's name, without the suffix that Instantiate adds.
            // AttachCapsule takes the first 7 or 8 characters of this name as the ship token.
            shipInfo.obj_ship.name = partsResource [0] [0].name;
            obj_ship.layer = collisionLayer;
            
            // 船の体のカラーバリエーション設定
            ChangeColorVariation (shipInfo.obj_ship, prfName [0] [0]);
            // 船の体に物理演算を当てる
            Rigidbody rb;
            // The body is the only dynamic Rigidbody. It has gravity, drag and continuous
            // collision, and weighs BODY_MASS (500) against PARTS_MASS (100) for each part.
            rb = shipInfo.obj_ship.AddComponent<Rigidbody>();
            rb.mass = BODY_MASS;
            rb.drag = 3f;
            rb.angularDrag = 1f;
            rb.useGravity = true;
            rb.isKinematic = false;
            rb.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
            // 船のあたり判定を設定
            shipInfo.hit_obj = AttachCapsule(shipInfo.obj_ship);

            // .船のパーツの生成
            for (int location = 0; location < partsObject.Length; location++) {
                // The body was already built from [0][0] above. For every other location, each
                // slot that has a prefab becomes a kinematic part.
                if (location == (int)ShipPartsLocation.BODY){
                    continue;
                }
                for (int i = 0; i < partsResource[location].Length; i++) {
                    if (partsResource [location][i] != null) {
                        partsObject [location][i] = GameObject.Instantiate (partsResource [location][i]) as GameObject;
                        // Runs before the right side is mirrored, so the animation offsets are set
                        // on the freshly made instance.
                        ProcessSpecialParts(((ShipPartsLocation)location), i, partsObject[location][i]);
                        if (location == (int)ShipPartsLocation.SIDE_R){
                            // A USIDEP prefab is loaded for both sides, so the right-hand copy is
                            // mirrored by negating its local X scale. Other right parts come from
                            // their own '_R' prefabs and are left as they are.
                            if (prfName[location][i].IndexOf ("USIDEP") >= 0){
                                Vector3 partScale = partsObject[location][i].transform.localScale;
                                partScale.x *= -1;
                                partsObject[location][i].transform.localScale = partScale;
                            }
                        }
                        // パーツのカラーバリエーション設定
                        ChangeColorVariation (partsObject [location][i], prfName [location][i]);
                        // Parts are kinematic and have no gravity, so they follow the joint they
                        // are parented to instead of being simulated. Each part also gets
                        // ShipPartsCollision.
                        rb = partsObject [location][i].AddComponent<Rigidbody> ();
                        rb.mass = PARTS_MASS;
                        rb.useGravity = false;
                        rb.isKinematic = true;
                        rb.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
                        partsObject[location][i].AddComponent<ShipPartsCollision>();
                        // Gives every renderer in the part a box collider that ignores the hit
                        // object's collider. The call needs shipInfo.hit_obj, which is set above.
                        AddBoundingBox(partsObject[location][i], shipInfo.hit_obj);
                    }
                }
            }
            
            // 生成した船の体以下のパーツを接続
            AttachParts ();
            // ToonShaderのアウトラインを変更
            ChangeToonSetting (shipInfo.obj_ship, 0.25f);
            
            // Meshes are combined only when the debug setting flag is on. This runs after the
            // parts are attached, recolored and given toon settings.
            if (DebugConfig.QuestBattleSetting.is_combine_texture_material) {
                CombineMesh.CombineObject(shipInfo.gameObject);
            }
            
            // Bounds are calculated after the parts are attached, so they can include the attached
            // parts.
            shipInfo.CalcBounds ();

            
            // Every collider found under the body, including colliders authored in the prefabs, is
            // moved onto the collision layer ignored above.
            Collider[] colliders = shipInfo.obj_ship.GetComponentsInChildren<Collider>();
            foreach (Collider col in colliders) {
                col.gameObject.layer = this.collision_layer;
            }
            
            ShipUtility.ChangeShader(shipInfo.obj_ship);            
            
            return shipInfo.obj_ship;
        }


        /// <summary>
        /// Rebuilds a ship in place. It keeps the old body's position and parent, chooses part
        /// names, builds a new ship, and destroys the old one only when the build succeeds.
        /// </summary>
        public GameObject ReloadPrefab(FollowerBattleShipInfo fbsi, CommonShipData parts_data, int index, int layer, bool isSeting = true)
        {
            GameObject old_obj = fbsi.obj_ship;
            Vector3 pos = old_obj.transform.position;
            Transform parent_obj = old_obj.transform.parent;
                      
            
            if (parts_data == null) {
                // With no parts data, the ship000 defaults are used. SetStandardPartsName fills in
                // default names only when shipInfo is set, which is the case after any earlier
                // LoadPrefab.
                this.SetStandardPartsName ("ship000");
            }
            else {
                // parts_data writes its names into this manager before the build.
                parts_data.UpdateBattleShipInfo (this);
            }

            GameObject ret = this.LoadPrefab (layer);
            // If the build fails, the old ship is returned untouched and is not destroyed.
            if (ret == null) {
                return old_obj;
            }
            GameObject.Destroy(old_obj);
            // A rebuilt ship has gravity turned off on its body, although LoadPrefab turned it on.
            ret.GetComponent<Rigidbody>().useGravity = false;

            // When isSeting is false, the new ship keeps the parent and position that Instantiate
            // gave it.
            if (isSeting) {
                ret.transform.parent = parent_obj;
                ret.transform.position = pos;
            }
            
            // Bounds are calculated again after the ship is moved to its old place.
            ret.GetComponent<FollowerBattleShipInfo>().CalcBounds ();            
            ShipUtility.ChangeShader(ret);
            
            return ret;
        }

        /// <summary>
        /// 各船パーツのPrefabを読み込む
        /// </summary>
        private void LoadPartsPrefab ()
        {
            String pathHeader = string.Empty;
            // partsObject is null only when no setting has ever been found. partsResource is then
            // null as well, and LoadPrefab returns null.
            if (this.partsObject == null)
                return;
            for (int location = 0; location < partsObject.Length; location++) {
                for (int parts_index = 0; parts_index < partsObject[location].Length; parts_index++) {
                    // The color letter is removed so that lookups use the base prefab. A null name
                    // concatenated with the empty header becomes an empty string, so empty slots
                    // are skipped at the next check.
                    string path = pathHeader + GetPathExceptColor(prfName [location][parts_index]);
                    if (path == string.Empty) {
                        continue;
                    }
                    // A USIDEP side prefab is shared by both sides. A name ending in '_RONLY' is
                    // not loaded for the left slot, and one ending in '_LONLY' is not loaded for
                    // the right slot.
                    if(path.IndexOf("USIDEP") >= 0){
                        if(location == (int)ShipPartsLocation.SIDE_L && 
                            path.LastIndexOf("_RONLY") < 0
                        ){
                            partsResource[(int)location][parts_index] = ResourceLoad(path);
                        }                        
                        if(location == (int)ShipPartsLocation.SIDE_R && 
                            path.LastIndexOf("_LONLY") < 0
                        ){
                            partsResource[(int)location][parts_index] = ResourceLoad(path);
                        }                        
                    }
                    else
                    {
                        // An ordinary name is loaded as it stands. If that fails, the fallbacks
                        // below are tried.
                        partsResource [location][parts_index] = ResourceLoad (path);

                        if (partsResource [location][parts_index] == null){
                            Debug.Log(path);
                        }
                        
                        // 違うやつ
                        if (partsResource [location][parts_index] == null) {
                            // A name ending in '_R' tries 'X_DMY_R', then 'X_DMY', then 'X'. For
                            // example 'Ships/ship000/ship000_SIDEP00_R' tries '..._SIDEP00_DMY_R',
                            // then '..._SIDEP00_DMY', then '..._SIDEP00'.
                            int index = path.LastIndexOf("_R");
                            if (index >= 0 && (path.Length - 2) == index) {
                                path = path.Replace ("_R", "_DMY_R");
                                partsResource [location][parts_index] = ResourceLoad (path);
                                if (partsResource [location][parts_index] == null) {
                                    path = path.Replace ("_R", string.Empty);
                                    partsResource [location][parts_index] = ResourceLoad (path);
                                    if (partsResource [location][parts_index] == null) {
                                        path = path.Replace ("_DMY", string.Empty);                         
                                        partsResource [location][parts_index] = ResourceLoad (path);                            
                                    }
                                }
                            }
                            else {
                                // Any other name gets one retry with '_DMY' appended, for example
                                // '..._HEADP00_DMY'.
                                path += "_DMY";
                                partsResource [location][parts_index] = ResourceLoad (path);      
                            }
                        }
                    }
                }                
            }
            
            // 右側のパーツが無いなど、変則的な組み合わせは左側も外す
            for (int i = 0; i < partsResource[(int)ShipPartsLocation.SIDE_L].Length; i++) {
                // The left part is dropped whenever the right slot loaded nothing. A USIDEP name
                // marked '_LONLY' therefore ends up with neither side. This loop assumes SIDE_R
                // has at least as many slots as SIDE_L.
                if (partsResource [(int)ShipPartsLocation.SIDE_R][i] == null) {
                    partsResource [(int)ShipPartsLocation.SIDE_L][i] = null;
                }
            }
        }
        /// <summary>
        /// リソースのロード
        /// </summary>
        /// <param name="file_name">File name.</param>
        private GameObject ResourceLoad (string file_name)
        {
            GameObject ret = ResourceLoader.Load<GameObject> (file_name, true, false);
            // The warning is logged only for names that contain neither '_R' nor '_DMY'.
            // Right-side names and fallback attempts therefore fail silently, and only the first
            // try of an ordinary name warns.
            if (ret == null && file_name.LastIndexOf("_R") == -1 && file_name.LastIndexOf("_DMY") == -1) {
                DebugUtils.LogWarning ("file not found: " + file_name);
            }
            return ret;
        }
        /// <summary>
        /// パーツのカラーバリエーションの適応
        /// </summary>
        /// <returns><c>true</c>, if color variation was changed, <c>false</c> otherwise.</returns>
        /// <param name="go">Go.</param>
        /// <param name="path">Path.</param>
        private bool ChangeColorVariation (GameObject go, string path)
        {
            if (path == null) {
                return false;
            }

            // Gets the color letter. For 'Ships/ship000/ship000B_HEADP00' the last token is
            // 'ship000B', so cri becomes 'B'. A name with no color gives an empty string, and the
            // part keeps its prefab textures.
            string cri = GetColorFromPath (path);
            if (cri == string.Empty) {
                return false;
            }
            // The token comes from the colored name: 'ship000' from the example above, because
            // only 7 characters are taken.
            string ship_name = GetShipNameFromPath (path);
            if (ship_name == string.Empty) {
                return false;
            }
            
            MeshRenderer[] meshr = go.GetComponentsInChildren<MeshRenderer> ();
            for (int cnt = 0; cnt < meshr.Length; cnt++) {
                Material mat = meshr [cnt].material;
                // A new Material is copied from the renderer's material and assigned back before
                // its texture is swapped, so the change applies to this renderer.
                Material new_mat = new Material (mat);
                meshr [cnt].material = new_mat;
                
                string org_texture_name = new_mat.mainTexture.name;
                // The texture 'ship000_body' with color 'B' becomes 'ship000B_body'. It is loaded
                // from 'Ships/ship000/ship000Btex/ship000B_body'.
                string color_tex_name = AddColorString (org_texture_name, cri);
                string path_tex = "Ships/" + ship_name + "/" + ship_name + cri + "tex/" + color_tex_name;
                Texture tex = ResourceLoader.Load<Texture> (path_tex, true, false);
                if (tex == null){
                    DebugUtils.LogError("texture error!! " + path_tex);
                } 
                new_mat.SetTexture ("_MainTex", tex);
            }
            // Skinned meshes get the same material copy and texture swap as the mesh renderers
            // above.
            SkinnedMeshRenderer[] skinnedr = go.GetComponentsInChildren<SkinnedMeshRenderer> ();
            for (int cnt = 0; cnt < skinnedr.Length; cnt++) {
                Material mat = skinnedr [cnt].material;
                Material new_mat = new Material (mat);
                skinnedr [cnt].material = new_mat;
                
                string org_texture_name = new_mat.mainTexture.name;
                string color_tex_name = AddColorString (org_texture_name, cri);
                string path_tex = "Ships/" + ship_name + "/" + ship_name + cri + "tex/" + color_tex_name;
                Texture tex = ResourceLoader.Load<Texture> (path_tex, true, false);
                if (tex == null){
                    DebugUtils.LogError("texture error!! " + path_tex);
                }                                 
                new_mat.SetTexture ("_MainTex", tex);
            }
                        
            return true;
        }

        /// <summary>
        /// カラーコードを除いたパスを取得
        /// </summary>
        /// <returns>The path except color.</returns>
        /// <param name="path">Path.</param>
        private string GetPathExceptColor (string path)
        {
            // Null stays null. LoadPartsPrefab turns it into an empty path by concatenation.
            if (path == null) {
                return null;
            }
            // Checks each lowercase 'ship' from the first one on and removes an uppercase letter
            // found right after the token. 'Ships/ship000/ship000B_TOPP00' becomes
            // 'Ships/ship000/ship000_TOPP00'. The first token is followed by '/', so it is left
            // alone, and the 'B' after the second is removed.
            string header = "ship";
            int index = path.IndexOf (header);
            while (index >= 0) {
                int start_index = (IsIdiotShipName(path.Substring(index))) ? 8 : 7;
                // A token that reaches the end of the string has nothing after it to remove, so
                // the scan stops.
                if (index + start_index >= path.Length) {
                    break;
                }
                String cri = path.Substring (index + start_index, 1);
                if (char.IsLetter (cri, 0) && char.IsUpper (cri, 0)) {
                    path = path.Remove (index + start_index, 1);
                }
                // The search resumes after the token. After a removal, that index now holds the
                // character that followed the letter.
                index = path.IndexOf (header, index + start_index);
            }
            return path;
        }

        /// <summary>
        /// パスからカラーバリエーション文字列のみを取得する
        /// </summary>
        private string GetColorFromPath (string path)
        {
            if (path == null) {
                return null;
            }
            string ret = string.Empty;
            string header = "ship";
            // Starts at the last 'ship' and scans forward from it. If tokens carry different
            // letters an error is logged and the last letter wins. An empty string means no color.
            int index = path.LastIndexOf (header);
            while (index >= 0) {
                int start_index = (IsIdiotShipName(path.Substring(index))) ? 8 : 7;
                if (index + start_index >= path.Length) {
                    break;
                }
                String cri = path.Substring (index + start_index, 1);
                if (char.IsLetter (cri, 0) && char.IsUpper (cri, 0)) {
                    if (ret != string.Empty && ret != cri) {
                        DebugUtils.LogError ("invalid color data:" + path);
                    }
                    ret = cri;
                }
                index = path.IndexOf (header, index + start_index);
            }
            return ret;
        }

        /// <summary>
        /// パスからshipXXXという文字列のみを取得する
        /// </summary>
        /// <returns>The ship name from path.</returns>
        /// <param name="path">Path.</param>
        private string GetShipNameFromPath (string path)
        {
            if (path == null) {
                return null;
            }
            string header = "ship";
            // Returns the token that starts at the last 'ship', 8 characters long when its eighth
            // character is a digit and otherwise 7. It returns empty when there is no 'ship' or
            // when the token would run past the end, as in 'ship12'.
            int index = path.LastIndexOf (header);
            while (index >= 0) {
                int start_index = 0;
                if (IsIdiotShipName(path.Substring(index))){
                    start_index = 8;
                }
                else{
                    start_index = 7;
                }
                if (index + start_index > path.Length) {
                    break;
                }
                return path.Substring (index, start_index);
            }
            return string.Empty;
        }
        /// <summary>
        /// パスにshipXXXという文字列を加える
        /// </summary>
        private string AddColorString (string path, string color_str)
        {
            if (path == null) {
                return null;
            }
            string header = "ship";
            // Puts color_str right after the last token. It is appended when the token ends the
            // string, inserted when the next character is not an uppercase letter, and left alone
            // when a letter is already there, which is only logged if it differs. 'ship000_body'
            // with 'B' becomes 'ship000B_body'.
            int index = path.LastIndexOf (header);
            while (index >= 0) {
                int start_index = (IsIdiotShipName(path.Substring(index))) ? 8 : 7;
                if (index + start_index > path.Length) {
                    break;
                }
                if (index + start_index == path.Length) {
                    path += color_str;
                    break;
                }
                string cri = path.Substring (index + start_index, 1);
                if (char.IsLetter (cri, 0) && char.IsUpper (cri, 0)) {
                    if (cri != color_str) {
                        DebugUtils.LogError ("mismatch color");
                    }
                }
                else {
                    path = path.Insert (index + start_index, color_str);
                }
                // After an insertion the search resumes at the inserted letter and finds the next
                // 'ship', if there is one.
                index = path.IndexOf (header, index + start_index);
            }
            return path;
        }
        /// <summary>
        /// バリエーションが存在しない船かどうかを調べる
        /// </summary>
        /// <returns><c>true</c>, if ship was idiotted, <c>false</c> otherwise.</returns>
        /// <param name="name">Name.</param>
        private bool IsIdiotShipName (string name)
        {
            // Decides whether the token is 8 characters long. That is true when the eighth
            // character, name[7], is a digit; a name shorter than 8 characters is false. For
            // example 'ship000' is false and 'ship0001' is true.
            if (name.Length < 8) {
                return false;     
            }
            int dummy = 0;
            // The char is turned into a one-character string so that int.TryParse can test it. The
            // parsed value is discarded.
            if (int.TryParse (string.Empty + name [7], out dummy)) {
                return true;   
            }
            return false;
        }
        
        /// <summary>
        /// shipにあたり判定オブジェクトを付ける
        /// </summary>
        /// <param name="ship_obj">Ship object.</param>
        private GameObject AttachCapsule (GameObject ship_obj)
        {        
            GameObject hit_obj = null;
            // The body's name, set from the prefab name in LoadPrefab, gives the token used in the
            // error log below.
            int length = IsIdiotShipName (ship_obj.name) ? 8 : 7;
            string shipName = ship_obj.name.Substring (0, length);
            string objName = "ShipCollider";
                    
            if (this.GetType() == typeof(CapitalInfo)){
                shipName = ship_obj.name.Substring (0, "capital000".Length);
                objName = "CapitalCollider";
            }

            // Preferred path: instantiate the setting's ShipCollider prefab at the body's
            // position, parent it to the body, and put all of its colliders on the collision
            // layer.
            GameObject capsulePrefab = ShipSettingResource.ShipCollider;
            
            if (capsulePrefab != null){
                hit_obj = GameObject.Instantiate(capsulePrefab) as GameObject;
                hit_obj.transform.position = ship_obj.transform.position;
                hit_obj.transform.parent = ship_obj.transform;
                
                Collider[] colliders = hit_obj.GetComponentsInChildren<Collider>();
                foreach (Collider col in colliders)
                {
                    col.gameObject.layer = this.collision_layer;
                }                
                capsulePrefab = null;
                return hit_obj;
            }
            
            // Without a collider prefab, the method logs an error and falls back to a child
            // object.
            Debug.LogError("ShipCollider is null " + shipName);

            
            // The fallback reuses an existing child named objName or creates an empty one. A new
            // empty object has no collider, so AddBoundingBox skips its ignore step for it.
            Transform found = ship_obj.transform.FindChild (objName);
            if (found == null) {
                hit_obj = new GameObject (objName);
                hit_obj.transform.parent = ship_obj.transform;
            }
            else { 
                hit_obj = found.gameObject;
                hit_obj.transform.parent = ship_obj.transform;
            }

            hit_obj.layer = this.collision_layer;
            return hit_obj;
        }
        /// <summary>
        /// 特別な処理が必要な船の処理
        /// </summary>
        private void ProcessSpecialParts(ShipPartsLocation location, int index, GameObject parts)
        {
            // Only side parts can need special handling.
            if (location != ShipPartsLocation.SIDE_L && location != ShipPartsLocation.SIDE_R){
                return;
            }
            
            string name = prfName[(int)location][index];
            // Only ship022 side parts 00 to 02 are handled. Both their left and right animation
            // names are tried on every Animation found.
            if (name.IndexOf ("ship022_SIDEP00") >= 0 ||
                name.IndexOf ("ship022_SIDEP01") >= 0 ||
                name.IndexOf ("ship022_SIDEP02") >= 0) {

                Animation[] anim_array = parts.GetComponentsInChildren<Animation> ();
                foreach (Animation anim in anim_array) {

                    AnimationState anim_state_l = anim ["ship022_sidep00_anim"];
                    if (anim_state_l != null) {
                        // Each copy starts index*8/60 seconds before the end of its clip, which
                        // staggers the copies along the side. Slot 0 starts at the end, and slot 3
                        // starts at length minus 0.4 seconds.
                        anim_state_l.time = anim_state_l.length - ((index * 8.0f) / 60.0f);
                    }
                    AnimationState anim_state_r = anim ["ship022_sidep00_R_anim"];
                    if (anim_state_r != null) {
                        anim_state_r.time = anim_state_r.length - ((index * 8.0f) / 60.0f);
                    }
                }
            }                
        }

        /// <summary>
        /// 切れないような大きさで包み込む
        /// </summary>
        /// <param name="go">Go.</param>
        private void AddBoundingBox (GameObject go, GameObject ignore_object)
        {
            // Each renderer in the part gets its own BoxCollider with a new physic material named
            // 'ship_parts'. It is moved onto the collision layer and told to ignore the hit
            // object's collider, when that object has one.
            Renderer[] renders = go.GetComponentsInChildren<Renderer> ();
            foreach (Renderer ren in renders) {
                BoxCollider bc = ren.gameObject.AddComponent<BoxCollider> ();
                PhysicMaterial mat = new PhysicMaterial ("ship_parts");
                bc.material = mat;
                if (ignore_object != null && ignore_object.GetComponent<Collider> () != null) {
                    Physics.IgnoreCollision(ignore_object.GetComponent<Collider>(), bc);
                }
                ren.gameObject.layer = this.collision_layer;
            }
        }
        
        /// <summary>
        /// シップの体に接続する。
        /// 
        /// 1つ1つ丁寧に動かす
        /// </summary>
        private void AttachParts ()
        {
            // Each slot is attached to the joint with the same index. Body slots are skipped as
            // empty, because LoadPrefab never stores the body in partsObject.
            for (int location = 0; location < partsObject.Length; location++) {
                for (int i = 0; i < partsObject[location].Length; i++) {
                    AttachParts ((ShipPartsLocation)location, i, i);
                }
            }
        }
        /// <summary>
        /// 個別の位置に個別のインデックスのパーツを接続する処理
        /// </summary>
        private void AttachParts(ShipPartsLocation location, int jnt_index, int parts_index)
        {
            GameObject parts = partsObject [(int)location][parts_index];
            if (parts != null) {
                // A slot whose name has been cleared is not moved.
                if (prfName [(int)location][jnt_index] == null) {
                    return;
                }
                // Joints come from the setting held by the current shipInfo. When there is no
                // joint, the part stays where it was made and has no parent.
                GameObject joint = shipInfo.MineShipSetting.GetPartsLocation(location, jnt_index);
                if (joint != null) {
                    // The part is moved onto the joint, parented to it, and given zero local
                    // rotation, so it takes the joint's orientation.
                    parts.transform.position = joint.transform.position;
                    parts.transform.parent = joint.transform;
                    parts.transform.localEulerAngles = Vector3.zero;
                }
            }
        }
        
        public void ChangeToonSetting (GameObject obj, float ratio)
        {
            // Turns shadows off for every renderer. For 'Toon/' shaders it sets the outline
            // between 0.002 and 0.03: ratio 0.25 gives (0.03 - 0.002) * 0.25 + 0.002 = 0.009, and
            // ratio 1 gives 0.03.
            float ORG_OUTLINE_SIZE = 0.03f;
            Renderer[] renders = obj.GetComponentsInChildren<Renderer>();
            foreach (Renderer _r in renders) {
                if (_r != null) {
                    _r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                    _r.receiveShadows = false;
                    string ss = _r.material.shader.name;
                    if (ss.IndexOf ("Toon/") >= 0) {
                        float o_size = ((ORG_OUTLINE_SIZE - 0.002f) * ratio) + 0.002f;
                        _r.material.SetFloat ("_Outline", o_size);                       
                    }
                }
            }     
        }

        private void ColliderTriggerOn(){
        }
        
        ///===船の設定が格納された変数群
        
        /// <summary>
        /// 例外を除いて、prfNameに格納された文字列からゲームオブジェクトを格納する
        /// </summary>
        public void SetPrefabPartsName (ShipPartsLocation location, int index, string prf_parts_name)
        {
            // Right-side names are never set directly. They are built from the left name at the
            // same index.
            if (location == ShipPartsLocation.SIDE_R) {
                return;
            }
            // Names can be stored only after ShipName has created the arrays.
            if (prfName == null){
                return;
            }
            // A null name clears the slot. Clearing a left slot also clears the right slot at the
            // same index.
            if (prf_parts_name == null) {
                prfName [(int)location][index] = null;
                // 左右が対象なので、右も処理する必要がある
                if (location == ShipPartsLocation.SIDE_L) {
                    prfName [(int)ShipPartsLocation.SIDE_R][index] = null;
                }
                return;
            }
            
            // 初期化したものが入ってきた場合、処理しない
            if (prf_parts_name.IndexOf ("/") >= 0) {
                // A full path given for the left side is copied to the right: unchanged for USIDEP
                // parts, with '_R' appended otherwise.
                if (location == ShipPartsLocation.SIDE_L) {
                    prfName [(int)location][index] = prf_parts_name;
                    if (prf_parts_name.IndexOf ("USIDEP") >= 0) {
                        prfName [(int)ShipPartsLocation.SIDE_R][index] = prf_parts_name;
                    }
                    else {
                        prfName [(int)ShipPartsLocation.SIDE_R][index] = prf_parts_name + "_R";
                    }
                }
                else {
                    prfName [(int)location][index] = prf_parts_name;
                }
                return;
            }
            
            string file_path = string.Empty;
            // A bare name is expanded. A name containing 'ship' maps to 'Ships/<token>/<name from
            // the token on>', so 'ship000_HEADP00' becomes 'Ships/ship000/ship000_HEADP00'.
            int ss = prf_parts_name.LastIndexOf ("ship");
            if (ss >= 0) {
                int size = 0;
                if (IsIdiotShipName(prf_parts_name)){
                    size = 8;
                }
                else{
                    size = 7;
                }
                string shipName = prf_parts_name.Substring (ss, size);
                file_path = "Ships/" + shipName + "/" + prf_parts_name.Substring (ss);
            }
            // A name that begins with UHEAD, UTOP, UBOT, UTAIL or USIDEP is redirected to
            // 'Parts/<kind>/<name>/<name>'. A name that matches none of these rules leaves
            // file_path empty.
            int used_hp = prf_parts_name.IndexOf ("UHEAD");
            if (used_hp == 0) {
                file_path = "Parts/Head/" + prf_parts_name + "/" + prf_parts_name;
            }
            used_hp = prf_parts_name.IndexOf ("UTOP");
            if (used_hp == 0) {
                file_path = "Parts/Top/" + prf_parts_name + "/" + prf_parts_name;                
            }
            used_hp = prf_parts_name.IndexOf ("UBOT");
            if (used_hp == 0) {
                file_path = "Parts/Bot/" + prf_parts_name + "/" + prf_parts_name;                               
            }
            used_hp = prf_parts_name.IndexOf ("UTAIL");
            if (used_hp == 0) {
                file_path = "Parts/Tail/" + prf_parts_name + "/" + prf_parts_name;               
            }
            used_hp = prf_parts_name.IndexOf ("USIDEP");
            if (used_hp == 0) {
                file_path = "Parts/Side/" + prf_parts_name + "/" + prf_parts_name;
            }
            // The left side sets both sides in the same way as for full paths above. Every other
            // location stores only its own slot.
            if (location == ShipPartsLocation.SIDE_L) {
                prfName [(int)location][index] = file_path;
                if (prf_parts_name.IndexOf ("USIDEP") >= 0) {
                    prfName [(int)ShipPartsLocation.SIDE_R][index] = file_path;
                }
                else {
                    prfName [(int)ShipPartsLocation.SIDE_R][index] = file_path + "_R";
                }
            }
            else {
                prfName [(int)location][index] = file_path;
            }
        }

        /// <summary>
        /// Copies an existing body, reuses its FollowerBattleShipInfo or adds one, and makes that
        /// the manager's shipInfo. hit_obj is then pointed at the clone's own collider object.
        /// </summary>
        public void Clone(FollowerBattleShipInfo shipInfo){
            var clone_go = GameObject.Instantiate(shipInfo.obj_ship) as GameObject;
            clone_go.name = shipInfo.obj_ship.name;
            var clone_fbsi = clone_go.GetComponent<FollowerBattleShipInfo>();
            if (clone_fbsi == null){
                clone_fbsi = clone_go.AddComponent<FollowerBattleShipInfo>();
            }
            this.shipInfo = clone_fbsi;
                        
            // Expects the clone to have a direct child named exactly 'ShipCollider', which is the
            // name AttachCapsule's fallback path creates.
            this.shipInfo.hit_obj = clone_go.transform.FindChild("ShipCollider").gameObject;
            clone_fbsi.DeleteCloneFromName(clone_go);
        }
        
        /// <summary>
        /// 独自の形態を破棄するに使用する
        /// </summary>
        public void ClearPrefabPartsName ()
        {
            // The array sizes are kept and only the names are set to null.
            if (prfName == null)
                return;
            for (int y = 0; y < prfName.Length; y++) {
                for (int x = 0; x < prfName [y].Length; x++) {
                    prfName [y][x] = null;
                }
            }
        }//<<< ClearPrefabPartsName()
        
        protected void ClearPrefabPartsObject ()
        {
            // Drops the references only. The GameObjects themselves are not destroyed here.
            if (partsObject == null) {
                return;
            }
            for (int y = 0; y < partsObject.Length; y++) {
                for (int x = 0; x < partsObject [y].Length; x++) {
                    partsObject [y][x] = null;
                }
            }
        }//<<< ClearPrefabPartsObject()
        
        ///ここからファイルで船の形態を扱うために必要な関数群
        
        public void WriteShipPrefabName (XmlDocument doc, XmlNode parent_node)
        {
            // Writes the body name, then one node per slot for locations 1 to 5, named with two
            // digits such as 'prf_name_head_00'. Side nodes are read back as SIDE_L, and the
            // right-side names are rebuilt from them.
            ConfigXmlNode.AddStringNode (doc, parent_node, "prf_ship_name", this.prfName [0][0], "船のプレハブ名");
            for (int i = 0; i < prfName[1].Length; i++){
                ConfigXmlNode.AddStringNode (doc, parent_node, "prf_name_head_" + i.ToString("d2"), this.prfName [1][i], "HEADプレハブ名");
            }
            for (int i = 0; i < prfName[2].Length; i++){
                ConfigXmlNode.AddStringNode (doc, parent_node, "prf_name_top_" + i.ToString("d2"), this.prfName [2][i], "TOPプレハブ名");
            }
            for (int i = 0; i < prfName[3].Length; i++){
                ConfigXmlNode.AddStringNode (doc, parent_node, "prf_name_bot_" + i.ToString("d2"), this.prfName [3][i], "BOTプレハブ名");
            }
            for (int i = 0; i < prfName[4].Length; i++){
                ConfigXmlNode.AddStringNode (doc, parent_node, "prf_name_tail_" + i.ToString("d2"), this.prfName [4][i], "TAILプレハブ名");
            }
            for (int i = 0; i < prfName[5].Length; i++){
                ConfigXmlNode.AddStringNode (doc, parent_node, "prf_name_side_" + i.ToString("d2"), this.prfName [5][i], "SIDEプレハブ名");
            }
        }//<<< WriteShipPrefabName()
        
        public void ReadShipPrefabName (XmlNode parent_node)
        {
            // A missing node falls back to a ship000 name; for head slot 1 that is
            // 'Ships/ship000/ship000_HEADP01'. These defaults contain '/', so SetPrefabPartsName
            // stores them as full paths.
            string standard_ship_prfname = "Ships/ship000/ship000";
            
            // ShipName must have been set first, because the loops below read the sizes of the
            // prfName arrays. Clearing first leaves null any slot these loops do not write.
            this.ClearPrefabPartsName ();
            SetPrefabPartsName (ShipPartsLocation.BODY, 0, ConfigXmlNode.GetStringNode (parent_node, "prf_ship_name", 
                                                    standard_ship_prfname));
            for (int i = 0; i < this.prfName[1].Length; i++){
                SetPrefabPartsName (ShipPartsLocation.HEAD, i, ConfigXmlNode.GetStringNode (parent_node, 
                                                    "prf_name_head_" + i.ToString("d2"), 
                                                    standard_ship_prfname + "_HEADP" + i.ToString ("d2")));
            }
            for (int i = 0; i < this.prfName[2].Length; i++){
                SetPrefabPartsName (ShipPartsLocation.TOP, i, ConfigXmlNode.GetStringNode (parent_node, 
                                                    "prf_name_top_" + i.ToString("d2"), 
                                                    standard_ship_prfname + "_TOPP" + i.ToString ("d2")));
            }
            for (int i = 0; i < this.prfName[3].Length; i++){
                SetPrefabPartsName (ShipPartsLocation.BOT, i, ConfigXmlNode.GetStringNode (parent_node, 
                                                    "prf_name_bot_" + i.ToString("d2"), 
                                                    standard_ship_prfname + "_BOTP" + i.ToString ("d2")));
            }
            for (int i = 0; i < this.prfName[4].Length; i++){
                SetPrefabPartsName (ShipPartsLocation.TAIL, i, ConfigXmlNode.GetStringNode (parent_node, 
                                                    "prf_name_tail_" + i.ToString("d2"), 
                                                    standard_ship_prfname + "_TAILP" + i.ToString ("d2")));
            }
            for (int i = 0; i < this.prfName[5].Length; i++){
                SetPrefabPartsName (ShipPartsLocation.SIDE_L, i, ConfigXmlNode.GetStringNode (parent_node, 
                                                    "prf_name_side_" + i.ToString("d2"), 
                                                    standard_ship_prfname + "_SIDEP" + i.ToString ("d2")));
            }
        }//<<< ReadShipPrefabName()

        private void OnDestroy ()
        {
            // Clears the inherited instance reference when this component is destroyed.
            instance = null;
        }
    }
}
