/*
 * Base component for projectiles: it assigns each one a physics layer by owner and sets which
 * layers and colliders ignore each other. Subclasses call Init with an index, type and id. Init
 * picks the layer from the index and stops the object's collider from hitting the colliders under
 * the given objects. IgnoreCollisionLayer is a static setup that turns off whole layer pairs, and
 * per its comment the game calls it first.
 */
using UnityEngine;

public class AttackObject : MonoBehaviour 
{
	/// <summary>
	/// These are Unity layer indices, which IgnoreLayerCollision and GameObject.layer accept only
	/// in the range 0 to 31.
	/// </summary>
	public const int ATTACK_OBJECT_LAYER = 30;
	public const int CAMERA_LAYER = 20;
	public const int ENEMY_OBSTACLE_OBJECT_LAYER = 21;
	public const int ENEMY_OBSTACLE_RIFLE_LAYER = 22;
	public const int PLAYER_ATTACK_OBJECT_LAYER = 25;
	public const int ENEMY_ATTACK_OBJECT_LAYER = 26;
	public const int PLAYER_SHIP_LAYER = 27;
	public const int ENEMY_SHIP_LAYER = 28;
	public enum TYPE 
	{
		BULLET_NORMAL,
		BULLET_RED,
		BULLET_BLUE,
		BULLET_GREEN,
		MISSILE_NORMAL,
		MISSILE_FIRE,
		MISSILE_ICE,
		MISSILE_THUNDER,
		MISSILE_HOMING,
		MAX,
	}
	
	/// <summary>
	/// These three values are set only by Init; before that they read as BULLET_NORMAL, 0 and 0.
	/// </summary>
	protected TYPE type; /*ATTACK_OBJECT_TYPE*/
	protected int index; /*Masterインデックス番号*/
	protected int ado_id;

	//数値の受け渡しを行う際の関数
	public TYPE Type
	{
		get{return type;}
	}
	public int Index
	{
		get{ return index;}
	}
	public int AdoID
	{
		get{ return ado_id;}
	}
	
	public virtual void Awake() {
	}

	//数値の受け渡しを行う際の関数
	protected void Init(int _index, TYPE _type,GameObject[] ignore_object,int ado_id)
	{
		index = _index;
		type = _type;
		this.ado_id = ado_id;
		this.gameObject.layer = ATTACK_OBJECT_LAYER;
		Physics.IgnoreLayerCollision( ATTACK_OBJECT_LAYER, ATTACK_OBJECT_LAYER);
		// The index picks the final layer: 0 gives the player attack layer 25, 1 gives obstacle
		// layer 21, 2 gives rifle obstacle layer 22, and any other value, negatives included,
		// gives enemy attack layer 26.
		switch(index)
		{
		case 0:this.gameObject.layer = PLAYER_ATTACK_OBJECT_LAYER;break;
		case 1:this.gameObject.layer = ENEMY_OBSTACLE_OBJECT_LAYER;break;
		case 2:this.gameObject.layer = ENEMY_OBSTACLE_RIFLE_LAYER;break;
		default:this.gameObject.layer = ENEMY_ATTACK_OBJECT_LAYER;break;
		}
		Collider collider = this.gameObject.GetComponent<Collider>();	
		/*当たり判定付きの攻撃オブジェクトかどうか*/
		if (null != ignore_object && null != collider && collider.enabled == true) {
			foreach (GameObject go in ignore_object)
			{
				Collider[] cols = go.GetComponentsInChildren<Collider> ();
				foreach (Collider col in cols) {
					if( col.enabled != true ) continue;
					Physics.IgnoreCollision (this.gameObject.GetComponent<Collider>(), col);
				}
			}
		}
	}

	//ゲーム側で始めに呼び出される関数
	static public void IgnoreCollisionLayer()
	{
		// 攻撃オブジェクト同士は当たり判定しない
		Physics.IgnoreLayerCollision(PLAYER_ATTACK_OBJECT_LAYER, PLAYER_ATTACK_OBJECT_LAYER);
		Physics.IgnoreLayerCollision(ENEMY_ATTACK_OBJECT_LAYER, ENEMY_ATTACK_OBJECT_LAYER);
		Physics.IgnoreLayerCollision(ENEMY_OBSTACLE_OBJECT_LAYER, ENEMY_OBSTACLE_OBJECT_LAYER);
		Physics.IgnoreLayerCollision(ENEMY_OBSTACLE_RIFLE_LAYER, ENEMY_OBSTACLE_RIFLE_LAYER);
		Physics.IgnoreLayerCollision(PLAYER_ATTACK_OBJECT_LAYER, ENEMY_ATTACK_OBJECT_LAYER);
		Physics.IgnoreLayerCollision(PLAYER_ATTACK_OBJECT_LAYER, ENEMY_OBSTACLE_OBJECT_LAYER);
		Physics.IgnoreLayerCollision(PLAYER_ATTACK_OBJECT_LAYER, ENEMY_OBSTACLE_RIFLE_LAYER);
		Physics.IgnoreLayerCollision(ENEMY_ATTACK_OBJECT_LAYER, ENEMY_OBSTACLE_OBJECT_LAYER);
		Physics.IgnoreLayerCollision(ENEMY_OBSTACLE_RIFLE_LAYER, ENEMY_OBSTACLE_OBJECT_LAYER);
		
		// 座金オブジェクト同士は当たり判定しない
		Physics.IgnoreLayerCollision(PLAYER_ATTACK_OBJECT_LAYER, PLAYER_SHIP_LAYER);
		Physics.IgnoreLayerCollision(ENEMY_ATTACK_OBJECT_LAYER, ENEMY_SHIP_LAYER);
		Physics.IgnoreLayerCollision(ENEMY_OBSTACLE_OBJECT_LAYER, ENEMY_SHIP_LAYER);
		Physics.IgnoreLayerCollision(ENEMY_OBSTACLE_RIFLE_LAYER, ENEMY_SHIP_LAYER);
		Physics.IgnoreLayerCollision(ENEMY_SHIP_LAYER, ENEMY_SHIP_LAYER);
		Physics.IgnoreLayerCollision(PLAYER_SHIP_LAYER, ENEMY_SHIP_LAYER);
		
		// The camera layer ignores ships and all attack objects, and the obstacle layer also
		// passes through the player ship layer.
		Physics.IgnoreLayerCollision(CAMERA_LAYER, PLAYER_SHIP_LAYER);
		Physics.IgnoreLayerCollision(CAMERA_LAYER, ENEMY_SHIP_LAYER);
		Physics.IgnoreLayerCollision(CAMERA_LAYER, PLAYER_ATTACK_OBJECT_LAYER);
		Physics.IgnoreLayerCollision(CAMERA_LAYER, ENEMY_ATTACK_OBJECT_LAYER);
		Physics.IgnoreLayerCollision(ENEMY_OBSTACLE_OBJECT_LAYER, PLAYER_SHIP_LAYER);
    }

	public virtual void Start() 
    {
    }

	public virtual void Update() {
	}
	
}
