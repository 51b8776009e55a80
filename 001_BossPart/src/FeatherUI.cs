/*
 * Shows one feather per material character and one for the base character, each picked by element.
 * Null materials are dropped first, so the kept ones fill the leading slots and the rest up to the
 * input length are hidden; OnDestroy clears the sprite references.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class FeatherUI : MonoBehaviour
{
    public UISprite[] m_sprMaterialFeather=new UISprite[5];
    public UISprite m_sprBaseFeather;

    // Use this for initialization
    void Start()
    {

    }

    public void SetCrewsParam(TUserChar baseCrew, TUserChar[] material_crew_infos)
    {
        // e.g. [A, null, B, null, null] keeps A and B in slots 0 and 1 and hides slots 2 to 4.
        List<TUserChar> material_list = material_crew_infos
            .Where(data => data != null).ToList();

        int i = 0;

        for (; i < material_list.Count; i++)
        {
            m_sprMaterialFeather[i].gameObject.SetActive(true);
            setFeatherName(m_sprMaterialFeather[i], material_list[i].ElementInitial);
        }

        // i carries on from the count of kept materials, so this loop only touches the leftover
        // slots.
        for (; i < material_crew_infos.Length; i++)
        {
            m_sprMaterialFeather[i].gameObject.SetActive(false);
            m_sprMaterialFeather[i].spriteName = string.Empty;
        }

        setFeatherName(m_sprBaseFeather, baseCrew.ElementInitial);

        material_list = null;
    }

    void Update()
    {

    }
    /// <summary>
    /// Only "r", "b" and "g" are mapped; any other initial leaves the sprite name unchanged.
    /// </summary>
    private void setFeatherName(UISprite spr, string elementInitial)
    {
        if (elementInitial.Equals("r"))
        {
            spr.spriteName = "fledge_red";
        }
        else if (elementInitial.Equals("b"))
        {
            spr.spriteName = "fledge_blue";
        }
        else if (elementInitial.Equals("g"))
        {
            spr.spriteName = "fledge_gleen";
        }
    }

    void OnDestroy()
    {

        m_sprBaseFeather = null;

        for (int i = 0; i < m_sprMaterialFeather.Length; i++ )
        {
            m_sprMaterialFeather[i] = null;
        }
    }
}
