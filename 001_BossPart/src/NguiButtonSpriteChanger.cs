using UnityEngine;

/// <summary>
/// A button that shows one of its objects at a time and moves to the next one on each click.
/// </summary>
public class NguiButtonSpriteChanger : MonoBehaviour
{
	public GameObject[] objects = new GameObject[0];

	public int CurrentIndex { get; private set; }

	public void SetObject(int index)
	{
		if (objects.Length == 0)
		{
			return;
		}
		CurrentIndex = ((index % objects.Length) + objects.Length) % objects.Length;
		for (int i = 0; i < objects.Length; i++)
		{
			if (objects[i] != null)
			{
				objects[i].SetActive(i == CurrentIndex);
			}
		}
	}

	private void OnClick()
	{
		SetObject(CurrentIndex + 1);
	}
}
