using UnityEngine;

/// <summary>
/// The guild battle log window (on "LogsPanel"): remembers the narrow layout it starts with and
/// moves and sizes the log frame and its scroll view between that and the wide (full screen) view.
/// </summary>
public class GuildBattleChatWindow : MonoBehaviour
{
	private const string LOGS_PATH = "Anchor Bottom Right/Logs";

	// Space between two log rows.
	public float ScrollViewPadding = 10.0f;

	public Vector3 StartPosition { get; private set; }
	public float StartWidth { get; private set; }
	public float StartHeight { get; private set; }
	public int StartDepth { get; private set; }

	// The wide view is not offered during the guild battle tutorial.
	public bool IsTutorial
	{
		get { return FindObjectOfType<GvGTutorialManager>() != null; }
	}

	private UIWidget logs;
	private UIPanel scrollPanel;

	void Awake()
	{
		logs = transform.FindChild(LOGS_PATH).GetComponent<UIWidget>();
		scrollPanel = logs.transform.FindChild("LogsView/ScrollPanel").GetComponent<UIPanel>();
		StartPosition = logs.transform.localPosition;
		StartWidth = logs.width;
		StartHeight = logs.height;
		StartDepth = GetComponent<UIPanel>().depth;
	}

	/// <summary>Wide: x, y are a world position (the UI root's); narrow: the frame's local position.</summary>
	public void SetPosition(float x, float y, bool isWide)
	{
		if (isWide)
		{
			logs.transform.position = new Vector3(x, y, logs.transform.position.z);
		}
		else
		{
			logs.transform.localPosition = new Vector3(x, y, logs.transform.localPosition.z);
		}
	}

	public void SetSize(float width, float height, bool isWide)
	{
		logs.width = (int)width;
		logs.height = (int)height;
		scrollPanel.SetRect(-width * 0.5f, -height * 0.5f, width, height - ScrollViewPadding);
	}
}
