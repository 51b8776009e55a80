/*
 * Creates one captioned section of the result list. Create loads the container prefab,
 * instantiates it under the given parent, parks it at y 10000 and returns it, or logs and returns
 * null when the prefab is missing. The caller fills Grid and reads SizeChecker's position and
 * height to lay sections out.
 */
using UnityEngine;

public class GachaPage_ListContainer : MonoBehaviour {
    #region Constants.
    /// <summary>
    /// コンテナの初期座標.
    /// スクロールに各コンテナのY座標を調整するので、初期座標から動かしてはならない.
    /// </summary>
    private const int INIT_POSITION_Y = 10000;                                                                              // コンテナの初期座標.
    private static readonly string CONTAINER_PREFAB_PATH = "Prefabs/Gacha/GachaResultListContainer";    // コンテナプレハブパス.
    #endregion

    #region Serialize members.
    [SerializeField]
    private UILabel labelCaption;

    [SerializeField]
    private UIGrid grid;

    [SerializeField]
    private UIWidget sizeChecker;
    #endregion

    #region Properties.
    /// <summary>
    /// Write-only; it sets the caption label's text.
    /// </summary>
    public string LabelCaption { set { labelCaption.text = value; } }

    public UIGrid Grid { get { return grid; } }

    public UIWidget SizeChecker { get { return sizeChecker; } }
    #endregion

    #region Unity functions.
    #endregion

    #region Public functions.
    public static GachaPage_ListContainer Create(GameObject parent)
    {
        GameObject prefab = ResourceLoader.Load<GameObject>(CONTAINER_PREFAB_PATH, false, false);
        if (prefab == null)
        {
            Debug.LogError("Error : GachaPage_ListContainer. container prefab is not found.");
            return null;
        }

        GameObject obj = Instantiate(prefab) as GameObject;
        GachaPage_ListContainer container = obj.GetComponent<GachaPage_ListContainer>();
        // The object stays inactive while it is reparented, placed and scaled, and comes back on
        // only once it is in place.
        container.gameObject.SetActive(false);
        container.transform.SetParent(parent.transform);
        container.transform.localPosition = new Vector3(0, INIT_POSITION_Y, 0);
        container.transform.localScale = Vector3.one;
        container.gameObject.SetActive(true);

        return container;
    }
    #endregion

    #region Event handler.
    #endregion
}
