/*
 * Lets animation events call a method by name. CallFunction finds the first entry whose
 * functionName matches and sends that name as a message to the entry's component; a name with no
 * match does nothing.
 */
using UnityEngine;

public class CustamAnimationEvent : MonoBehaviour
{
	[System.Serializable]
	private class FunctionList
	{
		public GameObject targetObject;
		public Component targetComponent;
		public string functionName = string.Empty;
	}

	[SerializeField]
	private FunctionList[] functionList;
	
	/// <summary>
	/// 関数を呼び出す.
	/// </summary>
	/// <param name="functionName">関数名</param>
	public void CallFunction(string functionName)
	{
		for(int i = 0; i < functionList.Length; i++) {
			if(functionList[i].functionName == functionName) {
				functionList[i].targetComponent.SendMessage(functionName);
				break;
			}
		}
	}
}
