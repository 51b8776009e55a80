/*
 * Builds and pools the projectiles that ships fire in follower battles, and defines how each
 * projectile flies, hits and returns to its pool. Init must run first: it takes the pool manager
 * singleton, pre-builds trigger-collider projectiles of several kinds, and sets the global layer
 * collision rules. The Init*Bullet methods then hand out a pooled projectile, building a new one
 * if the pool is empty, and bind it to a source ship and to a target chosen from the source's
 * layer. The nested classes share one homing movement, then split into player-side shots (damage
 * the enemy once per group) and enemy-side shots (damage the player once per volley and may open a
 * continue window). They all share volley bookkeeping through the pool manager.
 */
using UnityEngine;
using System.Collections.Generic;
using MissionBattle.UI;
using MissionBattle.Follower.Player;
using System.Collections;
using System;
using System.Linq;
using AssemblyCSharp;

namespace MissionBattle.Follower
{
    /// <summary>
    /// Singleton that owns the projectile pools and the physics layer numbers that every projectile
    /// and ship relies on.
    /// </summary>
    public class FollowerEnemyAttackManager : BaseSingleton<FollowerEnemyAttackManager>
    {

        /// <summary>エフェクト一時保管庫ゲームオブジェクトレイヤー</summary>
        [HideInInspector] public const int ATTACK_OBJECT_LAYER = 30;
        /// <summary>カメラレイヤー</summary>
        [HideInInspector] public const int CAMERA_LAYER = 20;
        /// <summary>敵障害オブジェクト</summary>
        [HideInInspector] public const int ENEMY_OBSTACLE_OBJECT_LAYER = 21;
        /// <summary>プレイヤー側攻撃オブジェクトレイヤー</summary>
	    [HideInInspector] public const int PLAYER_ATTACK_OBJECT_LAYER = 25;
        /// <summary>敵側攻撃オブジェクトレイヤー</summary>
	    [HideInInspector] public const int ENEMY_ATTACK_OBJECT_LAYER = 26;
        /// <summary>プレイヤー船舶レイヤー</summary>
	    [HideInInspector] public const int PLAYER_SHIP_LAYER = 27;
        /// <summary>敵船舶レイヤー</summary>
	    [HideInInspector] public const int ENEMY_SHIP_LAYER = 28;

        /// <summary>
        /// Null until Init runs; every Create* method reads its prefab from here and parents the
        /// new projectile under this manager's transform.
        /// </summary>
        private FollowerAttackObjectPoolManager attackObjPoolManager;

        /// <summary>
        /// Number of rounds Init pre-builds; with the default 15, Init builds 15 each of plain,
        /// red, blue and green projectiles plus 45 burst ones, and no rush ones, so rush
        /// projectiles are only built on demand.
        /// </summary>
        public int poolCount = 15;

        public void Init()
        {
            // This must come before the loop, because each Create* call reads prefabs from
            // attackObjPoolManager and queues into it.
            attackObjPoolManager = BaseSingleton<FollowerAttackObjectPoolManager>.Instance;
            attackObjPoolManager.Init();

            for (int i = 0; i < poolCount; i++)
            {
                //弾の生成
                CreateBullet();
                CreateRedBullet();
                CreateBlueBullet();
                CreateGreenBullet();
                // Each outer pass builds three burst projectiles, so the burst pool starts at
                // three times poolCount.
                for (int j = 0; j < 3; j++)
                {
                    //バースト弾の生成
                    CreateBurstBullet();
                }
            }
            // Physics.IgnoreLayerCollision changes the project-wide layer matrix, so these rules
            // apply to every object on these layers, not just pooled projectiles.
            IgnoreCollisionLayer();
        }

