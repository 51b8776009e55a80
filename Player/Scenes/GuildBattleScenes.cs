// The scene table: the scenes of the guild battle.
using System;
using System.Collections.Generic;
using BossPart;
using MissionBattle;
using UnityEngine;

public static partial class SceneTable
{
    static void GuildBattleScenes()
    {
        // GvGSceneHandler adds GvGManager (or the tutorial) itself; they and their HUD parts find
        // the panels below by path.
        Scene("GuildBattle", Obj("SceneObj", typeof(GvGSceneHandler)), UiRoot(), GvgHud(),
            Obj(UIManager.UICAMERA_PATH, typeof(Camera), typeof(UICamera)), Obj(UIManager.UICAMERA_PATH + "Frame"),
            MainCamera("Main Camera"), Obj("GvGStatusIconManager", typeof(GvGStatusIconManager)),
            // GvGStatusIconDetail copies its first icon and reads each copy's "Count" label.
            Obj("GvGStatusIconManager/ownIconDetail/icon0/Count", typeof(UILabel)),
            Obj("GvGStatusIconManager/rivalIconDetail/icon0/Count", typeof(UILabel)));
    }

    static Action GvgHud()
    {
        string main = Frame + "MainPanel/", top = main + "Anchor Top/", buttons = main + "Anchor Bottom Left/Buttons/";
        string own = main + "Anchor Bottom/OwnStatus/", logs = Frame + "LogsPanel/Anchor Bottom Right/Logs";
        return Group(Obj(Frame + "FrontPanel/Anchor Left"), Obj(Frame + "BackPanel"), Obj(Frame + "TargetMarkPanel"),
            Obj(Frame + "PanelCutin/Anchor Bottom Left"),
            Obj(Frame + "LogsPanel", typeof(GuildBattleChatWindow), typeof(UIPanel)),
            Obj(logs, typeof(UIWidget)), Obj(logs + "/LogsView/WindowFrame"),
            Obj(logs + "/LogsView/ScrollPanel", typeof(UIPanel), typeof(UIScrollView)),
            Obj(logs + "/LogsView/ScrollPanel/Grid", typeof(UITable)),
            Obj(top + "TimeLabel", typeof(UILabel)), Obj(top + "BarObjectSprite"),
            GuildStatus(top + "OwnGuildStatus/", "Own", "OnClickOwnStatusButton"), GuildStatus(top + "RivalGuildStatus/", "Rival", "OnClickRivalStatusButton"),
            Obj(main + "Anchor Top Left"), Obj(main + "BGTexture", typeof(UITexture)), Obj(main + "Cutin"),
            Obj(buttons + "AttackSkillButton", typeof(UIButton)), Obj(buttons + "SupportSkillButton", typeof(UIButton)),
            Obj(buttons + "AwakeSkillButton", typeof(UIButton), typeof(BoxCollider)), Obj(buttons + "AwakeSkillButton/Background", typeof(UISprite)),
            Obj(buttons + "ItemButton", typeof(UIButton)), Obj(buttons + "ItemButton_Count", typeof(GvgItemUI), typeof(UIButton)),
            // RestTimeController gives the revival button its handlers when the ship can be revived;
            // it fades the button's sprite in with that sprite's TweenColor.
            Obj(buttons + "RevivalButton/Background", typeof(UISprite), typeof(TweenColor)),
            // The menu (GvGUIManager's GvgMenuButtonWindow, closed at first) holds the camera change,
            // home and close buttons; the menu button opens it. The home button's press and release go
            // to their handlers too, and its click asks whether to leave the battle for My Page.
            Obj(main + "Anchor Bottom/GvGMenuButton/Panel_Background/CameraChangeButton", typeof(UIButton)),
            Obj(main + "Anchor Bottom/GvGMenuButton/Panel_Background/Home Button", typeof(UIButton)),
            Hidden(main + "Anchor Bottom/GvGMenuButton"), Obj(main + "Anchor Bottom Right/MenuButton", typeof(UIButton)),
            MessageButton(main + "Anchor Bottom Right/MenuButton", "SceneObj", "OnClickMenuWindowOpen"),
            MessageButton(main + "Anchor Bottom/GvGMenuButton/Panel_Background/Home Button", "SceneObj", "OnClickHomeButton"),
            MessageOn(UIButtonMessage.Trigger.OnPress, main + "Anchor Bottom/GvGMenuButton/Panel_Background/Home Button", "SceneObj", "OnPressHomeButton"),
            MessageOn(UIButtonMessage.Trigger.OnRelease, main + "Anchor Bottom/GvGMenuButton/Panel_Background/Home Button", "SceneObj", "OnReleaseHomeButton"),
            Obj(main + "Anchor Bottom/GvGMenuButton/Panel_Background/CloseButton", typeof(UIButton)),
            MessageButton(main + "Anchor Bottom/GvGMenuButton/Panel_Background/CloseButton", "SceneObj", "OnClickMenuWindowClose"),
            // The tutorial's pointing finger.
            Obj(Frame + "FingerPanel"),
            // The HUD's buttons send the pressed button to the handlers of GvGUIManager (added to SceneObj
            // with GvGManager) or, in the tutorial, of GvGTutorialManager, as UIButtonMessage does.
            MessageButton(buttons + "AttackSkillButton", "SceneObj", "OnClickShowAttackSkillButton"),
            MessageButton(buttons + "SupportSkillButton", "SceneObj", "OnClickShowSupportSkillButton"),
            MessageButton(buttons + "AwakeSkillButton", "SceneObj", "OnClickShowAwakeSkillButton"),
            MessageButton(buttons + "ItemButton", "SceneObj", "OnClickShowItemButton"),
            MessageButton(buttons + "ItemButton_Count", "SceneObj", "OnClickDirectUseItem"),
            MessageButton(main + "Anchor Bottom/GvGMenuButton/Panel_Background/CameraChangeButton", "SceneObj", "OnChangeCamera"),
            // The chat's input posts what is typed (GvGChatInputReceiver.OnSubmit reads UIInput.current).
            Obj(logs + "/Buttons/CommentInputButton", typeof(UIInput), typeof(GvGChatInputReceiver)),
            Obj(logs + "/Buttons/CommentInputButton/Background", typeof(UISprite)),
            Submit(logs + "/Buttons/CommentInputButton", typeof(GvGChatInputReceiver), "OnSubmit"),
            // The log button switches the log between chat, actions and both (ChatAndActionLogController).
            Obj(logs + "/Buttons/ChangeLogButton", typeof(UIButton)), MessageButton(logs + "/Buttons/ChangeLogButton", "SceneObj", "OnClickChangeLogButton"),
            Obj(own + "HP/HPLabel", typeof(UILabel)), Obj(own + "HP/HPGauge", typeof(UISprite)),
            Obj(own + "TP/TPLabel", typeof(UILabel)), Obj(own + "TP/TPGauge", typeof(UISprite)),
            Obj(own + "AssistIcon_Player", typeof(UIGrid)), Icons(own + "AssistIcon_Player/Icon", 3, false));
    }

