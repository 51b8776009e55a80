/*
 * Merges the renderers under this object into two new children, one static mesh and one skinned
 * mesh, each drawn with a single material over a packed texture atlas; a renderer is left out when
 * its own GameObject has a ShipConfig with IgnoreCombineMesh set. Combine runs the steps in a
 * fixed order: collect the distinct main textures, pack them, build the material, remap and hide
 * the static meshes, save the bone poses, move the object to the origin, build both meshes, then
 * restore its placement. The fields carry results from one step to the next. The colour and alpha
 * methods, including the timed fade run by Update, act only on the two combined children.
 */
using UnityEngine;
using System.Collections.Generic;

public class CombineMesh : MonoBehaviour
{
	private const int TEXTURE_SIZE = 1024;

	private GameObject target;
	private List<Texture2D> textureList;
	private Texture2D atlasTexture;
	/// <summary>
	/// Atlas rectangles from PackTextures, in the same order as textureList, so a texture's index
	/// in that list is also the index of its rect.
	/// </summary>
	private Rect[] textureUV;
	/// <summary>
	/// Remapped UVs of all static meshes, joined in renderer order, then assigned to the combined
	/// static mesh.
	/// </summary>
	private List<Vector2> meshRenderUV;
	private Material mat;
	/// <summary>
	/// One array per skinned renderer and one entry per bone, filled by SaveBoneInfo and read back
	/// by name in CombineSkinMesh.
	/// </summary>
	private BoneInfo[][] saveBoneInfo;

	private class BoneInfo
	{
		public string name;
		public Vector3 pos;
		public Quaternion quat;

		public BoneInfo(string name, Vector3 pos, Quaternion quat)
		{
			this.name = name;
			this.pos = pos;
			this.quat = quat;
		}
	}

	[SerializeField]
	private GameObject combineMeshObject = null;
	public GameObject CombineMeshObject { get { return combineMeshObject; } }

	[SerializeField]
	private GameObject combineSkinMeshObject = null;
	public GameObject CombineSkinMeshObject { get { return combineSkinMeshObject; } }

	/// <summary>
	/// 保存した座標等情報を対象の名前から取得.
	/// </summary>
	/// <returns></returns>
	/// <param name="name"></param>
	private BoneInfo GetSaveBoneInfo(string name)
	{
		// Linear search over all saved bones. If two entries share a name, the first saved one is
		// returned, and an unknown name returns null.
		for (int i = 0; i < saveBoneInfo.Length; i++)
		{
			for (int j = 0; j < saveBoneInfo[i].Length; j++)
			{
				if (saveBoneInfo[i][j].name == name)
				{
					return saveBoneInfo[i][j];
				}
			}
		}
		return null;
	}

	/// <summary>
	/// 合成することが可とされたメッシュ／マテリアルのみ取得するようにする.
	/// </summary>
	/// <returns>対象</returns>
	private T[] GetMineComponents<T>() where T : Component
	{
		List<T> retList = new List<T>();

		// GetComponentsInChildren also returns components on the target itself and, by default,
		// skips inactive objects.
		T[] components = target.GetComponentsInChildren<T>();
		for (int i = 0; i < components.Length; i++)
		{
			//	シップの合成不可設定をくぐらないコンポーネント配列を生成.
			ShipConfig shipConfig = components[i].gameObject.GetComponent<ShipConfig>();
			// Only a ShipConfig on the component's own GameObject is checked, so a ShipConfig on a
			// parent has no effect.
			if (shipConfig == null || shipConfig.IgnoreCombineMesh == false)
			{
				retList.Add(components[i]);
			}
		}

		return retList.ToArray();
	}

