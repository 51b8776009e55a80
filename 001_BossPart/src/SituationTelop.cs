/*
 * Shows a cut-in telop for one side and removes it once its animation stops. Init loads the side's
 * prefab, parents it under parent and fills in the character icon, player name and speech. Update
 * then polls the animation and destroys both the telop object and this component when it stops
 * playing.
 */
using UnityEngine;

public class SituationTelop : MonoBehaviour
{
    Animation anim;
    void Awake()
    {
    }

	public void Init( int index, GameObject parent, int chara_id, string player_name, string speech )
	{
		GameObject prefab = null;
		string path;
		if ( index == 0 ) {
			path = "Prefabs/SpriteAnimation/gvg_kill_catin00";
		}
		else {
			path = "Prefabs/SpriteAnimation/gvg_kill_catin01";
		}
		// index 0 uses the first prefab path, any other value the second.
		prefab = ResourceLoader.Load<GameObject>( path, false, false );
		GameObject telop = UnityEngine.Object.Instantiate( prefab );
		this.anim = telop.GetComponent<Animation>();
		prefab = null;
		telop.transform.parent = parent.transform;
		telop.transform.position = Vector3.zero;
		telop.transform.localScale = Vector3.one;
		GameObject charaObject = telop.transform.Find( "chara" ).gameObject;
		UITexture charaTexture = charaObject.GetComponent<UITexture>();
		Texture mainTexture = ResourceLoader.Load<Texture>( AssetBundlePath.GetCharacterTexturePath( AssetBundlePath.CharacterTextureType.Icon, chara_id ), true, false );
		charaTexture.mainTexture = mainTexture;
		GameObject nameObject = telop.transform.Find( "name_user" ).gameObject;
		UILabel nameLabel = nameObject.GetComponent<UILabel>();
		nameLabel.text = player_name;
		GameObject reportObject = telop.transform.Find( "text_kill_report" ).gameObject;
		UILabel reportLabel = reportObject.GetComponent<UILabel>();
		reportLabel.text = speech;
	}

	private void Start()
	{
	}

    private void Update()
    {
        // Before Init runs, anim is null, so nothing is destroyed.
        if (anim != null && !anim.isPlaying)
        {
            Object.Destroy(anim.gameObject);
            Object.Destroy(this);
        }
    }
}
