/*
 * Runs on the splash screen. Unless the check is turned off in PlayerPrefs, it posts to
 * EnvironmentConfig.ServerCheckURL and stores the returned domain in
 * EnvironmentConfigBase.CheckServerDomain, then fades the splash logo and loads the Initialize
 * scene. Update measures time from the first frame; if the check has not finished within 20
 * seconds, it cancels the request and loads Initialize directly.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CheckServer : MonoBehaviour
{
    const float timeOutTime = 20.0f;   // タイムアウトさせる時間
    float waitingTime = 0.0f;   // 待ち時間計測用
    bool isFinish = false;

    WWW www;

    void Start()
    {
        // The stored string goes through bool.Parse, so anything other than true or false, in any
        // case, throws. The default is true.
        EnvironmentConfigBase.IsCheckServer = bool.Parse(PlayerPrefs.GetString("IsCheckServer", "true"));
        // Cleared first, so it stays null when the check fails or is skipped.
        EnvironmentConfigBase.CheckServerDomain = null;
        if (EnvironmentConfigBase.IsCheckServer)
        {
            StartCoroutine(Check());
        }
        else
        {
            isFinish = true;
            StartCoroutine(this.WaitTimeLogo());
        }
    }

    void Update()
    {
        waitingTime += Time.deltaTime;
        if (!isFinish && waitingTime >= timeOutTime)
        {
            // タイムアウトさせる
            Cancel();
            TFSceneManager.LoadScene("Initialize");
        }
    }

    IEnumerator Check()
    {
        www = CreateWWW(EnvironmentConfig.ServerCheckURL);

        yield return www;

        if (www.error == null)
        {
            string domain = www.text;
            if (string.IsNullOrEmpty(domain) == false)
            {
                // Double quotes are stripped, so a quoted string response gives the bare domain.
                domain = domain.Replace("\"", string.Empty);
                Debug.Log("domain:" + domain);
                EnvironmentConfigBase.CheckServerDomain = domain;
            }
            else
            {
                Debug.LogError("domain null");
            }
        }
        else
        {
            Debug.LogError("domain error");
        }
        www.Dispose();
        www = null;

        isFinish = true;
        StartCoroutine(WaitTimeLogo());
    }

    WWW CreateWWW(string url, WWWForm form = null)
    {
        DebugUtils.Log("CreateWWW:url=" + url);

        // A form without data gets one padding field, so the request always has a body and WWW
        // sends it as a POST.
        if (form == null || form.data == null || form.data.Length == 0)
        {
            form = new WWWForm();
            form.AddField("X-ICARUS-PADDING", "PaddingValue");
        }

        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("User-Agent", "(SkyForce/" + CurrentBundleVersion.GetAppVersion() + "; Android)");
        Debug.Log("User-Agent:" + headers["User-Agent"]);
        return new WWW(url, form.data, headers);
    }

    void Cancel()
    {
        if (www != null)
        {
            if (www.error != null)
            {
                //	www.error と記述されている場合 それを Debug.Log へ
                Debug.Log(www.error);
            }

            // Dispose() を使用すると await での受信が途中でも停止される
            //  www = null とするだけだと await での受信が終わる迄停止しない
            www.Dispose();
            www = null;
        }
    }

    private IEnumerator WaitTimeLogo()
    {
        // Keeps the splash up for at least 2 seconds from start: a check done at 0.5 s waits until
        // 2 s, then the 1 s fade runs, so Initialize loads near 3 s.
        while (this.waitingTime < 2)
        {
            yield return null;
        }
        GameObject logo = GameObject.Find("Splash_RennotoLogo");
        if (logo != null)
        {
            Animation anim = logo.GetComponent<Animation>();
            if (anim != null)
            {
                anim.Play("Splash_FadeOut_Anim");
                yield return new WaitForSeconds(1.0f);
            }
        }
        TFSceneManager.LoadScene("Initialize");
    }
}