        /// <summary>
        /// レイヤーによる衝突判定無視の設定
        /// </summary>
        private void IgnoreCollisionLayer()
        {
            // Same-layer pairs: projectiles on the same layer pass through each other, and so do
            // enemy obstacles.
            Physics.IgnoreLayerCollision(ATTACK_OBJECT_LAYER, ATTACK_OBJECT_LAYER);
            Physics.IgnoreLayerCollision(PLAYER_ATTACK_OBJECT_LAYER, PLAYER_ATTACK_OBJECT_LAYER);
            Physics.IgnoreLayerCollision(ENEMY_ATTACK_OBJECT_LAYER, ENEMY_ATTACK_OBJECT_LAYER);
            Physics.IgnoreLayerCollision(ENEMY_OBSTACLE_OBJECT_LAYER, ENEMY_OBSTACLE_OBJECT_LAYER);

            // Player shots, enemy shots and enemy obstacles pass through one another.
            Physics.IgnoreLayerCollision(PLAYER_ATTACK_OBJECT_LAYER, ENEMY_ATTACK_OBJECT_LAYER);
            Physics.IgnoreLayerCollision(PLAYER_ATTACK_OBJECT_LAYER, ENEMY_OBSTACLE_OBJECT_LAYER);
            Physics.IgnoreLayerCollision(ENEMY_ATTACK_OBJECT_LAYER, ENEMY_OBSTACLE_OBJECT_LAYER);

            // Each side's shots pass through that side's own ships, and obstacles pass through
            // enemy ships.
            Physics.IgnoreLayerCollision(PLAYER_ATTACK_OBJECT_LAYER, PLAYER_SHIP_LAYER);
            Physics.IgnoreLayerCollision(ENEMY_ATTACK_OBJECT_LAYER, ENEMY_SHIP_LAYER);
            Physics.IgnoreLayerCollision(ENEMY_OBSTACLE_OBJECT_LAYER, ENEMY_SHIP_LAYER);
            // Enemy ships overlap each other and the player ship without colliding.
            Physics.IgnoreLayerCollision(ENEMY_SHIP_LAYER, ENEMY_SHIP_LAYER);
            Physics.IgnoreLayerCollision(PLAYER_SHIP_LAYER, ENEMY_SHIP_LAYER);

            // The camera layer never collides with ships or shots.
            Physics.IgnoreLayerCollision(CAMERA_LAYER, PLAYER_SHIP_LAYER);
            Physics.IgnoreLayerCollision(CAMERA_LAYER, ENEMY_SHIP_LAYER);
            Physics.IgnoreLayerCollision(CAMERA_LAYER, PLAYER_ATTACK_OBJECT_LAYER);
            Physics.IgnoreLayerCollision(CAMERA_LAYER, ENEMY_ATTACK_OBJECT_LAYER);

            Physics.IgnoreLayerCollision(ENEMY_OBSTACLE_OBJECT_LAYER, PLAYER_SHIP_LAYER);
        }

        /// <summary>
        /// Empty body, so calling it has no effect.
        /// </summary>
        public void SetTarget(GameObject targetObj)
        {}

        /// <summary>
        /// Returns null if Init has not yet run.
        /// </summary>
        public FollowerAttackObjectPoolManager GetAttackObjPool()
        {
            return attackObjPoolManager;
        }

