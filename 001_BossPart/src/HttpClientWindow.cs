/*
 * Runs an HTTP request through HttpClient and shows a retry dialog when the request fails. Init
 * must come first to set the two parents, the success action and the optional cancel action.
 * ConnectGet or ConnectPost then adds a new HttpClient to httpParent and remembers the URL and
 * form. A response with no error passes its text to the success action. An error opens a Yes/No or
 * OK dialog on windowParent and sets step to RETRY. Choosing retry sets RETRY_CLOSE, and Update
 * waits until the dialog reference is null or destroyed before it repeats the same request.
 */
using System;
using UnityEngine;

public class HttpClientWindow : MonoBehaviour
{
    /// <summary>
    /// WAIT is idle, CONNECT has a request in flight, RETRY shows the failure dialog, and
    /// RETRY_CLOSE waits for the dialog to go before reconnecting.
    /// </summary>
    private enum Step
    {
        WAIT,
        CONNECT,
        RETRY,
        RETRY_CLOSE
    }

    private HttpClient httpClient;
    private MessageWindowYesNo retryWindow = null;
    private MessageWindowOk retryWindowOk = null;
    private GameObject windowParent;
    private GameObject httpParent;
    private Action<string> successAction;
    private Action cancelAction;
    private string url;
    private bool isGet;
    private WWWForm form;
    private bool isCancel;
    private Step step;

    /// <summary>
    /// When false, both retry dialog buttons return without doing anything.
    /// </summary>
    public bool RetryBtnEnabled { get; set; }
    public bool IsSingleButton { get; set; }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="windowParent">ウインドウの親</param>
    /// <param name="httpParent">HttpClientの親</param>
    /// <param name="successAction">応答の成功時に行うアクション</param>
    /// <param name="cancelAction">キャンセル時に行うアクション</param>
    public void Init(GameObject windowParent, GameObject httpParent, Action<string> successAction, Action cancelAction = null)
    {
        this.windowParent = windowParent;
        this.httpParent = httpParent;
        this.successAction = successAction;
        this.cancelAction = cancelAction;

        step = Step.WAIT;
        RetryBtnEnabled = true;

        // Without a cancel action, the failure dialog is the one-button OK form; with one, it is
        // the Yes/No form.
        if (cancelAction != null)
        {
            IsSingleButton = false;
        }
        else
        {
            IsSingleButton = true;
        }
    }

    /// <summary>
    /// 終了
    /// </summary>
    public void Finish()
    {
        step = Step.WAIT;

        if (httpClient != null)
        {
            // Destroy on a component removes only that component, not its GameObject; this window
            // destroys itself last.
            Destroy(httpClient);
        }

        if (retryWindow != null)
        {
            Destroy(retryWindow);
        }

        if (retryWindowOk != null)
        {
            Destroy(retryWindowOk);
        }

        Destroy(this);
    }

    /// <summary>
    /// GETリクエスト
    /// </summary>
    /// <param name="url"></param>
    public void ConnectGet(string url)
    {
        // A fresh HttpClient is added on every call, including retries issued from Update, and
        // this window subscribes to its response event.
        httpClient = httpParent.AddComponent<HttpClient>();
        httpClient.HttpResponseReceived += new EventHandler(HttpResponseReceived);
        httpClient.Get(url);

        step = Step.CONNECT;
        // URL, form and isGet are stored so Update can repeat exactly this request after a retry.
        this.url = url;
        isGet = true;

        Debug.Log("ConnectGet url:" + url);
    }

    /// <summary>
    /// POSTリクエスト
    /// </summary>
    /// <param name="url"></param>
    /// <param name="form"></param>
    public void ConnectPost(string url, WWWForm form)
    {
        httpClient = httpParent.AddComponent<HttpClient>();
        httpClient.HttpResponseReceived += new EventHandler(HttpResponseReceived);
        httpClient.Post(url, form);

        step = Step.CONNECT;
        this.url = url;
        this.form = form;
        isGet = false;
    }

