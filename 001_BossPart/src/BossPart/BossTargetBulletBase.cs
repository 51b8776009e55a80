/*
 * Base behaviour for boss-battle bullets. Init records the shooter index, type, ship id, element
 * and attack-damage id, and sets the flag that lets Update run. Start caches the battle manager
 * singletons and the launch velocity. Each Update checks whether the bullet has left the camera
 * view or been hit. CheckMyShipDamage then resolves the attached attack-damage record and applies
 * damage unless a jammer child absorbed it, after which the bullet unregisters from the touch and
 * attack managers and destroys its GameObject. OnCollisionEnter flags hits and passes the impact
 * point to the PlayImpactEffect hook.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BossPart
{
    public abstract class BossTargetBulletBase : AttackObject
    {
        public static Color target_fire_color = new Color(0.95686275f, 0.08235294f, 0.08235294f, 1.0f);
        public static Color target_wind_color = new Color(0.10980392f, 0.67058825f, 0.0f, 1.0f);
        public static Color target_water_color = new Color(0.0f, 0.3019608f, 1.0f, 1.0f);
        /// <summary>
        /// Built from Color32 with alpha 0, so this color is fully transparent.
        /// </summary>
        public static Color target_black_color = new Color32(0, 0, 0, 0);

        private const int SHOT_TYPE_BULLET = 0;
        private const int SHOT_TYPE_RIFLE = 1;

        public bool isUpdateStop;

        protected Element.ELEMENT target_color;

        // Member
        protected bool	is_destroy;
        public int		ship_id;
        private bool	is_init;
        private bool	is_hit;
        private bool	is_mark_on;
        /// <summary>
        /// Velocity captured in Start. For BULLET_NORMAL bullets, Update resets the rigidbody's
        /// velocity from it every frame.
        /// </summary>
        private Vector3 init_vel;

        public BossTargetMark target_mark;
        private SphereCollider m_pSphereCollider;

        protected BossQuestCameraManager	m_pQuestCameraMng;
        protected BossAttackObjectManager	m_pAtkObjMng;
        protected BossEffectManager			m_pEffectMng;
        protected SoundManager				m_pSoundMng;
        protected AttackDamageManager		m_pAtkDmgMng;
        protected BossQuestBattleManager	m_pBattleMng;
        protected BossTouchManager			m_pTouchMng;

        public Element.ELEMENT TargetColor {
            get { return target_color;}
            set { target_color = value;}
        }

        /// <summary>
        /// Calls the base Init first, then sets is_init, which gates Update and OnCollisionEnter.
        /// Calling it again clears is_hit.
        /// </summary>
        protected void Init (int _index, AttackObject.TYPE _type, GameObject[] ignore_object, int ship_id, Element.ELEMENT target_color, int ado_id) {
            Init (_index, _type, ignore_object, ado_id);
            is_hit = false;
            is_init = true;
            this.ship_id = ship_id;
            this.target_color = target_color;
        }

        public override void Awake ()
        {
            base.Awake ();

            is_destroy = false;
        }

        protected bool IsInit () {
            return is_init;
        }

        protected bool IsHit () {
            return is_hit;
        }

        /// <summary>
        /// Looks up the SphereCollider once and caches it; on an object without one, the call does
        /// nothing.
        /// </summary>
        public virtual void SetColliderEnable (bool flag) {
            if (m_pSphereCollider == null) {
                m_pSphereCollider = this.gameObject.GetComponent<SphereCollider> ();
            }

            if (m_pSphereCollider != null) {
                m_pSphereCollider.enabled = flag;
            }
        }

        protected void SetHit () {
            is_hit = true;
        }

        public override void Start ()
        {
            base.Start ();

            m_pQuestCameraMng	= BossQuestCameraManager.Instance;
            m_pAtkObjMng		= BossAttackObjectManager.Instance;
            m_pEffectMng		= BossEffectManager.Instance;
            m_pAtkDmgMng		= AttackDamageManager.Instance;
            m_pBattleMng		= BossQuestBattleManager.Instance;
            m_pTouchMng			= BossTouchManager.Instance;

            // Read in Start, so whatever velocity is set before the first frame becomes the
            // reference.
            init_vel = this.GetComponent<Rigidbody> ().velocity;
        }

        public override void Update ()
        {
            // Before Init nothing runs, base.Update included.
            if (!is_init) {
                return;
            }

            base.Update ();

            // 敵ロックオンポイント
            Vector3 enemy_pos = this.gameObject.transform.position;
            enemy_pos.y += 0.325f;

            // The z component is the distance in front of the camera; a negative value means the
            // bullet is behind it.
            Vector3 my_screen_pos = m_pQuestCameraMng.WorldToScreenPoint(this.gameObject.transform.position, true);

            // Runs every frame, but acts only when the bullet is outside the viewport or less than
            // 1 unit in front of the camera; in that case it destroys the bullet.
            CheckMyShipDamage(false);

            // 後ろに行き過ぎたら削除
            if (my_screen_pos.z < -5.0f) {
                // A bullet more than 5 units behind the camera is destroyed on this frame.
                is_destroy = true;
            }

            if (is_destroy) {
                DestroyBullet ();
            }

            // Velocity is overwritten every frame, so physics forces cannot change a BULLET_NORMAL
            // bullet's motion. While is_mark_on is false, the bullet moves at four times its
            // launch velocity.
            if (this.type == TYPE.BULLET_NORMAL) {
                if (!is_mark_on) {
                    this.GetComponent<Rigidbody>().velocity = init_vel*4;
                } else {
                    this.GetComponent<Rigidbody>().velocity = init_vel;
                }
            }

            // A hit forces the damage check even inside the viewport. is_init is cleared so that
            // later frames return early.
            if (is_hit) {
                CheckMyShipDamage (true);
                m_pAtkObjMng.Remove (this.gameObject);
                Destroy (this.gameObject);
                is_init = false;
            }
        }

        /// <summary>
        /// Only sets a flag; the object is removed on its next Update.
        /// </summary>
        public virtual void Destroy ()
        {
            is_destroy = true;
        }

        /// <summary>
        /// Unlinks from the touch manager and removes itself from the attack object manager before
        /// destroying, so neither keeps the object listed.
        /// </summary>
        private void DestroyBullet () {

            //NGUI撃墜バグ対策
            m_pTouchMng.Unlink( this.gameObject );
            m_pAtkObjMng.Remove (this.gameObject);

            MonoBehaviour.Destroy (this.gameObject);
        }

        private void CheckMyShipDamage( bool is_force_hit ) {
            // Bullets with index 0 never check or apply damage here.
            if (index == 0) {
                return;
            }

            Camera cam = m_pQuestCameraMng.cam_main;
            // Viewport x and y run from 0 to 1 across the visible screen; z is the distance in
            // front of the camera.
            Vector3 enemy_pos = cam.WorldToViewportPoint (this.gameObject.transform.position);

            bool collision = is_force_hit;
            // Example: viewport (0.5, 1.2, 8) lies above the screen, so the bullet counts as
            // arrived even without a forced hit.
            if( enemy_pos.x < 0.0f || enemy_pos.x > 1.0f || enemy_pos.y < 0.0f || enemy_pos.y > 1.0f || enemy_pos.z < 1.0f ) {
                collision = true;
            }

            // Index 3 during a fever-gauge burst returns before any effect, damage or destruction.
            if( index == 3 && BossFeverGauge.Instance.IsBurst() ) {
                return;
            }

            if (collision) {

                // ジャマー貫通確認
                Transform jammerTransform = this.gameObject.transform.FindChild("jammer_loop(Clone)");
                // A jammer child makes a hit effect appear at the bullet, removed after its
                // particle lifetime, together with a sound.
                if (jammerTransform) {
                    GameObject jammerHit = m_pAtkObjMng.prf_jammer_hit;
                    GameObject jammerHitEffect = MonoBehaviour.Instantiate(jammerHit) as GameObject;
                    jammerHitEffect.transform.position = this.gameObject.transform.position;
                    float lifetime = m_pEffectMng.GetParticleLifeTime(jammerHitEffect);
                    Destroy(jammerHitEffect, lifetime);
                    //バリアに当たる音
                    SoundManager.PlaySound("se_1036", true);
                }

                // 一応モンターだったら攻撃しない
                if (this.GetComponent<Collider>().enabled)
                {
                    AttackDamageObject ado = m_pAtkDmgMng.SearchAttackDamageObject(ado_id);
                    if (ado != null) {
                        BossEnemyShipControl enemy_ship = ado.src.GetComponent<BossEnemyShipControl> ();

                        // ジャマー被弾してない場合場合はダメージ判定を入れる
                        if (jammerTransform == null)
                        {
                            // Damage goes to side 0 when the source ship is a boss, otherwise to
                            // side 1. During a burst, side 1 takes no damage and the bullet is
                            // removed at once.
                            int target_index = enemy_ship.IsBoss? 0 :1;
                            if (BossFeverGauge.Instance.IsBurst() && target_index == 1) {
                                m_pAtkDmgMng.DeleteAttackDamageObject (ado_id);
                                DestroyBullet ();
                                return;
                            }
                            m_pBattleMng.ApplyDamage( target_index, enemy_ship.enemy_ship_info.element, ado.damage );
                        }

                        // The record is deleted whether or not damage was applied.
                        m_pAtkDmgMng.DeleteAttackDamageObject (ado_id);

                        // ターゲット再設定
                        if(jammerTransform) {
                            // With more than one linked mark, a break animation plays at the last
                            // linked mark's position on the HUD panel and is destroyed after its
                            // clip length.
                            if( m_pTouchMng.GetLinkNum() > 1 ) {
                                List<GameObject> obj_list = m_pTouchMng.ObjList;
                                GameObject last_mark_obj = obj_list[obj_list.Count - 1];
                                BossTargetMark mark = last_mark_obj.GetComponent<BossTargetMark>();

                                Vector3 kill_lockon_pos = mark.target_mark.transform.localPosition;
                                GameObject kill_lockon_effect = MonoBehaviour.Instantiate(m_pEffectMng.prf_target_break)as GameObject;
                                kill_lockon_effect.transform.parent = BossHudManager.Instance.panel.transform;
                                kill_lockon_effect.transform.localScale = Vector3.one;
                                kill_lockon_effect.transform.localPosition = kill_lockon_pos;
                                
                                Animation anim = kill_lockon_effect.GetComponent<Animation>();
                                float lt = anim["target_break"].length;
                                Destroy(kill_lockon_effect, lt );
                            }
                            m_pTouchMng.Unlink(null);
                        }
                    }

                    this.GetComponent<Collider>().enabled = false;
                }

                // Whenever collision holds, the bullet is destroyed, even if its collider was
                // already disabled.
                DestroyBullet ();
            }
        }

        /// <summary>
        /// Unity calls this when no camera renders the bullet any longer. The damage check runs
        /// before the bullet is destroyed.
        /// </summary>
        void OnBecameInvisible() {
            // カメラが画面に写っていないとき
            CheckMyShipDamage (false);
            DestroyBullet ();
        }

        void OnClick() {
        }

        /// <summary>
        /// Ignored until Init. After that, any collision sets is_hit, which the next Update
        /// resolves.
        /// </summary>
        protected virtual void OnCollisionEnter(Collision collision)
        {
            if (!IsInit ()) {
                return;
            }

            is_hit = true;

            if (collision.contacts.Length > 0) {
                ContactPoint contact = collision.contacts [0];
                Vector3 point = contact.point;

                // 目標地点を着弾場所にする
                Ray ray = new Ray();
                // The ray starts 10 units outside the surface along the contact normal and points
                // back into it. A Raycast against the struck collider then returns a point on its
                // surface within 10 units.
                ray.direction = contact.normal * -1.0f;
                ray.origin = contact.point + contact.normal * 10.0f;

                RaycastHit raycastHit;
                if (collision.collider.Raycast (ray, out raycastHit, 10.0f))
                {
                    point = raycastHit.point;
                }

                BossEnemyShipControl enemy_ship_control = collision.gameObject.GetComponent<BossEnemyShipControl>();
                // The effect and sound play only when the struck object has BossEnemyShipControl.
                if ((enemy_ship_control != null))
                {
                    PlayImpactEffect (point);
                    SoundManager.Play3DSound("se_1008", point, true);
                }
            }
        }

        /// <summary>
        /// Empty hook that subclasses override to show effects at the impact point.
        /// </summary>
        protected virtual void PlayImpactEffect (Vector3 point)
        {

        }

        /// <summary>
        /// Returns Element.ELEMENT.MAX with a 60% chance, otherwise a uniform pick among the values
        /// 0 to 6. Example: a first roll of 0 to 5 returns MAX; a first roll of 7 followed by a
        /// second roll of 3 returns (ELEMENT)3.
        /// </summary>
        public static Element.ELEMENT GetRandomColor()
        {
            int rand_value = UnityEngine.Random.Range(0, 10);
            if (rand_value < 6) {
                // 白が出やすいように確率を変更
                return Element.ELEMENT.MAX;
            }

            // Integer Random.Range excludes its upper bound, so this yields 0 to 6.
            rand_value = UnityEngine.Random.Range(0, 7);

            return (Element.ELEMENT)rand_value;
        }

        public virtual void OnDestroy ()
        {
        }

        /// <summary>
        /// target_mark must be assigned before this is called.
        /// </summary>
        public virtual void MarkTouchDisable()
        {
            target_mark.SetTapEnable(false);
        }
    }
}