        /// <summary>
        /// 弾の生成
        /// </summary>
        /// <returns>弾生成オブジェクト</returns>
        public FollowerEnemyBullet CreateBullet()
        {
            // The new wrapper object carries the trigger collider and the behaviour; the prefab
            // instance becomes its visual child. It starts inactive and is queued at once, so a
            // caller of Create* outside the Init* methods leaves it sitting in the pool.
            GameObject bulletObj = new GameObject("Bullet");
            GameObject attackObj = Instantiate(attackObjPoolManager.preBullet);
            bulletObj.AddComponent<SphereCollider>().isTrigger = true;

            attackObj.transform.parent = bulletObj.transform;
            bulletObj.transform.parent = attackObjPoolManager.transform;
            bulletObj.SetActive(false);

            var createBullet = bulletObj.AddComponent<FollowerEnemyBullet>();
            attackObjPoolManager.BulletEnqueue(bulletObj);
            return createBullet;
        }
        /// <summary>
        /// 赤ビームの生成
        /// </summary>
        /// <returns>ビーム生成オブジェクト</returns>
        public FollowerRedBullet CreateRedBullet()
        {
            GameObject bulletObj = new GameObject("RedBullet");
            GameObject attackObj = Instantiate(attackObjPoolManager.preRedBullet);
            bulletObj.AddComponent<SphereCollider>().isTrigger = true;

            attackObj.transform.parent = bulletObj.transform;
            bulletObj.transform.parent = attackObjPoolManager.transform;
            bulletObj.SetActive(false);

            var createRedBullet = bulletObj.AddComponent<FollowerRedBullet>();
            attackObjPoolManager.RedBulletEnqueue(bulletObj);
            return createRedBullet;
        }
        /// <summary>
        /// 青ビームの生成
        /// </summary>
        /// <returns>ビーム生成オブジェクト</returns>
        public FollowerBlueBullet CreateBlueBullet()
        {
            GameObject bulletObj = new GameObject("BlueBullet");
            GameObject attackObj = Instantiate(attackObjPoolManager.preBlueBullet);
            bulletObj.AddComponent<SphereCollider>().isTrigger = true;

            attackObj.transform.parent = bulletObj.transform;
            bulletObj.transform.parent = attackObjPoolManager.transform;
            bulletObj.SetActive(false);

            var createBlueBullet = bulletObj.AddComponent<FollowerBlueBullet>();
            attackObjPoolManager.BlueBulletEnqueue(bulletObj);
            return createBlueBullet;
        }
        /// <summary>
        /// 緑ビームの生成
        /// </summary>
        /// <returns>ビーム生成オブジェクト</returns>
        public FollowerGreenBullet CreateGreenBullet()
        {
            GameObject bulletObj = new GameObject("GreenBullet");
            GameObject attackObj = Instantiate(attackObjPoolManager.preGreenBullet);
            bulletObj.AddComponent<SphereCollider>().isTrigger = true;

            attackObj.transform.parent = bulletObj.transform;
            bulletObj.transform.parent = attackObjPoolManager.transform;
            bulletObj.SetActive(false);

            var createGreenBullet = bulletObj.AddComponent<FollowerGreenBullet>();
            attackObjPoolManager.GreenBulletEnqueue(bulletObj);
            return createGreenBullet;
        }
        /// <summary>
        /// 突撃弾の生成
        /// </summary>
        /// <returns>突撃生成オブジェクト</returns>
        public FollowerRushBullet CreateRushBullet()
        {
            GameObject bulletObj = new GameObject("RushBullet");
            GameObject attackObj = Instantiate(attackObjPoolManager.preRushBullet);
            bulletObj.AddComponent<SphereCollider>().isTrigger = true;

            attackObj.transform.parent = bulletObj.transform;
            // Unlike the plain and coloured builders, the rush and burst builders zero the child's
            // local position, so the visual sits on the collider centre instead of wherever the
            // instance was created.
            attackObj.transform.localPosition = Vector3.zero;
            bulletObj.transform.parent = attackObjPoolManager.transform;
            bulletObj.SetActive(false);

            var createRushBullet = bulletObj.AddComponent<FollowerRushBullet>();
            attackObjPoolManager.RushBulletEnqueue(bulletObj);
            return createRushBullet;
        }
        /// <summary>
        /// バースト弾の生成
        /// </summary>
        /// <returns>バースト生成オブジェクト</returns>
        public FollowerBurstBullet CreateBurstBullet()
        {
            GameObject bulletObj = new GameObject("BurstBullet");
            GameObject attackObj = Instantiate(attackObjPoolManager.preBurstBullet);
            bulletObj.AddComponent<SphereCollider>().isTrigger = true;

            attackObj.transform.parent = bulletObj.transform;
            attackObj.transform.localPosition = Vector3.zero;
            bulletObj.transform.parent = attackObjPoolManager.transform;
            bulletObj.SetActive(false);

            var createBrustBullet = bulletObj.AddComponent<FollowerBurstBullet>();
            attackObjPoolManager.BurstBulletEnqueue(bulletObj);
            return createBrustBullet;
        }
        /// <summary>
        /// 弾の初期化
        /// </summary>
        /// <param name="enemyObj">弾を発射する基準の敵オブジェクト</param>
        /// <returns>攻撃オブジェクト</returns>
        public FollowerAttackObj InitBullet(GameObject enemyObj)
        {
            // An empty pool is not an error: a new bullet is built, and taken straight back out of
            // the pool it is queued into.
            GameObject bulletObj = attackObjPoolManager.BulletDequeue();
            // Same pool pattern as the five methods below: take a queued object, otherwise build
            // one and remove it from the pool again.
            FollowerEnemyBullet createBullet = null;
            if (bulletObj == null)
            {
                createBullet = CreateBullet();
                attackObjPoolManager.BulletDequeue();
            }
            else
            {
                createBullet = bulletObj.GetComponent<FollowerEnemyBullet>();
            }

            // Picks the target from the source's layer (see AddTargetObject); a null result makes
            // this method return null before Init runs.
            GameObject targetObj = AddTargetObject(enemyObj);
            if (targetObj == null)
            {
                return null;
            }
            // The plain bullet passes null for party data.
            createBullet.Init(enemyObj, targetObj, null);

            // This has to follow Init, because SetAttackDamageObject reads the source and target
            // that Init stores.
            createBullet.SetAttackDamageObject();
            return createBullet;
        }
        /// <summary>
        /// 赤ビームの初期化
        /// </summary>
        /// <param name="enemyObj">弾を発射する基準の敵オブジェクト</param>
        /// <returns>攻撃オブジェクト</returns>
        public FollowerPlayerAttackObj InitRedBullet(GameObject enemyObj , BattlePartyData partyData = null)
        {
            // Same as InitBullet, except that partyData reaches Init; player-side shots keep it in
            // mPartyData and later pass it to EnemyDamage.
            GameObject redBulletObj = attackObjPoolManager.RedBulletDequeue();
            FollowerRedBullet createRedBullet = null;
            if (redBulletObj == null)
            {
                createRedBullet = CreateRedBullet();
                attackObjPoolManager.RedBulletDequeue();
            }
            else
            {
                createRedBullet = redBulletObj.GetComponent<FollowerRedBullet>();
            }

            GameObject targetObj = AddTargetObject(enemyObj);
            if (targetObj == null)
            {
                return null;
            }
            createRedBullet.Init(enemyObj, targetObj,partyData);

            createRedBullet.SetAttackDamageObject();
            return createRedBullet;
        }
        /// <summary>
        /// 青ビームの初期化
        /// </summary>
        /// <param name="enemyObj">弾を発射する基準の敵オブジェクト</param>
        /// <returns>攻撃オブジェクト</returns>
        public FollowerPlayerAttackObj InitBlueBullet(GameObject enemyObj , BattlePartyData partyData = null)
        {
            GameObject blueBulletObj = attackObjPoolManager.BlueBulletDequeue();
            FollowerBlueBullet createBlueBullet = null;
            if (blueBulletObj == null)
            {
                createBlueBullet = CreateBlueBullet();
                attackObjPoolManager.BlueBulletDequeue();
            }
            else
            {
                createBlueBullet = blueBulletObj.GetComponent<FollowerBlueBullet>();
            }

            GameObject targetObj = AddTargetObject(enemyObj);
            if (targetObj == null)
            {
                return null;
            }
            createBlueBullet.Init(enemyObj, targetObj,partyData);

            createBlueBullet.SetAttackDamageObject();
            return createBlueBullet;
        }
        /// <summary>
        /// 緑ビームの初期化
        /// </summary>
        /// <param name="enemyObj">弾を発射する基準の敵オブジェクト</param>
        /// <returns>攻撃オブジェクト</returns>
        public FollowerPlayerAttackObj InitGreenBullet(GameObject enemyObj , BattlePartyData partyData = null)
        {
            GameObject greenBulletObj = attackObjPoolManager.GreenBulletDequeue();
            FollowerGreenBullet createGreenBullet = null;
            if (greenBulletObj == null)
            {
                createGreenBullet = CreateGreenBullet();
                attackObjPoolManager.GreenBulletDequeue();
            }
            else
            {
                createGreenBullet = greenBulletObj.GetComponent<FollowerGreenBullet>();
            }

            GameObject targetObj = AddTargetObject(enemyObj);
            if (targetObj == null)
            {
                return null;
            }
            createGreenBullet.Init(enemyObj, targetObj,partyData);

            createGreenBullet.SetAttackDamageObject();
            return createGreenBullet;
        }
        /// <summary>
        /// 突撃ビームの初期化
        /// </summary>
        /// <param name="enemyObj">弾を発射する基準の敵オブジェクト</param>
        /// <returns>攻撃オブジェクト</returns>
        public FollowerRushBullet InitRushBullet(GameObject enemyObj , BattlePartyData partyData = null)
        {
            // Rush projectiles are not pre-built by Init, so the first request always takes the
            // build-then-dequeue branch.
            GameObject rushBulletObj = attackObjPoolManager.RushBulletDequeue();
            FollowerRushBullet createRushBullet = null;
            if (rushBulletObj == null)
            {
                createRushBullet = CreateRushBullet();
                attackObjPoolManager.RushBulletDequeue();
            }
            else
            {
                createRushBullet = rushBulletObj.GetComponent<FollowerRushBullet>();
            }

            GameObject targetObj = AddTargetObject(enemyObj);
            if (targetObj == null)
            {
                return null;
            }
            createRushBullet.Init(enemyObj, targetObj,partyData);

            createRushBullet.SetAttackDamageObject();
            return createRushBullet;
        }
        /// <summary>
        /// バーストビームの初期化
        /// </summary>
        /// <param name="enemyObj">弾を発射する基準の敵オブジェクト</param>
        /// <returns>攻撃オブジェクト</returns>
        public FollowerBurstBullet InitBurstBullet(GameObject enemyObj , BattlePartyData partyData = null)
        {
            GameObject burstBulletObj = attackObjPoolManager.BurstBulletDequeue();
            FollowerBurstBullet createBurstBullet = null;
            if (burstBulletObj == null)
            {
                createBurstBullet = CreateBurstBullet();
                attackObjPoolManager.BurstBulletDequeue();
            }
            else
            {
                createBurstBullet = burstBulletObj.GetComponent<FollowerBurstBullet>();
            }

            GameObject targetObj = AddTargetObject(enemyObj);
            if (targetObj == null)
            {
                return null;
            }
            createBurstBullet.Init(enemyObj, targetObj,partyData);

            createBurstBullet.SetAttackDamageObject();
            return createBurstBullet;
        }

