/// <summary>
/// Returns a fixed key string through a private helper on every call.
/// </summary>
public class DownLoadAction
{
    public string GoDownLoadAction()
    {
        return GoDownLoadActionSub();
    }

    private string GoDownLoadActionSub()
    {
        return "YOUR_DOWNLOAD_KEY";
    }
}