	/// <summary>
	/// テクスチャリストを作成.
	/// </summary>
	private void CreateTextureList()
	{
		textureList = new List<Texture2D>();

		List<Component> list = new List<Component>();
		
		var meshRenderList = new List<MeshRenderer>();
		var skinMeshRenderList = new List<SkinnedMeshRenderer>();
		
		//	合成不可設定を尊重したメッシュ／マテリアル情報のみ取得.
		meshRenderList.AddRange(GetMineComponents<MeshRenderer>());
		skinMeshRenderList.AddRange(GetMineComponents<SkinnedMeshRenderer>());

		list.AddRange(meshRenderList.ToArray());
		list.AddRange(skinMeshRenderList.ToArray());

		// Duplicates are skipped so each texture enters the atlas once, and renderers that share a
		// texture map to the same rect.
		for(int i = 0; i < list.Count; i++) {
			Texture2D tmpTexture = (Texture2D)list[i].GetComponent<Renderer>().material.mainTexture;
			if(!textureList.Contains(tmpTexture)) {
				textureList.Add(tmpTexture);
			}
		}
	}

	/// <summary>
	/// アトラステクスチャを作成.
	/// </summary>
	private void CreateAtlasTexture()
	{
		atlasTexture = new Texture2D(1, 1);
		// PackTextures returns one rect per input texture, in input order, in 0..1 atlas space.
		// Padding is 0, the atlas is capped at 1024 pixels per side, and the final true drops the
		// readable CPU copy.
		textureUV = atlasTexture.PackTextures(textureList.ToArray(), 0, TEXTURE_SIZE, true);
	}

	/// <summary>
	/// アトラステクスチャのマテリアルを作成.
	/// </summary>
	private void CreateMaterial()
	{
		mat = new Material(Shader.Find(ShipUtility.ShipShaderName));
		mat.mainTexture = atlasTexture;
	}

	/// <summary>
	/// MeshRenderの結合前のメッシュのUV処理.
	/// </summary>
	private void UpdateMeshRenderTexture()
	{
		List<MeshRenderer> meshRenderList = new List<MeshRenderer>();

		//	合成不可設定を尊重したメッシュ／マテリアル情報のみ取得.
		meshRenderList.AddRange(GetMineComponents<MeshRenderer>());

		meshRenderUV = new List<Vector2>();

		for(int i = 0; i < meshRenderList.Count; i++) {
			Renderer renderer = meshRenderList[i].gameObject.GetComponent<Renderer>();
			int index = textureList.IndexOf((Texture2D)renderer.material.mainTexture);
			Rect rect = textureUV[index];
			MeshFilter meshFilter = meshRenderList[i].GetComponent<MeshFilter>();

			Vector2[] uv = new Vector2[meshFilter.mesh.uv.Length];
			System.Array.Copy(meshFilter.mesh.uv, uv, meshFilter.mesh.uv.Length);

			for(int j = 0; j < uv.Length; j++) {
				// Each UV is folded with % 2 and then mapped into the atlas rect, and Mathf.Lerp
				// clamps its t to 0..1. Example: with rect xMin 0.5 and xMax 0.75, u 0.5 gives
				// 0.625 and u 1.5 gives 0.75.
				uv[j].x = Mathf.Lerp(rect.xMin, rect.xMax, uv[j].x % 2);
				uv[j].y = Mathf.Lerp(rect.yMin, rect.yMax, uv[j].y % 2);
			}

			// UVs are appended in the same renderer order that CombineNormalMesh merges, so the
			// list lines up vertex by vertex with the merged mesh.
			meshRenderUV.AddRange(uv);
			renderer.enabled = false;
		}
	}

	/// <summary>
	/// 保存している情報を退避.
	/// </summary>
	private void SaveBoneInfo()
	{
		//	生成開始時に合成不可設定を尊重したメッシュ情報を取得.
		SkinnedMeshRenderer[] skinMeshs = GetMineComponents<SkinnedMeshRenderer>();

		if(skinMeshs.Length > 0) {
			saveBoneInfo = new BoneInfo[skinMeshs.Length][];
			for(int i = 0; i < skinMeshs.Length; i++) {
				saveBoneInfo[i] = new BoneInfo[skinMeshs[i].bones.Length];
				for(int j = 0; j < skinMeshs[i].bones.Length; j++) {
					// Each bone's local position and rotation are stored under the key "skinned
					// renderer's parent name/bone name", which CombineSkinMesh rebuilds to find
					// them.
					Transform t = skinMeshs[i].bones[j].transform;
					GameObject parent = skinMeshs[i].transform.parent.gameObject;
					saveBoneInfo[i][j] = new BoneInfo(parent.name + "/" + t.name, t.localPosition, t.localRotation);
				}
			}
		}
	}

