/*
 * Singleton loading overlay whose container Awake hides. SetEnable shows the container and returns
 * a new id. SetDisable removes that id and hides the container only once no ids remain, because
 * SetActive does nothing while any id is registered.
 */
using UnityEngine;
using System.Collections.Generic;

public class Loading : BaseSingleton<Loading>
{
    protected override void Awake()
    {
        base.Awake();

        container.SetActive(false);
    }

    List<int> loadingIdList = new List<int>();
    int loadingId;
    public GameObject container;
    public GameObject scaler;

    public void SetDisable(int id)
    {
        // Unknown or already released ids are ignored.
        if (!loadingIdList.Contains(id)) { return; }
        loadingIdList.Remove(id);
        SetActive(false);
    }

    public int SetEnable()
    {
        SetActive(true);
        // Ids count up from 0, so the first call returns 0 and the next returns 1.
        int id = loadingId++;
        loadingIdList.Add(id);
        return id;
    }

    public bool activeSelf
    {
        get { return container.activeSelf; }
    }

    public void SetActive(bool active)
    {
        // While any id from SetEnable is registered, calls from other code cannot show or hide the
        // container.
        if (0 < loadingIdList.Count) { return; }
        container.SetActive(active);
    }

    public bool ScalerActivate
    {
        set
        {
            if (scaler != null)
            {
                scaler.SetActive(value);
            }
        }

        get
        {
            if (scaler != null)
            {
                return scaler.activeSelf;
            }
            else
            {
                return false;
            }
        }
    }
}
