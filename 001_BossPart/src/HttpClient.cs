/*
 * Sends one Unity WWW request per call: Get or Post builds a WWW with a User-Agent header, and a
 * coroutine waits for it. When that same request completes, the coroutine raises
 * HttpResponseReceived. While the step is LOADING, Update counts elapsed time and calls Cancel
 * after 20 seconds. Cancel disposes the request and passes its error text to
 * CancelReceivedCallback. Listeners read the result through GetResponse, which returns the current
 * WWW, or null after a cancel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HttpClient : MonoBehaviour
{
    public delegate void HttpCancelDelegate(string errorMessage);
    public HttpCancelDelegate CancelReceivedCallback;

    public event System.EventHandler HttpResponseReceived;

    /// <summary>
    ///    接続タイムアウト [秒]
    /// </summary>
    private static readonly int TimeOutSecond = 20;

    private WWW www;
    /// <summary>
    /// Seconds since the last send; SendRequest resets it to 0, and Update advances it only while
    /// step is LOADING.
    /// </summary>
    private float waitingTime;

    private enum STEP
    {
        INIT,
        LOADING,
        END
    };
    private STEP step;

    private void Awake()
    {

    }

    private void Start()
    {
        step = STEP.INIT;
    }

    private void Update()
    {
        switch (step)
        {
            case STEP.INIT:
                break;
            case STEP.LOADING:
                waitingTime += Time.deltaTime;
                // Cancel ends in OnHttpCancelReceived, which sets step to END, so the timeout
                // fires once per request.
                if (TimeOutSecond <= waitingTime)
                {
                    Cancel();
                }
                break;
            case STEP.END:
                break;
        }
    }

    /// <summary>
    /// リクエストヘッダーの生成  
    /// </summary>
    public static Dictionary<string, string> GetHeaders()
    {
        const string USER_AGENT = "User-Agent";

        // A fresh dictionary is built on each call, holding the User-Agent taken from GameWork at
        // that moment.
        Dictionary<string, string> headers = new Dictionary<string, string>();
        if (headers.ContainsKey(USER_AGENT))
        {
            headers[USER_AGENT] = BaseSingleton<GameWork>.Instance.userAgent;
        }
        else
        {
            headers.Add(USER_AGENT, BaseSingleton<GameWork>.Instance.userAgent);
        }

        return headers;
    }

    /// <summary>
    ///  WWWオブジェクトを生成
    ///  ヘッダー情報を加えて生成
    /// </summary>
    /// <param name="url">URL</param>
    /// <param name="form">パラメーター</param>
    /// <returns>WWW</returns>
    public static WWW CreateWWW(string url, WWWForm form=null)
    {
		DebugUtils.Log("CreateWWW:url="+url);
        // A missing or empty form is replaced by a one-field padding form, so the WWW always gets
        // a non-empty body; WWW sends a request with a body as POST, so Get also goes out as POST.
        if (form == null || form.data == null || form.data.Length == 0)
        {
            form = new WWWForm();
            form.AddField("X-ICARUS-PADDING", "PaddingValue");
        }
        return new WWW(url, form.data, GetHeaders());
    }
    
    public void Get(string url)
    {
        DebugUtils.Log("HttpClient Getting to:" + url);
        SendRequest(url);
    }

    public void Post(string url, WWWForm form)
    {
        DebugUtils.Log("HttpClient Posting to:" + url);
		SendRequest(url, form);
    }

    private void SendRequest(string url, WWWForm form=null)
    {
        DebugUtils.Log("Sending http request...");
        // Reset before the WWW is created so the timeout measures this request from zero.
        waitingTime = 0;
        step = STEP.LOADING;
        
        www = CreateWWW(url, form);
        StartCoroutine(WaitForRequest());
    }

    private IEnumerator WaitForRequest()
    {
        // Captured before yielding so the check afterwards can tell whether a newer send replaced
        // www or Cancel cleared it; in both cases no event is raised for this request.
        WWW request = www;
        yield return request;

        if (www != null && www == request)
        {
            OnHttpResponseReceived();
        }
    }

    /// <summary>
    /// 通信キャンセル
    /// </summary>
    public void Cancel()
    {
        string errorMessage = null;
        if (www != null)
        {
            if (www.error != null)
            {
                // The error text is read before Dispose, after which the WWW is no longer used.
                errorMessage = (string)www.error.Clone();
            }
            www.Dispose();
            www = null;
        }
        // The callback runs even when no request was in flight, and then receives a null message.
        OnHttpCancelReceived(errorMessage);
    }

    /// <summary>
    /// http通信終了
    /// </summary>
    protected virtual void OnHttpResponseReceived()
    {
		if (this.HttpResponseReceived != null)
		{
			this.HttpResponseReceived(this, new System.EventArgs());
		}
		
		// END is set after the handlers run, and it stops Update from counting toward the timeout.
		step = STEP.END;
    }

    /// <summary>
    /// http通信キャンセル
    /// </summary>
    private void OnHttpCancelReceived(string errorMessage)
    {
        if (CancelReceivedCallback != null)
        {
            CancelReceivedCallback(errorMessage);
        }
        step = STEP.END;
    }

    /// <summary>
    /// レスポンス取得
    /// </summary>
    public WWW GetResponse()
    {
        return www;
    }
}
