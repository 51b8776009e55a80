// The scene table: the scenes of the web view.
using System;
using System.Collections.Generic;
using BossPart;
using MissionBattle;
using UnityEngine;

public static partial class SceneTable
{
    static void WebScenes()
    {
        Scene(TFSceneManager.SIMPLE_WEBVIEW, Obj("SceneObj", typeof(SimpleWebView), typeof(AndroidScreenChecker)),
            UiRoot(), Obj(Frame));
    }
}