	/// <summary>
	/// MeshFilterの結合処理.
	/// </summary>
	private void CombineNormalMesh()
	{

		// メッシュレンダリングObjectの生成と初期設定
		combineMeshObject = new GameObject("CombineMesh_Normal");
		// The child is given identity local placement under the target, so vertices baked while
		// the target sits at the origin stay aligned when the target moves back.
		combineMeshObject.transform.SetParent(target.transform);
		combineMeshObject.transform.localPosition = Vector3.zero;
		combineMeshObject.transform.localScale = Vector3.one;
		MeshFilter meshFilter = combineMeshObject.gameObject.AddComponent<MeshFilter>();
		MeshRenderer meshRender = combineMeshObject.gameObject.AddComponent<MeshRenderer>();
		meshRender.material = mat;
		meshRender.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		meshRender.receiveShadows = false;

		//	合成不可設定を尊重したメッシュ情報を取得.
		MeshFilter[] filters = GetMineComponents<MeshFilter>();

		// 設定したメッシュを合成（モデルによって頂点カラー等を合成するように調整して下さい。）
		CombineInstance[] combine = new CombineInstance[filters.Length];
		for(int i = 0; i < combine.Length; i++) {
			combine[i].mesh = filters[i].mesh;
			// Each mesh is baked with its world matrix. Combine has moved the target to the origin
			// first, so these matrices are in effect relative to the target.
			combine[i].transform = filters[i].transform.localToWorldMatrix;
		}
		meshFilter.mesh = new Mesh();
		meshFilter.mesh.CombineMeshes(combine);

		// SetUVs replaces channel 0 with the atlas UVs. It relies on meshRenderUV having one entry
		// per combined vertex, in the same order as these filters.
		meshFilter.mesh.SetUVs(0, meshRenderUV);
	}

