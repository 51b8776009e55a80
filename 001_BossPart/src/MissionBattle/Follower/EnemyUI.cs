/*
 * Pools the on-screen markers for follower enemy ships under this object. Start loads the marker
 * prefab and fills a queue with seven inactive clones. InitEnemyData takes one marker out and
 * passes the ship to it, and MarkerEnqueue returns the ship's marker to the pool. SetEnemyData and
 * SetHp forward the ship's transform and current HP to its marker.
 */
using MissionBattle.Follower.Battle;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MissionBattle.Follower {
	public class EnemyUI : BaseSingleton<EnemyUI> {

        [SerializeField]
		private Camera uiCamera;

		private Queue<GameObject> markerQueue;

		private GameObject prefMarker;

		private int markerMaxCount = 7;

		void Start () {
			InitMarkerQueue();

		}

		private void InitMarkerQueue() {
			// Object Poolの⽣成
			markerQueue = new Queue<GameObject>();

			prefMarker = ResourceLoader.Load<GameObject>("Prefabs/Quest/EnemyUI", false, false);

			for (int i = 0; i < markerMaxCount; ++i) {
				CreateMarkerObject();
			}
		}

		// 使⽤可能な Marker を取り出す
		public GameObject MarkerDequeue()
        {
			// An empty pool grows by one clone instead of failing, so Dequeue always has an item.
			if (markerQueue.Count < 1) {
				CreateMarkerObject();
            }
			return markerQueue.Dequeue();
		}

		// Marker を返却する
		public void MarkerEnqueue(GameObject enemyObj)
        {
			FollowerMarker marker = enemyObj.GetComponent<FollowerEnemyShipControl>().marker;
			marker.gameObject.SetActive(false);

			// Surplus markers are destroyed: with 8 queued, 7 < 8, so the marker is destroyed;
			// with 7 queued it is kept, so the pool tops out at 8.
			if (markerMaxCount < markerQueue.Count) {
				StartCoroutine(MarkerObjDestroy(marker.gameObject));
            }
			else {
				markerQueue.Enqueue(marker.gameObject);
            }
		}

		IEnumerator MarkerObjDestroy(GameObject marker)
        {
			Destroy(marker);
			yield return null;
		}

		// Marker ⽤ GameObject を⽣成し、⾮アクティブな状態で格納する
		private void CreateMarkerObject()
        {
			// マーカーオブジェクトを生成する
			GameObject cloneMarkerObj = (GameObject)Instantiate(prefMarker);
			// Parenting clones under this object is what lets AllMarkerActiveOff find them later.
			cloneMarkerObj.transform.parent = transform;
			cloneMarkerObj.transform.localScale = Vector3.one;

			cloneMarkerObj.SetActive(false);

			markerQueue.Enqueue(cloneMarkerObj);
		}
		
		// 敵が出現するタイミングで、初期データを送る
		public void InitEnemyData(FollowerEnemyShipControl enemyShipControl)
        {
			GameObject activeMarkerObj = MarkerDequeue();
			FollowerMarker marker = activeMarkerObj.GetComponent<FollowerMarker>();
			marker.Init(enemyShipControl);
		}

		// マーカーデータをセットする
        public void SetEnemyData(Transform target)
        {
			FollowerEnemyShipControl shipControl = target.GetComponent<FollowerEnemyShipControl>();
			// A ship without an assigned marker is skipped.
			if (shipControl.marker != null) {
				shipControl.marker.Open(target);
			}
		}

		// マーカーにHPをセットする
        public void SetHp(FollowerEnemyShipControl shipControl)
        {

			long hp = shipControl.NowHP;

			shipControl.marker.HealthBarSetHP(hp);

		}

		public void SetMaxHp(long hp)
		{

		}

		// 全マーカーを非表示化する
		public void AllMarkerActiveOff() 
        {
			// Without includeInactive only markers on active objects are found, which are exactly
			// the ones that need hiding.
			FollowerMarker[] markerArray = GetComponentsInChildren<FollowerMarker>();
			foreach (FollowerMarker marker in markerArray) {
				if (marker == null) {
					continue;
				}
				if (marker.gameObject == null) {
					continue;
				}
				if (marker.gameObject.activeSelf) {
					marker.gameObject.SetActive(false);
				}
			}
        }

		private void OnDestroy()
		{
            prefMarker = null;
            // Clears the inherited singleton reference so it is not used after this object is
            // destroyed.
            instance = null;
		}
	}
}