        /// <summary>
        /// 攻撃対象オブジェクト設定
        /// </summary>
        /// <param name="enemyObj">攻撃元オブジェクト</param>
        /// <returns>攻撃対象オブジェクト</returns>
        private GameObject AddTargetObject(GameObject enemyObj)
        {
            // A source on the enemy ship layer targets the player's ship object; a source on any
            // other layer targets the enemy manager's current TargetShipControl.
            if (enemyObj.layer == FollowerEnemyAttackManager.ENEMY_SHIP_LAYER)
            {
                return BaseSingleton<FollowerPlayerManager>.Instance.shipCtrl.shipObject;
            }

            return BaseSingleton<FollowerEnemyManager>.Instance.TargetShipControl.gameObject;
        }

        /// <summary>
        /// After damageSprite.destroyTime seconds, destroys the FollowerDamageSprite component.
        /// Unity's overloaded null check skips the Destroy if the sprite was already destroyed
        /// during the wait.
        /// </summary>
        public void ForceDestroyDamegeSprite(FollowerDamageSprite damageSprite)
        {
            this.WaitThenCallbackRoutine(damageSprite.destroyTime, () =>
            {
                if(damageSprite != null)
                {
                    Destroy(damageSprite);
                }
            });
        }

        /// <summary>
        /// Drops the pool reference and the singleton instance field when this manager is
        /// destroyed.
        /// </summary>
        private void OnDestroy()
        {
            attackObjPoolManager = null;
            instance = null;
        }

