using UnityEngine;

namespace BossPart
{
	/// <summary>
	/// ボス戦戦闘船情報.
	/// </summary>
	public class BossBattleShipInfo : MissionBattle.BaseBattleShipInfo
	{
		/// <summary>
		/// ShotPoint rows by the side fired at (ENEMY when CheckSide is positive).
		/// </summary>
		public enum POINT_TYPE { ALLY = (int)ShipShotPoint.ShotPointL, ENEMY = (int)ShipShotPoint.ShotPointR }

		/// <summary>
		/// 現在自機のマテリアルを被弾用に切り替えている対象の”メッシュレンダラー” 
		/// Start()でロードして保持しているデータです.
		/// </summary>
		public GameObject mesh_renderer_obj = null;

		/// <summary>
		/// 現在自機のマテリアルを被弾用に切り替えている対象の”スキンメッシュレンダラー” 
		/// Start()でロードして保持しているデータです.
		/// </summary>
		public GameObject skinned_mesh_renderer_obj = null;
		/// <summary>
		/// 船の削除処理をするまでの時間
		/// </summary>
		private float deleteTime = 0.0f;

		/// <summary>
		/// 船の再読み込み処理.
		/// </summary>
		/// <param name="layer">レイヤー.</param>
		/// <param name="isSeting">親子付けを行うかどうか（trueで親子付け）.</param>
		public void ReloadPrefab(int layer, bool isSeting = true){
			//一時的に諸々を保持しておく.(船の主な挙動に必要な情報)
			Vector3	        tmp_pos		= obj_ship.transform.position;
			// Only position and parent are kept; the new ship takes its rotation from the prefab.
			Transform		tmp_parent	= obj_ship.transform.parent;
			
			//その場合は、1つ前の船の情報は削除.
			Destroy(obj_ship);

			//prefabを再読み込みして設定.
			LoadPrefab(layer);
			
			//親子付けを行うか　行わないならそうする.
			if(isSeting){
				//保持していた情報を設定し直す.
				obj_ship.transform.parent 	= tmp_parent;
				obj_ship.transform.position = tmp_pos;
			}
			
			//再度CalcBoundsを呼ぶ.
			CalcBounds();

			//透明シェーダーに戻す
			ShipUtility.ChangeShader(obj_ship);
		}

		/// <summary>
		/// オブジェクト自体を削除するまでの時間を設定する
		/// </summary>
		/// <param name="time">削除までの時間</param>
		public void SetDeleteTime(float time){
			deleteTime = time;
		}

		/// <summary>
		/// Update this instance.
		/// </summary>
		void Update ()
		{
			// A delete time of zero or less means no deletion is pending.
			if(deleteTime > 0.0f)
			{
				deleteTime -= Time.deltaTime;
				if(deleteTime <= 0.0f)//削除までのタイムリミット計測.
				{
					//バレットが発射されていないなら
					BossShotTargetBullet base_bullet = obj_ship.GetComponent<BossShotTargetBullet>();
					if(base_bullet == null)//船を削除.
					{
						Destroy(gameObject);//自分自身を削除.
					}
					else
					{
						// While a bullet is still attached to the ship, the deletion is retried
						// every 0.1 seconds until it is gone.
						deleteTime = 0.1f;//弾が残っているならちょっとだけ時間おいて終了.
					}
				}
			}
		}

		/// <summary>
		/// Ons the destroy.
		/// </summary>
		void OnDestroy() 
		{
			
		}
	}
}
