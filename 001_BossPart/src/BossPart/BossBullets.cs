/*
 * Three boss bullet components that differ mainly in the effects they show. Each Init attaches a
 * looping effect prefab as a child of the bullet, passes its attack type and targeting data to the
 * base Init, and lightens any Rigidbody to mass 0.1. On impact, PlayImpactEffect spawns a hit
 * effect at the contact point under the effect manager's effect_object and destroys it after 5
 * seconds. Init must run before any impact, because it is where the green and red bullets fetch
 * the effect manager.
 */
using UnityEngine;


namespace BossPart {
	//---	---	---	---	---	---	---	---	---	---	---	---	---	---	---	---	---	---	---	---	---
	//青弾
	public class BossBlueBullet : BossTargetBulletBase{
		private BossEffectManager	m_EffectMng;
		private string				effect_id;



		public void Init( int _index, GameObject[] ignore_object, int ship_id, Element.ELEMENT target_color, int ado_id ,string effect_id = null){
			this.effect_id = effect_id;

			m_EffectMng = BossEffectManager.Instance;
			GameObject eff_object = null;

			// Ids "b1003" and "b1005" load their loop prefab by name. Any other id, including
			// null, uses the preloaded default loop.
			switch ( effect_id ) {
				case "b1003":{
					eff_object = m_EffectMng.LoadEffectPrefab( "skill_c_ba09loop" );
				}break;
				case "b1005":{
					eff_object = m_EffectMng.LoadEffectPrefab( "skill_c_ba10loop" );
				}break;
				default:{
					eff_object = m_EffectMng.prf_skill_c_ba01loop;
				}break;
			}
			// Parenting under the bullet makes the effect move with it and be destroyed along with
			// it.
			GameObject eff = (GameObject)Object.Instantiate( eff_object );
			eff_object = null;

			eff.transform.parent = base.gameObject.transform;

			Init(_index, AttackObject.TYPE.BULLET_BLUE, ignore_object, ship_id, target_color, ado_id);

			Rigidbody r = base.gameObject.GetComponent<Rigidbody>();
			if( r != null ) { r.mass = 0.1f; }
		}

		public override void Start(){
			base.Start();
			m_EffectMng = BossEffectManager.Instance;

			Rigidbody rigidbody = base.gameObject.GetComponent<Rigidbody>();
			if( rigidbody != null ) {
				// Unity names the instantiated default loop with a "(Clone)" suffix, so this path
				// only finds the ice block when the default effect was attached. The block is then
				// turned to face along the current velocity.
				Transform t = base.gameObject.transform.Find( "skill_c_ba01loop(Clone)/ice_block" );
				if( t ) {
					t.LookAt( base.gameObject.transform.position + rigidbody.velocity );
				}
			}
		}
	
		public override void Update(){
			base.Update();
		}

		protected override void PlayImpactEffect( Vector3 point )
		{
			GameObject imapct_object = null;

			GameObject effObject = null;

			// Picks the hit prefab with the same id rule as Init, so a bullet's hit effect matches
			// its loop effect.
			switch ( effect_id ) {
				case "b1003":{
					effObject = m_EffectMng.LoadEffectPrefab( "skill_c_ba09hit" );
				}break;
				case "b1005":{
					effObject = m_EffectMng.LoadEffectPrefab( "skill_c_ba10hit" );
				}break;
				default:{
					effObject = m_EffectMng.prf_skill_c_ba01hit;
				}break;
			}
			imapct_object = (GameObject)Object.Instantiate( effObject );

			imapct_object.transform.position = point;
			// Parenting to the shared effect object rather than the bullet keeps the hit effect
			// alive after the bullet is gone. The 5 second Destroy then removes it.
			imapct_object.transform.parent = m_EffectMng.effect_object.transform;
			GameObject.Destroy(imapct_object, 5.0f);
			effObject = null;
		}

		protected override void OnCollisionEnter(Collision collision)
		{

			base.OnCollisionEnter(collision);

		}
	}

	//---	---	---	---	---	---	---	---	---	---	---	---	---	---	---	---	---	---	---	---	---
	//緑弾
	public class BossGreenBullet : BossTargetBulletBase{
		private BossEffectManager	m_EffectMng;

		public void Init( int _index, GameObject[] ignore_object, int ship_id, Element.ELEMENT target_color, int ado_id ,string effect_id = null){
			m_EffectMng = BossEffectManager.Instance;

			GameObject eff_object = null;
			// The green bullet ignores effect_id and always uses its own preloaded loop.
			eff_object = m_EffectMng.prf_skill_c_ga01loop;
			
			GameObject eff = (GameObject)Object.Instantiate( eff_object );
			eff_object = null;

			eff.transform.parent = base.gameObject.transform;

			Init(_index, AttackObject.TYPE.BULLET_BLUE, ignore_object, ship_id, target_color, ado_id);

			Rigidbody r = base.gameObject.GetComponent<Rigidbody>();
			if( r != null ) { r.mass = 0.1f; }
		}

		public override void Start(){
			base.Start();
		}
	
		public override void Update(){
			base.Update();
		}

		protected override void PlayImpactEffect( Vector3 point )
		{
			GameObject imapct_object = null;

			GameObject effObject = null;
			// Uses the manager cached in Init, since Start here does not set it.
			effObject = m_EffectMng.prf_skill_c_ga01hit;
			imapct_object = (GameObject)Object.Instantiate( effObject );

			effObject = null;

			imapct_object.transform.position = point;
			imapct_object.transform.parent = BossEffectManager.Instance.effect_object.transform;
			GameObject.Destroy(imapct_object, 5.0f);
		}

		protected override void OnCollisionEnter(Collision collision)
		{

			base.OnCollisionEnter(collision);

		}
		void OnCollisionStay(Collision collision)
		{
		}
		void OnCollisionExit(Collision collision)
		{
		}
	}

	//---	---	---	---	---	---	---	---	---	---	---	---	---	---	---	---	---	---	---	---	---
	//赤弾
	public class BossRedBullet : BossTargetBulletBase{
		private BossEffectManager	m_EffectMng;
		private string				effect_id;

		public void Init( int _index, GameObject[] ignore_object, int ship_id, Element.ELEMENT target_color, int ado_id ,string effect_id = null){
			m_EffectMng = BossEffectManager.Instance;

			GameObject eff_object = null;
			// Like the green bullet, the red one ignores effect_id and uses its own preloaded loop
			// and hit prefabs.
			eff_object = m_EffectMng.prf_skill_c_ra01loop;
			
			GameObject eff = (GameObject)Object.Instantiate( eff_object );
			eff_object = null;

			eff.transform.parent = base.gameObject.transform;

			Init(_index, AttackObject.TYPE.BULLET_RED, ignore_object, ship_id, target_color, ado_id);

			Rigidbody r = base.gameObject.GetComponent<Rigidbody>();
			if( r != null ) { r.mass = 0.1f; }
		}

		public override void Start(){
			base.Start();
		}
	
		public override void Update(){
			base.Update();
		}

		protected override void PlayImpactEffect( Vector3 point )
		{
			GameObject imapct_object = null;

			GameObject effObject = null;
			effObject = m_EffectMng.prf_skill_c_ra01hit;

			imapct_object = (GameObject)Object.Instantiate( effObject );

			effObject = null;

			imapct_object.transform.position = point;
			imapct_object.transform.parent = BossEffectManager.Instance.effect_object.transform;
			GameObject.Destroy(imapct_object, 5.0f);
		}

		protected override void OnCollisionEnter(Collision collision)
		{

			base.OnCollisionEnter(collision);

		}
	}
}