        /// <summary>プレイヤー側攻撃オブジェクトの情報</summary>
        public class FollowerPlayerAttackObj : FollowerAttackObj
        {
            /// <summary>
            /// The base Init sets ATTACK_OBJECT_LAYER, so the player layer must be assigned after
            /// it. preTargetPosition is seeded here so Update has a fallback point even if the
            /// target is gone on the first frame.
            /// </summary>
            protected override void Init(GameObject attackObj, GameObject enemyObj, GameObject targetObj , BattlePartyData partyData = null)
            {
                base.Init(attackObj, enemyObj, targetObj,partyData);
                attackObject.layer = FollowerEnemyAttackManager.PLAYER_ATTACK_OBJECT_LAYER;
                shipControl = enemyObj.GetComponent<FollowerPlayerShipControl>();
                targetControl = target.GetComponent<FollowerEnemyShipControl>();
                preTargetPosition = targetTransform.position;
                mPartyData = partyData;
            }

            /// <summary>
            /// When the shot gets within 2.5 units it resets after the hit-effect delay. Clearing
            /// IsShot stops Update from calling Ballistic again, so this branch fires only once per
            /// shot.
            /// </summary>
            protected override void Ballistic(Vector3 targetPosition)
            {
                base.Ballistic(targetPosition);

                if (targetDistance < 2.5f)
                {
                    StartCoroutine(ResetAttackObj());
                    IsShot = false;
                }
            }

            /// <summary>
            /// 攻撃オブジェクト初期位置初期定義
            /// </summary>
            /// <param name="startPosition">初期位置</param>
            /// <returns>攻撃オブジェクト情報</returns>
            public new FollowerEnemyAttackManager.FollowerPlayerAttackObj Ready(Vector3 startPosition)
            {
                // The hiding Ready narrows the return type; the cast holds because the base Ready
                // returns this.
                return (FollowerEnemyAttackManager.FollowerPlayerAttackObj)base.Ready(startPosition);
            }

            /// <summary>
            /// 攻撃オブジェクト発射
            /// </summary>
            public void Shot()
            {
                //TargetShipObjを使用していますが、FollowerEnemyShipControlの情報です
                if (target.GetComponent<FollowerShipControlBase>().IsDead())
                {
                    // The shot stays inactive when the target is dead, and IsShot stays false, so
                    // Update does nothing with it.
                    return;
                }
                attackObject.SetActive(true);
                IsShot = true;
            }

            /// <summary>
            /// Enemyダメージ処理
            /// </summary>
            private void EnemyDamageAction(long damage)
            {
                // Plays the hit effect at the target's current position, then queues an
                // EnemyDamage task with the party data, target, rush flag and damage.
                HitEffect(targetTransform.position);
               new EnemyDamage(mPartyData,target,IsRush,damage).AddTask();
            }

            /// <summary>
            /// 敵と攻撃が当たった時の処理
            /// </summary>
            /// <param name="collision"></param>
            private void OnTriggerEnter(Collider collision)
            {
                // 対象外の敵だったらreturn
                if (!collision.gameObject.name.Equals(targetControl.shipInfo.hit_obj.name))
                    return;

                // Damage is applied only for a registered player group that has no hit recorded
                // yet, so the first shot of the group to touch the target deals the damage and
                // later shots of that group only reset.
                if (attackObjPoolManager.ContainPlayerGroupID(groupID))
                {
                    if (!attackObjPoolManager.ContainHitGroupID(groupID))
                    {
                        // The damage amount is read from the attack object's name, so that name
                        // must be a decimal integer; long.Parse throws FormatException otherwise.
                        EnemyDamageAction(long.Parse(attackObject.gameObject.name));

                        attackObjPoolManager.EnemyAtkGroupHit.Add(groupID, true);
                        // 命令側とターゲット側どちらのIDのグループから当たっても対応できるように20を超えたら最初に追加したものを削除
                        if (attackObjPoolManager.EnemyAtkGroupHit.Count > FollowerEnemyAttackManager.CAMERA_LAYER)
                        {
                            if (attackObjPoolManager.EnemyAtkGroupHit.Last().Key != groupID)
                            {
                                attackObjPoolManager.EnemyAtkGroupHit.Remove(attackObjPoolManager.EnemyAtkGroupHit.First().Key);
                            }
                        }
                    }
                }

                // Every trigger hit on the intended target ends the shot, whether or not it dealt
                // damage.
                StartCoroutine(ResetAttackObj());
                IsShot = false;
            }

