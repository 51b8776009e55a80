using UnityEngine;

/// <summary>
/// Notification badge showing a count.
/// </summary>
public class MessageInfoUI : MonoBehaviour
{
    public UILabel m_labelInfo;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void setInfoParam(string snum)
    {
        // A null, empty or "0" count hides the whole badge instead of showing a zero.
        if (snum == null || snum.Equals(string.Empty) || snum.Equals("0"))
        {
            this.gameObject.SetActive(false);
            return;
        }
        this.gameObject.SetActive(true);
        m_labelInfo.text = snum;
    }
}
