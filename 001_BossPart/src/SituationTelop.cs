using UnityEngine;

/// <summary>
/// Result banner with the character icon, name and speech. It destroys both the banner and itself
/// once its animation stops.
/// </summary>
public class SituationTelop : MonoBehaviour
{
    Animation anim;
    void Awake()
    {
    }

	public void Init( int index, GameObject parent, int chara_id, string player_name, string speech )
	{
		GameObject gameObject = null;
		string path;
		if ( index == 0 ) {
			path = "Prefabs/SpriteAnimation/gvg_kill_catin00";
		}
		else {
			path = "Prefabs/SpriteAnimation/gvg_kill_catin01";
		}
		gameObject = ResourceLoader.Load<GameObject>( path, false, false );
		GameObject gameObject2 = UnityEngine.Object.Instantiate( gameObject );
		this.anim = gameObject2.GetComponent<Animation>();
		gameObject = null;
		gameObject2.transform.parent = parent.transform;
		// This sets the world position, not the local one, so the banner's place does not depend
		// on where the parent sits.
		gameObject2.transform.position = Vector3.zero;
		gameObject2.transform.localScale = Vector3.one;
		GameObject gameObject3 = gameObject2.transform.Find( "chara" ).gameObject;
		UITexture component = gameObject3.GetComponent<UITexture>();
		Texture mainTexture = ResourceLoader.Load<Texture>( AssetBundlePath.GetCharacterTexturePath( AssetBundlePath.CharacterTextureType.Icon, chara_id ), true, false );
		component.mainTexture = mainTexture;
		GameObject gameObject4 = gameObject2.transform.Find( "name_user" ).gameObject;
		UILabel component2 = gameObject4.GetComponent<UILabel>();
		component2.text = player_name;
		GameObject gameObject5 = gameObject2.transform.Find( "text_kill_report" ).gameObject;
		UILabel component3 = gameObject5.GetComponent<UILabel>();
		component3.text = speech;
	}

	private void Start()
	{
	}

    private void Update()
    {
        if (anim != null && !anim.isPlaying)
        {
            Object.Destroy(anim.gameObject);
            Object.Destroy(this);
        }
    }
}
