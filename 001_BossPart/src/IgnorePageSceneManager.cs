/*
 * Keeps a static table of page names, which the static constructor fills once. PushSceneCheck
 * returns false when the page name is a key in that table and true otherwise.
 */
using System.Collections.Generic;

public class IgnorePageSceneManager : MyPageSceneManager
{
    // リアルタイム処理の露出を抑えるため任務育成ページでのみ使用する

    public static Dictionary<string, string> dontMoveWebviewDic;

    static IgnorePageSceneManager()
    {
        dontMoveWebviewDic = new Dictionary<string, string>();

        // 「編成」-> 「能力強化」 機能で超大型建造を行う場合の特殊センセ
        dontMoveWebviewDic.Add("BuildUp", "CrewManagementTop");
        dontMoveWebviewDic.Add("Potential", "CrewManagementTop");
    }

    public static bool PushSceneCheck(
        string check_scene_name,
        string check_page_name,
        string url = null,
        List<object> pageArgs = null)
    {
        // Only check_page_name decides the result; the scene name, URL and page arguments are not
        // read.
        var result = true;
        if (dontMoveWebviewDic.ContainsKey(check_page_name))
        {
            result = false;
        }
        return result;
    }
}