	/// <summary>
	/// SkinMeshの結合処理.
	/// </summary>
	private void CombineSkinMesh()
	{

		var filters = GetMineComponents<SkinnedMeshRenderer>();
		List<Transform> bonelist = new List<Transform>();
		List<BoneWeight> boneWeightlist = new List<BoneWeight>();
		List<CombineInstance> combine = new List<CombineInstance>();

		// This local list shadows the field. It gathers one main texture per textured skinned
		// renderer, while this.textureList below is the atlas list.
		List<Texture2D> textureList = new List<Texture2D>();

		var submeshTotalCount = 0;
		for(var i = 0; i < filters.Length; i++) {
			if(filters[i].gameObject == target)
				continue;
			submeshTotalCount += filters[i].sharedMesh.subMeshCount;
		}
		// With nothing to merge, no skin object is created, so combineSkinMeshObject stays null
		// and the later null checks skip it.
		if(submeshTotalCount == 0)
			return;

		// SkinMesh結合および追加処理
		combineSkinMeshObject = new GameObject("CombineMesh_Skin");
		combineSkinMeshObject.transform.SetParent(target.transform);
		combineSkinMeshObject.transform.localPosition = Vector3.zero;
		combineSkinMeshObject.transform.localScale = Vector3.one;
		SkinnedMeshRenderer skinnedMeshRenderer = combineSkinMeshObject.AddComponent<SkinnedMeshRenderer>();

		// Sized by submesh count but filled with one vertex count per merged renderer, in combine
		// order. The UV loop uses it to find where each source mesh ends.
		int[] vertexList = new int[submeshTotalCount];
		int tmpCount = 0;
		int boneTotalCount = 0;
		for(var i = 0; i < filters.Length; i++) {
			if(filters[i].gameObject == target)
				continue;

			var boneWeights = filters[i].sharedMesh.boneWeights;
			// ボーン座標を設定
			for(var bi = 0; bi < boneWeights.Length; bi++) {
				// Bone indices are shifted by the number of bones already collected, so they point
				// into the joined bonelist. Example: if the first renderer has 3 bones, index 1 of
				// the second renderer becomes 4.
				boneWeights[bi].boneIndex0 += boneTotalCount;
				boneWeights[bi].boneIndex1 += boneTotalCount;
				boneWeights[bi].boneIndex2 += boneTotalCount;
				boneWeights[bi].boneIndex3 += boneTotalCount;
				boneWeightlist.Add(boneWeights[bi]);
			}
			boneTotalCount += filters[i].bones.Length;

			for(var bi = 0; bi < filters[i].bones.Length; bi++) {
				GameObject parent = filters[i].transform.parent.gameObject;
				// Each bone is set back to the local pose saved before the merge, so the bindposes
				// below are computed from that pose.
				BoneInfo bone = GetSaveBoneInfo(parent.name + "/" + filters[i].bones[bi].name);
				filters[i].bones[bi].transform.localPosition = bone.pos;
				filters[i].bones[bi].transform.localRotation = bone.quat;
				bonelist.Add(filters[i].bones[bi]);
			}

			// マテリアルリスト（実際はテクスチャリスト）を取得
			if(filters[i].material.mainTexture != null) {
				textureList.Add((Texture2D)filters[i].material.mainTexture);
			}

			// SubMeshのカウントに関わらず、MeshFilterのトータル結合を行う。
			CombineInstance tmpCombine = new CombineInstance();
			tmpCombine.mesh = filters[i].sharedMesh;
			vertexList[tmpCount] = tmpCombine.mesh.vertexCount;
			tmpCombine.transform = filters[i].transform.localToWorldMatrix;
			combine.Add(tmpCombine);
			tmpCount++;

			filters[i].enabled = false;
		}

		List<Matrix4x4> bindpose = new List<Matrix4x4>();
		//bindposeはbonelistを使って計算し、結合後に当てる
		for (var i = 0; i < bonelist.Count; i++)
		{
			//各ボーン毎のbindposeを計算   ・BindPoseは座標変換時使用する行列.
			bindpose.Add(bonelist[i].worldToLocalMatrix * target.transform.worldToLocalMatrix);
		}
		skinnedMeshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		skinnedMeshRenderer.receiveShadows = false;
		skinnedMeshRenderer.sharedMesh = new Mesh();
		// mergeSubMeshes true yields a single submesh, so one material covers every part, and
		// useMatrices true applies each instance's transform.
		skinnedMeshRenderer.sharedMesh.CombineMeshes(combine.ToArray(), true, true);

		// 元SkinMeshからのUV情報を全て、新規UVに置き換え。
		Rect[] skinUV = new Rect[textureList.Count];
		for(int i = 0; i < textureList.Count; i++) {
			int index = this.textureList.IndexOf(textureList[i]);
			skinUV[i] = textureUV[index];
		}
		
		// 新規SkinMeshのUV情報を取得
		var uv = skinnedMeshRenderer.sharedMesh.uv;
		var newUv = new Vector2[uv.Length];

		int listCount = 0;
		int uvTmpCount = 0;
		for(int i = 0; i < newUv.Length; i++) {
			newUv[i].x = Mathf.Lerp(skinUV[listCount].xMin, skinUV[listCount].xMax, uv[i].x);
			newUv[i].y = Mathf.Lerp(skinUV[listCount].yMin, skinUV[listCount].yMax, uv[i].y);
			// Moves on to the next source mesh after its last vertex. Example: with counts 4 and
			// 6, i 0..3 use rect 0; at i 3, 3 >= 4-1+0, so uvTmpCount becomes 4 and listCount 1; i
			// 4..9 then use rect 1.
			if(i >= (vertexList[listCount] - 1 + uvTmpCount)) {
				uvTmpCount += vertexList[listCount];
				listCount++;
			}
		}

		Material tmpMaterial = new Material(Shader.Find(ShipUtility.ShipShaderName));
		tmpMaterial.mainTexture = atlasTexture;

		skinnedMeshRenderer.sharedMesh.uv = newUv;
		skinnedMeshRenderer.sharedMaterial = tmpMaterial;
		skinnedMeshRenderer.quality = SkinQuality.Bone4;
		// Bones, bone weights and bindposes all follow the same joined bone order, so they are set
		// from lists built in the same loop.
		skinnedMeshRenderer.bones = bonelist.ToArray();
		skinnedMeshRenderer.sharedMesh.boneWeights = boneWeightlist.ToArray();
		skinnedMeshRenderer.sharedMesh.bindposes = bindpose.ToArray();
		skinnedMeshRenderer.sharedMesh.RecalculateBounds();
	}

