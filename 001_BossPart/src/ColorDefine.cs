/*
 * Holds fixed RGBA colors for mission formation, GvG, GvE and awakening UI. Two helpers go with
 * them: one maps a GvE rank to one of five rank colors, and one formats an AP value with an NGUI
 * color tag.
 */
using UnityEngine;

public static class ColorDefine
{
    /// <summary>
    /// The three formation element colors use alpha 0.8, so they are partly transparent, unlike
    /// every other color here.
    /// </summary>
    public static readonly Color MissionPartyFormationElementRed = new Color(0.6156863f, 0.3333333f, 0.372549f, 0.8f);

    public static readonly Color MissionPartyFormationElementGreen = new Color(0.3215686f, 0.6588235f, 0.3568628f, 0.8f);

    public static readonly Color MissionPartyFormationElementBlue = new Color(0.2431373f, 0.6156863f, 0.8078431f, 0.8f);

    /// <summary>
    /// Unlike its neighbours this field is not readonly, so other code can replace it at run time.
    /// </summary>
    public static Color GvGChainColor = new Color(0.7843137f, 1f, 1f, 1f);

    public static readonly Color GvGSkillBackgroundColorRed = new Color(0.5333334f, 0.3058824f, 0.3372549f, 1f);

    public static readonly Color GvGSkillBackgroundColorGreen = new Color(0.2980392f, 0.5686275f, 0.3254902f, 1f);

    public static readonly Color GvGSkillBackgroundColorBlue = new Color(0.2352941f, 0.5333334f, 0.6862745f, 1f);

    public static readonly Color GvGSkillIconColorRed = new Color(1f, 0.7843137f, 0.7843137f, 1f);

    public static readonly Color GvGSkillIconColorGreen = new Color(0.8823529f, 1f, 0.5882353f, 1f);

    public static readonly Color GvGSkillIconColorBlue = new Color(0.5882353f, 0.8823529f, 1f, 1f);

    public static readonly Color GvEPointColor1 = new Color(0.2745098f, 0.8431373f, 1f, 1f);

    public static readonly Color GvEPointColor2 = new Color(0.7843137f, 1f, 0f, 1f);

    public static readonly Color GvEPointColor3 = new Color(1f, 0.7058824f, 0f, 1f);

    public static readonly Color GvEPointColor4 = new Color(1f, 0.3921569f, 1f, 1f);

    public static readonly Color GvEPointColor5 = new Color(1f, 0f, 0f, 1f);

    public static readonly Color AwakeMeterOwn = new Color(0f, 0.4705882f, 0.7843137f, 1f);

    public static readonly Color AwakeMeterRival = new Color(1f, 0.1960784f, 0.1568628f, 1f);

    public static readonly Color AwakeMeterNow = new Color(1f, 0.5098039f, 0.1176471f, 1f);

    public static readonly Color AwakeCutinOwn = new Color(0.7843137f, 0.9411765f, 1f, 1f);

    public static readonly Color AwakeCutinRival = new Color(1f, 0.9019608f, 0.9019608f, 1f);

    public static readonly Color AwakeCutinNow = new Color(1f, 1f, 0f, 1f);

    /// <summary>
    /// Indexed 0 to 4 by GetGvERankColor, in order from the lowest rank band to the catch-all band.
    /// </summary>
    public static readonly Color[] GvERankColor = new Color[]
	{
		new Color(0f, 0.9019608f, 1f, 1f),
		new Color(0f, 0.2745098f, 1f, 1f),
		new Color(0.1960784f, 0.5882353f, 0f, 1f),
		new Color(1f, 0.4705882f, 0f, 1f),
		new Color(1f, 0f, 0f, 1f)
	};

    /// <summary>
    /// Ranks 0–5 give index 0, 6–10 give index 1, 11–15 give index 2 and 16–18 give index 3. Any
    /// other value, such as 19 or -1, falls through to index 4. For example, rank 12 returns
    /// GvERankColor[2].
    /// </summary>
    public static Color GetGvERankColor(int rank)
    {
        switch (rank)
        {
            case 0:
            case 1:
            case 2:
            case 3:
            case 4:
            case 5:
                return ColorDefine.GvERankColor[0];
            case 6:
            case 7:
            case 8:
            case 9:
            case 10:
                return ColorDefine.GvERankColor[1];
            case 11:
            case 12:
            case 13:
            case 14:
            case 15:
                return ColorDefine.GvERankColor[2];
            case 16:
            case 17:
            case 18:
                return ColorDefine.GvERankColor[3];
        }
        return ColorDefine.GvERankColor[4];
    }

    /// <summary>
    /// Values above 100 are wrapped in an NGUI color tag closed by [-]: 120 gives [ffc83c]120[-],
    /// while 100 gives plain 100.
    /// </summary>
    public static string SetApCol(int ap)
    {
        string text = string.Empty;
        if (ap > 100)
        {
            text = "[ffc83c]";
        }
        text += ap;
        if (ap > 100)
        {
            text += "[-]";
        }
        return text;
    }
}
