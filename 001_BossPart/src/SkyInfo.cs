/*
 * Holds a sky's base path and name and builds asset paths from them: a full sky path joined with
 * "SKYOBJ/", or effect, ambient-light and light paths made by appending a suffix to base plus
 * name. Values come either as a separate base and name through SetSkyInfo, or as one combined path
 * through SetSkyPath, which splits it. A mission path is kept whole in the base, and GetSkyPath
 * returns it as given. Clear resets base, name and cloud path to null, so the path getters return
 * null until a setter runs.
 */
using UnityEngine;
using UnityEngine.Rendering;

//===================================================================
// @brief sky情報クラス
//===================================================================
public class SkyInfo
{
    private string sky_base;
    private string sky_name;
    private string cloud_path;
    private string anim_path;
    private bool is_mission;

    // コンストラクタ
    public SkyInfo()
    {
        Clear();
    }

    public string SKY_BASE
    {
        get { return sky_base; }
    }

    public string SKY_NAME
    {
        get { return sky_name; }
    }

    public string ANIM_PATH
    {
        get { return anim_path; }
    }

    //===================================================================
    // @brief  sky情報を設定する
    // @return なし
    // @param  _base : sky名のベースパス
    // @param  _name : sky名
    //===================================================================
    public void SetSkyInfo(string _base, string _name)
    {
        // A default base is swapped for the GVG default before it is stored, so passing
        // DEFAULT_SKY_BASE stores DEFAULT_SKY_BASE_GVG.
        if (_base == AreaInfo.DEFAULT_SKY_BASE)
        {
            _base = AreaInfo.DEFAULT_SKY_BASE_GVG;
        }
        sky_base = _base;
        sky_name = _name;
        is_mission = false;
    }


    /// <summary>
    /// Splits at the first "SKYOBJ/": "A/SKYOBJ/B" gives base "A/" and name "B". If the marker is
    /// missing or at position 0, both stay empty strings rather than null. A null path falls back
    /// to the GVG default base and name.
    /// </summary>
    public void SetSkyPath( string _sky_path , bool _is_mission = false )
    {
        sky_base = string.Empty;
        sky_name = string.Empty;
        if ( _sky_path != null )
        {
            is_mission = _is_mission;
            if ( is_mission )
            {
                sky_base = _sky_path;
            }
            else
            {
                int pos = _sky_path.IndexOf( "SKYOBJ/" );
                if ( pos > 0 )
                {
                    sky_base = _sky_path.Substring( 0 , pos );
                    sky_name = _sky_path.Substring( pos + "SKYOBJ/".Length );
                }
            }
         }
        else
        {
            SetSkyInfo( AreaInfo.DEFAULT_SKY_BASE_GVG , AreaInfo.DEFAULT_SKY_NAME );
        }
    }

    public void SetCloudPath(string _cloud)
    {
        cloud_path = _cloud;
    }

    public void SetAnimPath(string _anim)
    {
        anim_path = _anim;
    }

    public void Clear()
    {
        sky_base = null;
        sky_name = null;
        cloud_path = null;
    }

    public string GetSkyPath()
    {
        if (sky_base == null)
        {
            return null;
        }

		// A mission path is stored whole in sky_base with no name, so it is returned unchanged.
		if ( is_mission )
		{
			return sky_base;
		}
		else
		{
			if ( sky_name == null )
			{
				return null;
			}

			return sky_base + "SKYOBJ/" + sky_name;
		}
    }


    public string GetEffectPath()
    {
        if (sky_base == null)
        {
            return null;
        }

        if ( sky_name == null )
        {
            return null;
        }

        // With base "A/" and name "B" this gives "A/B_EFFECT"; the ambient and light paths follow
        // the same pattern.
        return sky_base + sky_name + "_EFFECT";
    }

    public string GetAmbientPath()
    {
        if (sky_base == null)
        {
            return null;
        }

        if ( sky_name == null )
        {
            return null;
        }

        return sky_base + sky_name + "_AMBLGT";
    }

    public string GetLightPath()
    {
        if (sky_base == null)
        {
            return null;
        }

        if ( sky_name == null )
        {
            return null;
        }

        return sky_base + sky_name + "_LIGHT";
    }

    public string GetCloudPath()
    {
        return cloud_path;
    }

}
