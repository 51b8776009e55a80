/*
 * Lists the selected guild battle party's potential abilities in a scroll view. Each enable reads
 * the list from GuildBattlePartyUI, toggles the empty label, refills the scroll view's data list,
 * and lets OnChangeViewItem write each row's name and description from its list index. The back
 * action fades the screen out and then calls CharManager.OnBack.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PotentialListController : MonoBehaviour 
{
	private NguiScrollViewExtention scrollView;
	List<GuildBattlePartyPotentialInfo> potentialList = new List<GuildBattlePartyPotentialInfo>();


	private void Awake()
	{
		scrollView = transform.Find("MainPanel/PotentialList/ScrollView").GetComponent<NguiScrollViewExtention>();
	}

	private void OnEnable()
	{
		//スクロールビューのドラッグ処理のため
		BoxCollider grid = scrollView.transform.Find("Grid").GetComponent<BoxCollider>();
		// Centers the collider on the grid measured from its top-left corner; a size of 400 by 600
		// gives a center of (200, -300).
		grid.center = new Vector3(grid.size.x / 2, -grid.size.y / 2);

		var info = GuildBattlePartyUI.Instance.SelectedPartyInfo;
		potentialList = info.PotentialList;

		GameObject potentialEmpty = transform.Find("MainPanel/PotentialList/Label_Empty").gameObject;
		if(potentialList.Count == 0)
		{
			potentialEmpty.SetActive(true);
		}
		else
		{
			potentialEmpty.SetActive(false);
		}

		scrollView.Initialize();
		// Cleared before refilling so that repeated enables do not duplicate entries.
		scrollView.ItemDataList.Clear();
		scrollView.OnChangeViewItem = new Action<NguiScrollViewExtention.ItemInfo>(OnChangeViewItem);

		foreach (var potential in potentialList)
        {
			scrollView.ItemDataList.Add(potential);
		}

		scrollView.UpdateScrollArea(true);

		EntryBackAction();
	}

	private void EntryBackAction()
	{
		CharManager.instance.specialAction = BackPage;
	}

	private void BackPage()
	{
		var anim = transform.Find("MainPanel").GetComponent<Animation>();
		StartCoroutine(BackPage(anim));
	}

	private IEnumerator BackPage(Animation anim)
	{
		anim.Play("Myself_FadeOut");
		while (true)
		{
			if (!anim.isPlaying)
			{
				break;
			}
			yield return null;
		}
		CharManager.instance.OnBack();
	}

	private void OnChangeViewItem(NguiScrollViewExtention.ItemInfo item)
	{
		// ItemListIndex maps the shown row back to its entry in ItemDataList.
		GuildBattlePartyPotentialInfo itemData = scrollView.ItemDataList[item.ItemListIndex] as GuildBattlePartyPotentialInfo;

		PotentialListAbility ability = item.ItemGameObject.GetComponent<PotentialListAbility>();

		SetAbilityInfo(ability, itemData);
	}

	private void SetAbilityInfo(PotentialListAbility ability, GuildBattlePartyPotentialInfo info)
	{
		ability.LabelName.text = info.SkillName;
		ability.LabelValue.text = info.SkillDescription;
	}

	private void DestroyChildObject(GameObject parentObject)
	{
		foreach (Transform child in parentObject.transform)
		{
			GameObject.Destroy(child.gameObject);
		}
	}
}
