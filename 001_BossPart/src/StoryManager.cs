/*
 * Scene manager for the story scene. PlayChapter loads "Story" and leaves the stage id, return URL
 * and a chapter-only flag in statics. Awake copies the flag into IsChapterPlayOnly, and Start
 * shows the loading screen only when the flag is off.
 */
using UnityEngine;

public class StoryManager : BaseSceneManager
{
    public static StoryManager instance { get; private set; }
	
	public bool IsChapterPlayOnly { get; set; }
	public static string BackURL { get; set; }
	public static int ChapterStageId { get; set; }
	
    public override void Awake()
    {
        base.Awake();

        IsChapterPlayOnly = isChapterPlayOnly;
        // Reset so that a later load not made through PlayChapter starts with the flag off.
        isChapterPlayOnly = false;

        instance = this;
    }

    public override void Start()
    {
        base.Start();

        if (IsChapterPlayOnly == false)
        {
            BaseSingleton<Loading>.Instance.SetActive(true);
        }
    }
	
	protected override void OnEnable()
    {
		backAction = null;
    }
	
	static bool isChapterPlayOnly = false;
	public static void PlayChapter(int stageId, string backUrl)
	{
		TFSceneManager.LoadScene("Story");
		isChapterPlayOnly = true;
		StoryManager.ChapterStageId = stageId;
		StoryManager.BackURL = backUrl;
	}
}