    /// The UIInput at path, its onSubmit calling the method of its component of the given type.
    static Action Submit(string path, Type type, string method) => () =>
    {
        Make(path);
        settings.Add(() => ((UIInput)At(path, typeof(UIInput))).onSubmit.Add(new EventDelegate((MonoBehaviour)At(path, type), method)));
    };

    /// A UIButtonMessage of the object at path that sends the method to the target on the trigger
    /// given (a click, a press or a release), beside the object's other messages.
    static Action MessageOn(UIButtonMessage.Trigger trigger, string path, string target, string method) => () =>
    {
        Make(path);
        settings.Add(() =>
        {
            UIButtonMessage m = Make(path).AddComponent<UIButtonMessage>();
            m.target = Make(target);
            m.functionName = method;
            m.trigger = trigger;
        });
    };

    /// A guild's status block at the top of the guild battle's main panel ("Own" or "Rival").
    static Action GuildStatus(string path, string side, string statusHandler)
    {
        string capital = path + "Capital " + side, countdown = path + "AwakeningSkill_Countdown";
        // Its status button opens the field status window with the guild's members and ships.
        return Group(Obj(path + "GuildName", typeof(UILabel)), Obj(path + "StatusButton", typeof(UIButton)),
            MessageButton(path + "StatusButton", "SceneObj", statusHandler), Obj(path + "AssistIcon_All", typeof(UIGrid)),
            Icons(path + "AssistIcon_All/Icon", 4, true), Obj(capital, typeof(Animation)),
            Obj(capital + "/Capital Sprite " + side, typeof(UISprite)),
            Obj(path + "GP/GPLabel", typeof(UILabel)), Obj(path + "GP/GPGauge", typeof(UISlider), typeof(UISprite)),
            Obj(path + "AwakeningSkill_Time/Gauge_RestTime", typeof(UISprite)),
            Obj(path + "AwakeningSkill_Time/Label_Caption", typeof(UILabel)), Obj(countdown, typeof(Animator)),
            Obj(countdown + "/Animation/Label_SkillName", typeof(UILabel)),
            Obj(countdown + "/Animation/Label_RestTIme", typeof(UILabel)),
            Obj(countdown + "/Animation/Label_Status", typeof(UILabel)),
            Obj(countdown + "/Animation/Label_Status/Background", typeof(UISprite)),
            Obj(countdown + "/Animation/Sound/SE_FadeIn", typeof(AudioSource)),
            Obj(countdown + "/Animation/Sound/SE_CountDown", typeof(AudioSource)));
    }

    /// The status icons "Icon0".."Icon<n-1>" that GvGStatusIcon finds by number (a guild's with a count label).
    static Action Icons(string path, int n, bool counted) => () =>
    {
        for (int i = 0; i < n; i++)
        {
            Make(path + i, typeof(UISprite));
            if (counted) Make(path + i + "/Count", typeof(UILabel));
        }
    };
}