            /// <summary>
            /// 攻撃オブジェクトリセット(当たった時のエフェクトが表示してからオブジェクトを削除するため)
            /// </summary>
            /// <returns></returns>
            private IEnumerator ResetAttackObj()
            {
                // The 0.2-second wait lets the hit effect show before the object is pooled and
                // hidden.
                yield return new WaitForSeconds(0.2f);

                //プレイヤー側の攻撃オブジェクトをエンキューで保存
                AttackObjEnqueue();
                attackObject.SetActive(false);
            }
        }

        /// <summary>敵側攻撃オブジェクトの情報</summary>
        public class FollowerEnemyAttackObj : FollowerAttackObj
        {
            protected override void Init(GameObject attackObj, GameObject enemyObj, GameObject targetObj , BattlePartyData partyData = null)
            {
                base.Init(attackObj, enemyObj, targetObj,partyData);
                // As on the player side, this must follow base.Init, which otherwise leaves the
                // shared attack layer.
                attackObject.layer = FollowerEnemyAttackManager.ENEMY_ATTACK_OBJECT_LAYER;
                shipControl = enemyObj.GetComponent<FollowerEnemyShipControl>();
                targetControl = target.GetComponent<FollowerPlayerShipControl>();
            }

            protected override void Ballistic(Vector3 targetPosition)
            {
                base.Ballistic(targetPosition);

                // The bullet hit the player
                if (targetDistance < 1f)
                {
                    // Only the shot whose atkNo equals the group's recorded enemy attack count
                    // applies damage, so a volley deals its damage once, on its last-numbered
                    // shot.
                    if (attackObjPoolManager.ContainEnemyGroupID(groupID) &&
                        atkNo == attackObjPoolManager.GetEnemyAtkCount(groupID))
                    {
                            // ダメージ処理
                            PlayerDamageAction();
                    }

                    // Unlike player shots, enemy shots are pooled and hidden at once, with no
                    // effect delay.
                    AttackObjEnqueue();
                    attackObject.SetActive(false);
                    IsShot = false;
                }
            }

            /// <summary>
            /// 攻撃オブジェクト初期位置初期定義
            /// </summary>
            /// <param name="startPosition">初期値</param>
            /// <returns>攻撃オブジェクト情報</returns>
            public new FollowerEnemyAttackManager.FollowerEnemyAttackObj Ready(Vector3 startPosition)
            {
                return (FollowerEnemyAttackManager.FollowerEnemyAttackObj)base.Ready(startPosition);
            }

            /// <summary>
            /// 攻撃オブジェクト発射
            /// </summary>
            public void Shot()
            {
                // Both paths release the enemy's target hold and update the move manager's enemy
                // count before the death check decides anything, so the enemy is released even
                // when nothing is fired.
                FollowerEnemyShipControl fsc = (FollowerEnemyShipControl)shipControl;
                //TargetShipObjを使用していますが、FollowerPlayerShipControlの情報です
                if (target.GetComponent<FollowerShipControlBase>().IsDead())
                {
                    enemyManager.ReleaseTarget(enemy);
                    BaseSingleton<FollowerEnemyMoveManager>.Instance.UpDateEnemyCount(fsc);
                    return;
                }
                enemyManager.ReleaseTarget(enemy);
                BaseSingleton<FollowerEnemyMoveManager>.Instance.UpDateEnemyCount(fsc);
                //問題なければオブジェクトをアクティブにし、発射
                attackObject.SetActive(true);
                IsShot = true;
            }

            /// <summary>
            /// プレイヤーダメージ処理
            /// </summary>
            private void PlayerDamageAction()
            {
                // Queues a PlayerDamage task. Its callback waits 0.3 seconds and then opens a
                // continue window on the object it is given; accepting restores the player ship to
                // full HP, spawns a recovery effect and sends an HP gauge event, while declining
                // does nothing. The wait runs on the manager singleton, which stays active while
                // this shot is hidden and pooled right after the hit.
                new MissionBattle.Follower.Player.PlayerDamage(target,(FollowerEnemyShipControl)shipControl, (parent_obj) =>
                 {
                     BaseSingleton<FollowerEnemyAttackManager>.Instance.WaitThenCallbackRoutine(0.3f, () =>
                     {
                         ContinueWindow.CreateWindow((GameObject)parent_obj, () =>
                         {
                             //回復
                             FollowerPlayerShipControl tartget_wrapper = target.GetComponent<FollowerPlayerShipControl>();
                             GameObject cure_obj = Instantiate(BaseSingleton<FollowerEffectManager>.Instance.prefabRecovery);
                             cure_obj.transform.position = tartget_wrapper.transform.position;
                             tartget_wrapper.NowHP = tartget_wrapper.MaxHP;
                             new MissionBattle.UI.HPGaugeHandler(tartget_wrapper).SendEvent();
                         },
                         () =>
                         {
                         });
                     });
                 }).AddTask();

                // The impact effect plays after the damage task is queued.
                HitEffect(targetTransform.position);
            }

