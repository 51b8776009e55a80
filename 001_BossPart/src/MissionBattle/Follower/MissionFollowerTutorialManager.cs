/*
 * Loads the tutorial message text from streaming assets, parses it into a key-to-text dictionary,
 * and runs one scripted event at a time that is polled every frame. Start launches two coroutines.
 * InitTextData reads the raw text, and InitTextJson waits for it, parses it and then sets
 * LoadComplete. SetTalkEvent stops world time and registers an event through SetEvent. When the
 * event's begin term passes, ExecuteEvent opens a CaptionWindow with the looked-up messages. The
 * event then waits until a page has been clicked and the window has closed, and restores world
 * time. A pool of finger icons under followerTutorialRoot is moved and animated by the
 * SetMoveFingerIcon overloads.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

namespace MissionBattle.Follower
{
    public class MissionFollowerTutorialManager : BaseSingleton<MissionFollowerTutorialManager> 
    {
        [SerializeField]
        GameObject followerTutorialRoot;

	    public static bool TutorialFlag = true;

        [HideInInspector]
	    public WorldTimeManager worldTimeManager;

	    protected GameObject prefFingerIcon;
	    /// <summary>
	    /// Five pooled icons built by SetFingerIcon; the index overload of SetMoveFingerIcon can
	    /// address any of them (index 0–4), while the other overload only ever moves the first.
	    /// </summary>
	    protected GameObject[] fingerIcons = new GameObject[5];
        [HideInInspector]
	    public CaptionWindow captionWindow;

        /// <summary>
        /// Set by CallbackNext and cleared when a talk event's main action opens its window;
        /// together with a null captionWindow it marks the conversation as finished.
        /// </summary>
        protected bool isClick = false;
        public bool LoadComplete;

        public bool WaitAllStep { get; set;}
        /// <summary>
        /// True from the frame the begin term passes until every end term passes; the end check in
        /// ExecuteEvent only runs while it is true.
        /// </summary>
        public bool IsEventFire{ get; set;}

	    protected Dictionary<string, object> messageDict;
        public Dictionary<string, object> MessageDict
        {
            get
            {
                // Parses on first access if InitTextJson has not filled the dictionary yet, so the
                // text itself must already have been loaded.
                if (messageDict == null)
                {
                    Debug.Log("tutorialMessage  ::::::  "+tutorialMessage);
                    messageDict = DataSerializer.Deserialize(tutorialMessage);
                }
                return messageDict;
            }
        }

        private string tutorialMessage;

        protected EventTerm clickedTerm;
        protected Action clickedAction;

        protected EventTerm openedEventTerm;
        protected Action openedAction;

        protected EventTerm updateEventTerm;
        protected Action updateAction;

        /// <summary>
        /// beginTerm, endTerm, mainAction and endAction hold a single pending event; each SetEvent
        /// call overwrites whatever was pending.
        /// </summary>
        private EventTerm beginTerm;
        private EventTerm endTerm;

        private Action mainAction;
        private Action endAction;

        /// <summary>
        /// Both coroutines start in the same frame; InitTextJson polls each frame until
        /// InitTextData has assigned tutorialMessage, so LoadComplete only becomes true after the
        /// text is read and parsed.
        /// </summary>
        void Start(){
            Debug.Log("MissionFollowerTutorialManager :: Awake()");
            StartCoroutine (InitTextData ());
            StartCoroutine (InitTextJson ());
        }

        /// <summary>
        /// Must run before SetTalkEvent, because worldTimeManager is only assigned here and
        /// SetTalkEvent calls it immediately.
        /// </summary>
        protected void InitTutorialData (Dictionary<string, object> data = null)
	    {
            Awake();
		    SetFingerIcon ();

            worldTimeManager = WorldTimeManager.Instance;
	    }

	    private IEnumerator InitTextData()
	    {
            string filePath=System.IO.Path.Combine(Application.streamingAssetsPath, "tutorial_battle_message.txt");
            // A URL-style path (for example one with a jar: or http: scheme) cannot be read with
            // System.IO, so it is fetched through WWW; a plain file path is read synchronously.
            if (filePath.Contains("://"))
            {
                using (WWW www = new WWW(filePath))
                {
                    yield return www;
                    tutorialMessage = www.text;
                }
            }
            else
            {
                tutorialMessage=System.IO.File.ReadAllText(filePath);
            }

		    DebugUtils.Log("tutorialMessage : " + tutorialMessage);
		    DebugUtils.Log("char length : " + tutorialMessage.Length);
		    yield return null;
	    }

        private IEnumerator InitTextJson(){
            Debug.Log("InitTextJson AAA");
            while(tutorialMessage == null) {
                yield return null;
            }
            Debug.Log("InitTextJson BBB");

            messageDict = DataSerializer.Deserialize(tutorialMessage);
            LoadComplete = true;
        }

        /// <summary>
        /// Each icon is parented to followerTutorialRoot, scaled to 0.7, centred and hidden, so
        /// followerTutorialRoot must be assigned before this runs.
        /// </summary>
        private void SetFingerIcon()
        {
            prefFingerIcon = ResourceLoader.Load<GameObject>("Prefabs/Quest/FingerIcon");
            for (int i = 0; i < fingerIcons.Length; i++) {
                fingerIcons[i] = Instantiate(prefFingerIcon) as GameObject;
                fingerIcons[i].transform.parent = followerTutorialRoot.transform;
                fingerIcons[i].transform.localScale = Vector3.one * 0.7f;
                fingerIcons[i].transform.localPosition = Vector3.zero;
                fingerIcons[i].SetActive(false);
            }
        }

        //  プレハブで即時アニメーションを開始する
        protected void SetMoveFingerIcon(Vector3 position, Vector3 rotation, bool localFlag=false)
        {
            // localFlag chooses parent-space or world-space placement; the rotation is always
            // applied as a local rotation.
            if (localFlag) {
                fingerIcons[0].transform.localPosition = position;
            } else {
                fingerIcons[0].transform.position = position;
            }
            fingerIcons[0].transform.localRotation = Quaternion.Euler(rotation.x, rotation.y, rotation.z);
            GameObject finger = fingerIcons[0].transform.FindChild ("Sprite").gameObject;
            AlwaysAnimation alwaysAnimation = finger.GetComponent<AlwaysAnimation>();
            finger.GetComponent<UISprite>().MarkAsChanged();
            if(alwaysAnimation == null){
                alwaysAnimation = finger.AddComponent<AlwaysAnimation>();
            }
            Animation anim = finger.GetComponent<Animation>();
            // The callback plays the "FingerIcon" clip once and then unregisters itself by passing
            // null, so one call here yields one animation run.
            alwaysAnimation.SetCountStart(() => {
                anim.wrapMode = WrapMode.Once;
                anim.Play("FingerIcon");
                finger.GetComponent<AlwaysAnimation>().SetCountStart(null);
            });
        }

        //  プレハブで即時アニメーションを開始する
        protected void SetMoveFingerIcon(Vector3 position, Vector3 rotation,int index)
        {
            // Always places the icon in world space and skips the MarkAsChanged refresh done by
            // the other overload.
            fingerIcons[index].transform.position = position;
            fingerIcons[index].transform.localRotation = Quaternion.Euler(rotation.x, rotation.y, rotation.z);
            GameObject finger = fingerIcons[index].transform.FindChild ("Sprite").gameObject;
            AlwaysAnimation alwaysAnimation = finger.GetComponent<AlwaysAnimation>();
            if(alwaysAnimation == null){
                alwaysAnimation = finger.AddComponent<AlwaysAnimation>();
            }
            Animation anim = finger.GetComponent<Animation>();
            alwaysAnimation.SetCountStart(() => {
                anim.wrapMode = WrapMode.Once;
                anim.Play("FingerIcon");
                finger.GetComponent<AlwaysAnimation>().SetCountStart(null);
            });
        }
        protected void OpenCaptionWindow(List<string> mes_list)
	    {
		    OpenCaptionWindow(mes_list.ToArray());
	    }

	    protected void OpenCaptionWindow(params string[] messages)
	    {
            Debug.Log("OpenCaptionWindow");
		    // A new CaptionWindow component is added on every open; CallbackClose destroys it and
		    // nulls the field, which is what the talk event's end term waits for.
		    captionWindow = gameObject.AddComponent<CaptionWindow>();
		    captionWindow.Open(messages, CallbackNext, CallbackClose, 850f, 200f);

            // The opened hook is checked only once, right after the window opens.
            if (openedEventTerm != null && openedAction != null)
            {
                if (openedEventTerm())
                {
                    openedAction();
                }
            }
	    }

	    private void CallbackNext ()
	    {
		    DebugUtils.Log("next");
		    isClick = true;

            if (clickedTerm != null && clickedAction != null)
            {
                if (clickedTerm())
                {
                    clickedAction();
                }
            }
	    }

	    private void CallbackClose ()
	    {
		    DebugUtils.Log("close");
		    // Unity's Destroy takes effect at the end of the frame, so the field is cleared
		    // explicitly afterwards; the click hook still runs while the field holds the window.
		    Destroy(captionWindow);

            if (clickedTerm != null && clickedAction != null)
            {
                if (clickedTerm())
                {
                    clickedAction();
                }
            }

		    captionWindow = null;
	    }

	    /// <summary>
	    /// World time stops as soon as the event is registered, not when its begin term passes.
	    /// Each key found in MessageDict is replaced by its text and any other key is shown as is,
	    /// e.g. keys ("intro_1", "Hello") with only intro_1 present give [text of intro_1,
	    /// "Hello"].
	    /// </summary>
	    protected void SetTalkEvent(MissionFollowerTutorialManager.EventTerm beginTerm, Action endAction, params string[] keys)
	    {
            worldTimeManager.SetStopTime();
            SetEvent(beginTerm,
            () =>
            {
                isClick = false;
                List<string> keyList = new List<string>();
                foreach (var key in keys)
                {
                    if (MessageDict.ContainsKey(key))
                        keyList.Add(MessageDict[key].ToString());
                    else
                        keyList.Add(key);
                }
                OpenCaptionWindow(keyList);
                
                // Clearing mainAction keeps ExecuteEvent from opening another window on later
                // frames while beginTerm is still true.
                mainAction = null;
            },
            () =>
            {
                // Restores default world time on the same check that reports the talk as finished.
                bool ret = isClick && captionWindow == null;
                if(isClick && captionWindow == null){
                    worldTimeManager.SetDefaultTime();
                }

                return ret;
            }, endAction);
	    }

	    protected void SetTalkEvent(MissionFollowerTutorialManager.EventTerm beginTerm, Action endAction, List<string> keys)
	    {
		    SetTalkEvent(beginTerm, endAction, keys.ToArray());
	    }

	    protected void SetOnClickMessageEvent(EventTerm term, Action action)
	    {
		    clickedTerm = term;
		    clickedAction = action;
	    }

	    protected void SetWindowOpendMessageEvent(EventTerm term, Action action)
	    {
		    openedEventTerm = term;
		    openedAction = action;
	    }

        protected void SetUpdateEvent(EventTerm term, Action action)
        {
            updateEventTerm = term;
            updateAction = action;
        }

        public delegate bool EventTerm();

        /// <summary>
        /// With no endTerm the begin term doubles as the end condition, so the event can finish on
        /// the same frame it fires.
        /// </summary>
        protected void SetEvent(EventTerm beginTerm, Action mainAction, EventTerm endTerm = null, Action endAction = null)
        {
            this.beginTerm = beginTerm;
            this.mainAction = mainAction;
            this.endTerm = (endTerm == null) ? beginTerm : endTerm;
            this.endAction = endAction;
        }

        void Update()
        {
            ExecuteEvent();
            if (WaitAllStep)
            {
                return;
            }
        }

        private void ExecuteEvent()
        {
            // Checked every frame; while it stays true, mainAction runs each frame until something
            // sets it to null.
            if (beginTerm != null && beginTerm())
            {
                IsEventFire = true;
                if (mainAction != null)
                {
                    mainAction();
                }
            }

            if (IsEventFire && endTerm != null)
            {
                bool allGreenLight = true;
                // endTerm may be a multicast delegate; invoking it directly would only return the
                // last target's result, so every target is called and all must return true,
                // stopping at the first false.
                foreach (EventTerm et in endTerm.GetInvocationList())
                {
                    if (!et())
                    {
                        allGreenLight = false;
                        break;
                    }
                }
                if (allGreenLight)
                {
                    // endTerm and endAction are kept, but with IsEventFire false the end check no
                    // longer runs until a new event fires.
                    beginTerm = null;
                    mainAction = null;

                    IsEventFire = false;

                    if (endAction != null)
                    {
                        endAction();
                    }
                }
            }
        }

        protected virtual void OnDestroy()
        {
            worldTimeManager = null;
            prefFingerIcon = null;

            // Clears the static singleton reference so a later instance can register itself.
            BaseSingleton<MissionFollowerTutorialManager>.instance = null;
        }
    }
}