    /// <summary>
    /// 応答
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void HttpResponseReceived(object sender, EventArgs e)
    {
        var response = ((HttpClient)sender).GetResponse();

        if (response.error == null)
        {
            // When successAction is null, step stays CONNECT after a successful response.
            if (successAction != null)
            {
                successAction(response.text);
                step = Step.WAIT;
            }
        }
        else
        {
            Debug.Log("error:" + response.error);
            Debug.Log("retry start..");

            if (!this.IsSingleButton)
            {
                retryWindow = null;
                // Two-button dialog: the left button retries, the right button goes to the Top
                // scene, and the close callback only logs.
                retryWindow = windowParent.AddComponent<MessageWindowYesNo>();
                retryWindow.Open(
                    SystemStrings.CommunicationFailedMessage,
                    new MessageWindow.CallbackButton(CbRetryLeft),
                    new MessageWindow.CallbackButton(CbRetryRight),
                    new MessageWindow.CallbackButton(CbRetryClose),
                    720f, 300f
                );
                // Raises the NGUI panel depth so the dialog draws above panels with a lower depth.
                retryWindow.WindowObj.GetComponent<UIPanel>().depth = 32768;
            }
            else
            {
                retryWindowOk = null;
                // One-button form: the OK button retries through CbRetryLeft, just like the left
                // button of the Yes/No form.
                retryWindowOk = windowParent.AddComponent<MessageWindowOk>();
                retryWindowOk.Open(
                    SystemStrings.CommunicationFailedMessageRetryOk,
                    new MessageWindow.CallbackButton(CbRetryLeft),
                    new MessageWindow.CallbackButton(CbRetryClose),
                    720f, 300f
                );
                retryWindowOk.WindowObj.GetComponent<UIPanel>().depth = 32768;
            }

            // The loading overlay is hidden while the dialog is up and shown again in Update
            // before the retry; Loading.SetActive has no effect while ids from SetEnable are still
            // registered.
            if (Loading.Instance != null)
            {
                Loading.Instance.SetActive(false);
            }

            step = Step.RETRY;
        }
    }

    private void CbRetryLeft()
    {
        // Presses are ignored while RetryBtnEnabled is false.
        if (!RetryBtnEnabled)
        {
            return;
        }

        Debug.Log("Left called..");
        
        if (!this.IsSingleButton)
        {
            Debug.Log("not single..");
            retryWindow.Close();
        }
        else
        {
            Debug.Log("single..");
            retryWindowOk.Close();
        }

        // The reconnect is left to Update so the dialog can finish closing first.
        step = Step.RETRY_CLOSE;
        isCancel = false;
    }

    private void CbRetryRight()
    {
        if (!RetryBtnEnabled)
        {
            return;
        }

        Debug.Log("Right called..");
        retryWindow.Close();
        // This path leaves the request unrepeated and changes to the Top scene.
        TFSceneManager.ChangeScene("Top", false);
    }

    private void CbRetryClose()
    {
        Debug.Log("CbRetryClose called..");
    }

    private void Update()
    {
        // Only RETRY_CLOSE does work; each frame it returns early while the open dialog still
        // exists.
        if (step == Step.RETRY_CLOSE)
        {
            if (!this.IsSingleButton)
            {
                if (retryWindow != null)
                {
                    return;
                }
            }
            else
            {
                if (retryWindowOk != null)
                {
                    return;
                }
            }

            if (Loading.Instance != null)
            {
                Loading.Instance.SetActive(true);
            }

            if (isCancel)
            {
                if (cancelAction != null)
                {
                    cancelAction();
                }
            }
            else
            {
                if (isGet)
                {
                    Debug.Log("ReConnectGet..");
                    ConnectGet(url);
                }
                else
                {
                    Debug.Log("ReConnectPost..");
                    ConnectPost(url, form);
                }
            }

            step = Step.WAIT;
        }
    }

}