	/// <summary>
	/// 合成実行.
	/// </summary>
	public void Combine()
	{
		// Earlier results are detached before Destroy because Destroy takes effect only at the end
		// of the frame; left as children, they would be found by GetComponentsInChildren and
		// merged again.
		if(combineMeshObject != null) {
			combineMeshObject.transform.parent = null;
			Destroy(combineMeshObject);
		}
		if(combineSkinMeshObject != null) {
			combineSkinMeshObject.transform.parent = null;
			Destroy(combineSkinMeshObject);
		}

		target = this.gameObject;

		// The order matters: the atlas needs the texture list, the UV remap needs the atlas rects,
		// and both merge steps need the material, the UVs and the saved bones.
		CreateTextureList();
		CreateAtlasTexture();
		CreateMaterial();
		UpdateMeshRenderTexture();
		SaveBoneInfo();

		// 合成開始時点での座標を一時保管し、合成処理を行う。後で座標に戻す
		Vector3 bkPos = target.transform.position;
		Quaternion bkQua = target.transform.rotation;
		Vector3 bkScale = target.transform.localScale;

		// The object is placed at the origin with unit scale so that the world matrices used while
		// merging match its own space. The saved placement is restored afterwards.
		target.transform.position = Vector3.zero;
		target.transform.rotation = Quaternion.identity;
		target.transform.localScale = Vector3.one;

		CombineNormalMesh();
		CombineSkinMesh();
		
		SetColor(new Color(1, 1, 1, 1));

		Animator anim = target.GetComponent<Animator>();
		if(anim != null) {
			// Rebind lets the Animator pick up the newly created child objects and bones.
			anim.Rebind();
		}
		// 元の位置に戻す
		target.transform.position = bkPos;
		target.transform.rotation = bkQua;
		target.transform.localScale = bkScale;

		// ライト情報受け取り処理追加
		if(CombineMeshObject != null) {
			CombineMeshObject.AddComponent<SkyLightReceive>();
		}
		if(CombineSkinMeshObject != null) {
			CombineSkinMeshObject.AddComponent<SkyLightReceive>();
		}
	}


	/// <summary>
	/// 色変更.
	/// </summary>
	public void  SetColor(Color color)
	{
		if(combineMeshObject != null) {
			// Renderer.material returns that renderer's own material instance, so this colour
			// changes only that child.
			combineMeshObject.GetComponent<Renderer>().material.color = color;
		}
		if(combineSkinMeshObject != null) {
			combineSkinMeshObject.GetComponent<Renderer>().material.color = color;
		}
	}

	/// <summary>
	///	色変更・アルファは変更しない.
	/// </summary>
	public void  SetColorRGB(Color color)
	{
		if(combineMeshObject != null) {
			Renderer renderer = combineMeshObject.GetComponent<Renderer>();
			Color col = renderer.material.color;
			renderer.material.color = new Color(color.r, color.g, color.b, col.a);
		}
		if(combineSkinMeshObject != null) {
			Renderer renderer = combineSkinMeshObject.GetComponent<Renderer>();
			Color col = renderer.material.color;
			renderer.material.color = new Color(color.r, color.g, color.b, col.a);
		}
	}

