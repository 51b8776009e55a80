/*
 * Adds an application-version folder to an asset bundle path when the current bundle version is
 * 1.0.4 or later, using a part-by-part numeric version comparison.
 */
using UnityEngine;

public class BundleVersion
{
    public static void AddBundleVersionPath(ref string out_path)
    {
        if (CompareVersion(CurrentBundleVersion.version, "1.0.4") >= 0)
        {
            out_path += AssetBundleSetting.ApplicationVersion + "/";
        }
    }

    /// <summary>
    /// versionA > versionB => 1
    /// versionA == versionB => 0
    /// versionA < versionB => -1
    /// </summary>
    private static int CompareVersion(string versionA, string versionB)
    {
        string[] arrayA = versionA.Split('.');
        string[] arrayB = versionB.Split('.');
        int max = Mathf.Max(arrayA.Length, arrayB.Length);
        for (int i = 0; i < max; ++i)
        {
            string valuaA = (arrayA.Length > i) ? arrayA[i] : "0";
            string valuaB = (arrayB.Length > i) ? arrayB[i] : "0";
            // Parts compare as integers, so 1.0.10 beats 1.0.4. A missing part counts as 0, so 1.0
            // equals 1.0.0. A non-numeric part makes int.Parse throw.
            int r = int.Parse(valuaA).CompareTo(int.Parse(valuaB));
            if (r != 0 || i == max - 1)
            {
                return r;
            }
        }
        throw new UnityException("version check mistaken.");
    }
}
