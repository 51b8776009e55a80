/*
 * Loads the gacha result list item prefab, clones it under the given grid and fills its icon and
 * "×count" label from ItemUtility. If the prefab fails to load, it only logs an error and creates
 * nothing.
 */
using UnityEngine;

public class GachaPage_ListContainerItem : MonoBehaviour
{
    [SerializeField]
    UITexture itemIcon;

    [SerializeField]
    UILabel countLable;

    static readonly string ITEM_PREFAB_PATH = "Prefabs/Gacha/GachaResultListItem";

    public static void Create(UIGrid grid, int categoryId, int itemId, int amount)
    {
        GameObject prefab = ResourceLoader.Load<GameObject>(ITEM_PREFAB_PATH, false, false);
        if (prefab == null)
        {
            Debug.LogError("GachaPage_ResultTop : Error prefab is null.");
            return;
        }
        prefab = Instantiate(prefab);
        var view = prefab.GetComponent<GachaPage_ListContainerItem>();

        // Position and scale are reset after parenting so the clone starts at the grid origin at
        // unit scale.
        view.transform.SetParent(grid.transform);
        view.transform.localPosition = Vector3.zero;
        view.transform.localScale = Vector3.one;

        view.itemIcon.mainTexture = ItemUtility.GetTexture(categoryId, itemId);
        view.countLable.text = string.Format("×{0}", ItemUtility.GetCount(categoryId, itemId, amount));
    }
}
