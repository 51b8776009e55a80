/*
 * Reads three URLs from an Android Java helper object, which is created and told to LoadPlist on
 * the first call of any getter and reused afterward. It relies on AndroidJavaObject, so it works
 * only in an Android player.
 */
using UnityEngine;

public class CheckPlist
{
    private static bool LoadComplete;
    private static AndroidJavaObject environmentChangeAndroid = null;

    private static void LoadPlist()
    {
        DebugUtils.Log("LoadPlist");
        // The flag turns true only after both Java calls return, so a failure leaves it false and
        // the next getter tries again.
        LoadComplete = false;

        environmentChangeAndroid = new AndroidJavaObject("com.rennoto.skyforce.environmentchange.EnviromentChange");
        Debug.Log("environmentChangeAndroid :::: " + environmentChangeAndroid);
        environmentChangeAndroid.Call("LoadPlist");

        LoadComplete = true;
    }

    public static string GetBaseURL()
    {
        DebugUtils.Log("GetBaseURL");
        if (LoadComplete == false)
        {
            LoadPlist();
        }

        return environmentChangeAndroid.Call<string>("GetBaseURL");
    }

    public static string GetBundlePackageURL()
    {
        DebugUtils.Log("GetBundlePackage");
        if (LoadComplete == false)
        {
            LoadPlist();
        }

        return environmentChangeAndroid.Call<string>("GetBundlePackageURL");
    }

    public static string GetImageHostURL()
    {
        DebugUtils.Log("GetImageHostURL");
        if (LoadComplete == false)
        {
            LoadPlist();
        }

        return environmentChangeAndroid.Call<string>("GetImageHostURL");
    }
}