	/// <summary>
	///	アルファ変更.
	/// </summary>
	public void  SetColorA(float alpha)
	{
		// Alpha is clamped to 0..1.
		if(alpha < 0.0f) {
			alpha = 0.0f;
		}
		else if(alpha > 1.0f) {
			alpha = 1.0f;
		}

		if(combineMeshObject != null) {
			Renderer renderer = combineMeshObject.GetComponent<Renderer>();
			Color col = renderer.material.color;
			renderer.material.color = new Color(col.r, col.g, col.b, alpha);
		}
		if(combineSkinMeshObject != null) {
			Renderer renderer = combineSkinMeshObject.GetComponent<Renderer>();
			Color col = renderer.material.color;
			renderer.material.color = new Color(col.r, col.g, col.b, alpha);
		}

		if(combineMeshObject != null) {
			MeshRenderer renderer = combineMeshObject.GetComponent<MeshRenderer>();
			// At alpha 0 the renderer is disabled entirely, and any positive value turns it back
			// on.
			if(alpha > 0.0f) {
				renderer.enabled = true;
			}
			else {
				renderer.enabled = false;
			}
		}
		if(combineSkinMeshObject != null) {
			SkinnedMeshRenderer renderer = combineSkinMeshObject.GetComponent<SkinnedMeshRenderer>();
			if(alpha > 0.0f) {
				renderer.enabled = true;
			}
			else {
				renderer.enabled = false;
			}
		}
	}

	/// <summary>
	/// アルファアニメーションを行う.
	/// </summary>
	public void SetAlphaAnimation(float to, float time)
	{

		// ma becomes the mean current alpha of the existing children, or 1 when there are none,
		// and serves as the fade's starting value.
		var ma = 0.0f;
		var ca = 0;
		if (combineMeshObject != null) {
			var renderer = combineMeshObject.GetComponent<Renderer>();
			var col = renderer.material.color;
			ma += col.a;
			ca += 1;
		}

		if (combineSkinMeshObject != null) {
			var renderer = combineSkinMeshObject.GetComponent<Renderer>();
			var col = renderer.material.color;
			ma += col.a;
			ca += 1;
		}

		if (ca > 0) {
			ma = ma / ca;
		}
		else {
			ma = 1.0f;
		}

		// A zero duration applies the target alpha at once. A negative duration sets no fade time,
		// so Update does nothing and only the starting alpha is applied.
		if (time == 0)
		{
			SetColorA(to);
			return;
		}

		alphaAnimationTime = time;
		// Rate per second. Example: going from 1 to 0 over 0.5 gives -2, so alpha falls by 2 times
		// each frame's deltaTime.
		alphaAnimationValue = (to - ma) / time;
		alphaAnimationAlpha = ma;
		SetColorA(ma);
	}

	/// <summary>
	/// Fade state shared by SetAlphaAnimation and Update: remaining seconds, rate per second, and
	/// current alpha.
	/// </summary>
	float alphaAnimationTime = 0.0f;
	float alphaAnimationValue = 0.0f;
	float alphaAnimationAlpha = 0.0f;

	void Update()
	{
		// 不透明アニメーション
		if (alphaAnimationTime > 0.0f) {

			float delta = Time.deltaTime;
			// The last step is shortened to the time left, so the total change equals rate times
			// duration and ends on the target value.
			if (alphaAnimationTime < delta) {
				delta = alphaAnimationTime;
			}

			alphaAnimationAlpha += alphaAnimationValue * delta;
			if(alphaAnimationAlpha < 0.0f) {
				alphaAnimationAlpha = 0.0f;
			}
			else if (alphaAnimationAlpha > 1.0f) {
				alphaAnimationAlpha = 1.0f;
			}

			SetColorA(alphaAnimationAlpha);


			alphaAnimationTime -= delta;
		}
	}

	/// <summary>
	/// 呼び出しの静的化.
	/// </summary>
	/// <param name="targetObject">對象</param>
	public static void CombineObject(GameObject targetObject)
	{
		// Reuses the CombineMesh already on the object, or adds one, then runs Combine.
		var combineMesh = targetObject.GetComponent<CombineMesh>();
		if (combineMesh == null) {
			combineMesh = targetObject.AddComponent<CombineMesh>();
		}
		combineMesh.Combine();
	}

}
