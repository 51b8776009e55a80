// NGUI screens of the code, clicked as the Player's `tap` clicks them.
using System.IO;
using UnityEngine;
using Xunit;

public class ScreenTests
{
    [Fact]
    public void YesNoWindowShowsItsTextAndAnswersOnlyOnceOpen()
    {
        using var host = new TestHost(withServer: false);
        host.Bare();
        // The window's object is looked up below under "UI Root (2D)/Frame", so both objects are
        // built by hand before the window opens.
        new GameObject("UI Root (2D)").AddComponent<UIRoot>();
        new GameObject("Frame").transform.SetParent(GameObject.Find("UI Root (2D)").transform, false);
        var owner = new GameObject("SceneObj");
        int yes = 0, no = 0, closed = 0;
        MessageWindowYesNo window = owner.AddComponent<MessageWindowYesNo>();
        window.Open(SystemStrings.CommunicationFailedMessage, () => { yes++; window.Close(); }, () => no++, () => closed++);
        string path = "UI Root (2D)/Frame/" + window.WindowObj.name;
        var output = new StringWriter();

        // A tap before the window has finished opening must not answer. The yes counter therefore
        // stays 0.
        Program.Run("tap " + path + "/ButtonRight", output);
        Assert.Equal(0, yes);

        Assert.True(TestHost.RunUntil(window.IsOpened, 120));
        Program.Run("dump " + path, output);
        string dump = output.ToString();
        // The dump writes line breaks escaped, so the message is matched with each newline written
        // as a backslash and an n.
        Assert.Contains(SystemStrings.CommunicationFailedMessage.Replace("\n", "\\n"), dump);
        Assert.Contains("\"" + SystemStrings.Yes + "\"", dump);
        Assert.Contains("\"" + SystemStrings.No + "\"", dump);

        // ButtonRight is the yes button: only the yes counter moves, and its callback closes the
        // window.
        Program.Run("tap " + path + "/ButtonRight", output);
        Assert.Equal((1, 0), (yes, no));
        // Once closed, the window component compares equal to null, the close callback has run
        // exactly once, and its object no longer exists.
        Assert.True(TestHost.RunUntil(() => window == null, 120));
        Assert.Equal(1, closed);
        Assert.Null(GameObject.Find(path));
    }
}