            /// <summary>
            /// プレイヤーと攻撃が当たった時の処理
            /// </summary>
            /// <param name="collision"></param>
            private void OnTriggerEnter(Collider collision)
            {
                // 対象外の敵だったらreturn
                if (!collision.gameObject.name.Equals(targetControl.shipInfo.hit_obj.name))
                    return;

                // Same once-per-volley rule as Ballistic, with the added condition that the source
                // is on the enemy ship layer. Whichever of the trigger or the distance check comes
                // first ends the shot, because both clear IsShot and hide the object.
                if (enemy.layer == FollowerEnemyAttackManager.ENEMY_SHIP_LAYER)
                    if (attackObjPoolManager.ContainEnemyGroupID(groupID))
                        if (atkNo == attackObjPoolManager.GetEnemyAtkCount(groupID))
                        {
                            PlayerDamageAction();
                        }

                AttackObjEnqueue();
                attackObject.SetActive(false);
                IsShot = false;
            }
        }

        /// <summary>
        /// 攻撃オブジェクト基本情報
        /// </summary>
        public class FollowerAttackObj : MonoBehaviour
        {
            /// <summary>
            /// groupID keys a volley in the pool manager's records, and atkNo is this shot's number
            /// within that volley. Both are set by the caller, not by Init.
            /// </summary>
            public int groupID;
            public int atkNo;

            protected FollowerAttackObjectPoolManager attackObjPoolManager;
            protected FollowerEnemyManager enemyManager;
            protected FollowerShipControlBase shipControl; 
            protected FollowerShipControlBase targetControl;

            public GameObject attackObject;
            protected GameObject enemy;
            protected GameObject target;
            /// <summary>
            /// Gates Update. It is set only by Shot and cleared on hit or arrival.
            /// </summary>
            protected bool IsShot;
            /// <summary>
            /// Passed to EnemyDamage; nothing in this class sets it.
            /// </summary>
            protected bool IsRush;

            /// <summary>攻撃オブジェクトのスピード</summary>
            protected float speed = 1.0f;
            /// <summary>攻撃オブジェクトのカーブ回転速度</summary>
            protected float rotation = 1.0f;
            /// <summary>攻撃オブジェクトのスピード調整</summary>
            protected float angle = 0.2f;
            /// <summary>
            /// Refreshed on every Ballistic call; both subclasses compare it with their arrival
            /// threshold right after the base movement.
            /// </summary>
            protected float targetDistance;
            protected Transform targetTransform;

            /// <summary>
            /// Control of the target ship, used by Update to stop homing once the target is dead.
            /// </summary>
            private FollowerShipControlBase fsc;
            public BattlePartyData mPartyData;

            /// <summary>
            /// Last known target position, used as the aim point once the target is destroyed or
            /// dead.
            /// </summary>
            protected Vector3 preTargetPosition;

            /// <summary>
            /// 攻撃オブジェクトの静挙動
            /// </summary>
            public virtual void Update()
            {
                // The attack is off
                if (!IsShot) return;

                // Unity's null check also catches a destroyed target transform. In that case, or
                // once the target is dead, the shot keeps flying toward the last recorded point
                // instead of the live ship.
                if (targetTransform == null || fsc.IsDead())
                {
                    Ballistic(preTargetPosition);
                }
                else
                {
                    Ballistic(targetTransform.position);

                    // Ballistic may have reached the subclass arrival code, so the transform is
                    // checked again before its position is recorded.
                    if (targetTransform != null)
                    {
                        preTargetPosition = targetTransform.position;
                    }
                }
            }

