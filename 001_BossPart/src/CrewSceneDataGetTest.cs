/*
 * Waits at the end of each frame until the master data reports that loading is complete. It then
 * logs the master list counts, a dump of the user data, each crew member's name and quest skill,
 * and each ship's attack correction and passive skills. Last, it calls ChangeTUserChar on ship
 * 1001 with ship 1002 and logs the user data again, so the two dumps can be compared.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CrewSceneDataGetTest : MonoBehaviour
{
    public TextAsset text;
    float times;

	// Use this for initialization
	void Start () {
		StartCoroutine(Check());
	}

	// Update is called once per frame
	void Update()
	{}

    IEnumerator Check()
    {
		// The loop keeps the lists below from being read before they are filled.
		while(!MasterDataManager.Instance.LoadComplete) 
		{
			yield return new WaitForEndOfFrame();
		}
        
       Debug.Log("crew_count:"+MasterDataManager.Instance.MCharList.Count);
		Debug.Log("ship_count:"+MasterDataManager.Instance.MShipList.Count);
		Debug.Log("parts_count:"+MasterDataManager.Instance.MPartsList.Count);
		Debug.Log (BaseSingleton<UserDataManager>.Instance.ToString());

		//キャラクタの情報を仲間リストから取得
		foreach( KeyValuePair<int,TUserChar> command in BaseSingleton<UserDataManager>.Instance.UserChars)
		{
			TUserChar crew = command.Value;
			Debug.Log(crew.Name);
			Debug.Log(crew.QuestSkill.Name);
		}

		//船の情報を船リストから取得
		foreach( KeyValuePair<int,TUserShip> command in BaseSingleton<UserDataManager>.Instance.UserShips)
		{
			TUserShip ship = command.Value;
			Debug.LogError(ship.Name+":"+ship.AttackCorrection);
			foreach(TUserShip.PassiveSkill Passive in ship.PassiveSkillList)
			{
				Debug.Log(Passive.Value.Name+":"+Passive.Possible);
			}
        }

		//船からキャラクタを移動させるテスト
		TUserShip ship1 = BaseSingleton<UserDataManager>.Instance.UserShips[1001];
		TUserShip ship2 = BaseSingleton<UserDataManager>.Instance.UserShips[1002];
		ship1.ChangeTUserChar(ship2);
		Debug.Log(BaseSingleton<UserDataManager>.Instance.ToString());
	}

}