            /// <summary>
            /// 攻撃オブジェクトの挙動
            /// </summary>
            protected virtual void Ballistic(Vector3 targetPosition)
            {
                // The speed multiplier grows with distance and never drops below 1. At 300 units
                // it is 3; at 50 units, 0.5 is clamped up to 1. At 60 fps deltaTime*100 is about
                // 1.67, so with speed 1 and a multiplier of 3 the shot moves about 5 units per
                // frame.
                targetDistance = Vector3.Distance(transform.position, targetPosition);
                float plus_speed = targetDistance * 0.01f;
                plus_speed = plus_speed < 1f ? 1f : plus_speed;
                // The aim point is offset 2 units along Vector3.back. The Slerp factor is
                // angle*deltaTime*100, about 0.33 at 60 fps; once deltaTime reaches 0.05 it is 1
                // or more, and Slerp clamps it, so the shot turns fully toward the aim point in a
                // single frame.
                transform.rotation = Quaternion.Slerp(transform.rotation,
                                                      Quaternion.LookRotation(targetPosition + Vector3.back * 2.0f - transform.position),
                                                      angle * (Time.deltaTime * 100.0f));

                // Movement follows transform.forward after the turn, so the heading set by Ready
                // and by Slerp decides the path.
                transform.position = transform.position + transform.forward * speed * plus_speed * ((Time.deltaTime * 100.0f));
            }

            /// <summary>
            /// 攻撃オブジェクトの初期化
            /// </summary>
            /// <param name="attackObj"></param>
            /// <param name="enemyObj"></param>
            /// <param name="targetObj"></param>
            protected virtual void Init(GameObject attackObj, GameObject enemyObj, GameObject targetObj , BattlePartyData partyData = null)
            {
                // Every projectile looks up the pool through the manager singleton, so the
                // manager's Init must have run first.
                attackObjPoolManager = BaseSingleton<FollowerEnemyAttackManager>.Instance.GetAttackObjPool();
                enemyManager = BaseSingleton<FollowerEnemyManager>.Instance;

                enemy = enemyObj;
                target = targetObj;
                fsc = target.GetComponent<FollowerShipControlBase>();

                targetTransform = target.transform;
                attackObject = attackObj;
                // Every projectile starts on the shared attack layer; each subclass Init then
                // moves it to its own side's layer.
                attackObject.layer = FollowerEnemyAttackManager.ATTACK_OBJECT_LAYER;

            }

            /// <summary>
            /// 攻撃オブジェクトの発生位置、角度設定
            /// </summary>
            /// <param name="startPosition"></param>
            /// <returns></returns>
            protected virtual FollowerAttackObj Ready(Vector3 startPosition)
            {
                // Requires shipControl, which only the subclass Init sets. FromToRotation turns
                // local down toward the direction from the source ship's hit object out to the
                // start point; for a start point directly above the ship, local down points up.
                attackObject.transform.position = startPosition;
                Vector3 dis = startPosition - shipControl.shipInfo.hit_obj.transform.position;
                transform.rotation = Quaternion.FromToRotation(Vector3.down, dis);
                return this;
            }

            /// <summary>
            /// オブジェクト削除
            /// </summary>
            private void Destory()
            {
                IsShot = false;

                foreach (Transform child in attackObject.transform)
                {
                    if (!child.name.Equals("AttackObj"))
                    {
                        Destroy(child.gameObject);
                    }
                }
            }

            /// <summary>
            /// Shakes the target with the position and angle tables from its control, then plays
            /// the impact fire effect at the given point.
            /// </summary>
            protected virtual void HitEffect(Vector3 point)
            {
                iTween.ShakePosition(target, targetControl.pos_table);
                iTween.ShakeRotation(target, targetControl.angle_table);
                BaseSingleton<FollowerEffectManager>.Instance.PlayImpactFire(point);   
            }

            /// <summary>
            /// Empty in the base class, so a projectile returns to its pool only if its subclass
            /// overrides this.
            /// </summary>
            protected virtual void AttackObjEnqueue()
            {}

            /// <summary>
            /// 攻撃オブジェクト待機状態へ
            /// </summary>
            public virtual void SetAttackDamageObject()
            {
                // Must run after Init, because it reads the source ship's FollowerBattleShipInfo;
                // if the source lacks that component, GetComponent returns null and reading attack
                // throws.
                FollowerBattleShipInfo enemyShipInfo = enemy.GetComponent<FollowerBattleShipInfo>();
                long atk = enemyShipInfo.attack;

                AttackDamageObject attackObj = new AttackDamageObject(atk, enemy, target);

                AttackDamageManager.Instance.AddAttackDamageObject(attackObj);
            }

            /// <summary>
            /// A null array is skipped. For each object, collisions between the attack object's
            /// collider and every collider under that object are ignored, but only when this
            /// GameObject itself has a Collider.
            /// </summary>
            public void SetIgnoreObj(GameObject[] ignoreObject)
            {
                if (ignoreObject != null)
                {
                    foreach (GameObject newIgnoreObj in ignoreObject)
                    {
                        if (gameObject.GetComponent<Collider>() != null)
                        {
                            Collider[] ignoreObjectCollider = newIgnoreObj.GetComponentsInChildren<Collider>();
                            foreach (Collider collider in ignoreObjectCollider)
                            {
                                Physics.IgnoreCollision(attackObject.GetComponent<Collider>(), collider);
                            }
                        }
                    }
                }
            }
        }
    }
}
