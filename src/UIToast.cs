/*
 * Shows one toast at a time for training, mission and healing events, as well as for messages
 * enqueued directly. Each event gets a localized title and message, built from the ToastMessage
 * entry whose context matches. Events that arrive while a toast is showing wait in messageQueue. A
 * DOTween sequence slides the toast in, holds it, slides it out, and on completion calls
 * NextMessage. NextMessage recycles the finished event into a pool and either shows the next one
 * or hides the view.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class UIToast : MonoBehaviour, EventPublisher.Listener
{
    /// <summary>
    /// Read only by BuildSequence, which runs once, so changing these after the first toast has no
    /// effect on the restarted sequence.
    /// </summary>
    public float toastDisplayTime = 2.0f;
    public float toastInterval = 0.5f;
    public float toastTweenTime = 1.0f;
    public float toastFadeTime = 1.0f;

    /// <summary>
    /// Added to anchor's local y; the toast moves from the start position to the end position and
    /// back.
    /// </summary>
    public float startOffset;
    public float endOffset;
    public GameObject toastView;
    public Transform anchor;

    /// <summary>
    /// Holds events waiting while one is shown; pool holds spare events for CreateEvent, seeded
    /// with five in Awake and refilled by RecycleEvent.
    /// </summary>
    private IntrusiveQueue<UIToastEvent> messageQueue;
    private IntrusiveQueue<UIToastEvent> pool;
    private Sequence toastTween;
    private UIToastEvent currentEvent;

    private List<ToastMessage> messages;

    private static UIToast instance;

    /// <summary>
    /// Resolved lazily by finding a GameObject named UIToast; OnDestroy clears the cache so the
    /// next access searches again.
    /// </summary>
    private static UIToast _instance
    {
        get
        {
            if (instance == null)
            {
                instance = GameObject.Find("UIToast").GetComponent<UIToast>();
            }
            return instance;
        }
    }

    void Awake()
    {
        messageQueue = new IntrusiveQueue<UIToastEvent>();
        pool = new IntrusiveQueue<UIToastEvent>();
        for(int i = 0; i < 5; i++)
        {
            var newEv = new UIToastEvent();
            newEv.index = i;
            pool.Enqueue(newEv);
        }

        EventPublisher.Register(this, GameEvent.TRAINING_COMPLETED,
            GameEvent.MISSION_COMPLETED, GameEvent.CHARACTER_HEALED);

        // messages is assigned only when a GameDatabase instance exists, and FindMessage reads
        // from it.
        if (Singleton<GameDatabase>.Instance != null)
        {
            messages = Singleton<GameDatabase>.Instance.ToastMessages;
        }
    }

    void OnDestroy()
    {
        instance = null;
        EventPublisher.Unregister(this);

        if (toastTween != null)
        {
            toastTween.Kill();
            toastTween = null;
        }
    }

    public void OnPublisherEvent(GameEvent eventID, params object[] param)
    {
        if (eventID == GameEvent.TRAINING_COMPLETED)
        {
            // param[0] is cast with as, so a payload of another type reaches AddTrainingEvent as
            // null.
            var taskCompleted = param[0] as TrainingTask;
            AddTrainingEvent(taskCompleted);
        }
        else if (eventID == GameEvent.MISSION_COMPLETED)
        {
            var mission = param[0] as MissionDesc;
            AddMissionEvent(mission);
        }
        else if (eventID == GameEvent.CHARACTER_HEALED)
        {
            AddHealedEvent();
        }
    }

    public void AddMissionEvent(MissionDesc mission)
    {
        // The missions entry supplies the title key and a message pattern filled with the
        // mission's name, then its location.
        var ev = new UIToastEvent(null, FindMessage("missions"));
        ev.localizedTittle = TextManager.GetText(ev.toastParams.title);

        var location = TextManager.GetSubText(mission.id, (int)LOCALIZABLE_FIELD.LOCATION);
        var mission_name = TextManager.GetSubText(mission.id, (int)LOCALIZABLE_FIELD.NAME);
        ev.localizedMessage = TextManager.GetFormattedText(ev.toastParams.message,
            mission_name, location);

        EnqueueMessage(ev);
    }

    public void AddHealedEvent()
    {
        var ev = new UIToastEvent(null, FindMessage("injuries"));
        ev.localizedTittle = TextManager.GetText(ev.toastParams.title);

        ev.localizedMessage = TextManager.GetText(ev.toastParams.message);
        EnqueueMessage(ev);
    }

    public void AddTrainingEvent(TrainingTask training)
    {
        // The character is kept on the event so OnToastImpression can open that boxer.
        var ev = new UIToastEvent(training.character, FindMessage("trainings"));
        ev.localizedTittle = TextManager.GetText(ev.toastParams.title);
        var cost = TextManager.GetText(training.subActivity.activity_id);
        ev.localizedMessage = TextManager.GetFormattedText(ev.toastParams.message, cost);
        EnqueueMessage(ev);
    }

    /// <summary>
    /// Routes to the scene's UIToast through _instance rather than this. The ToastMessage is built
    /// directly, so FindMessage is never consulted, and title and text are shown as given.
    /// </summary>
    public void EnqueueMessage(string title, string text, string link, float duration = 0f)
    {
        var ev = _instance.CreateEvent(link, null,
            new ToastMessage(title, text, link, duration));
        ev.localizedTittle = title;
        ev.localizedMessage = text;
        _instance.EnqueueMessage(ev);
    }

    public void EnqueueMessage(UIToastEvent ev)
    {
        // A zero duration is treated as unset and takes toastDisplayTime.
        if(ev.toastParams.duration == 0f)
        {
            ev.toastParams.duration = toastDisplayTime;
        }
        // Shows at once only when nothing is showing and nothing waits, so events keep their
        // arrival order.
        if (currentEvent == null && messageQueue.Count == 0)
        {
            ShowMessage(ev);
        }
        else
        {
            messageQueue.Enqueue(ev);
        }
    }

    /// <summary>
    /// A linear search that returns the first entry whose context matches, or null.
    /// </summary>
    private ToastMessage FindMessage(string ctx)
    {
        foreach(var m in messages)
        {
            if(m.context == ctx)
            {
                return m;
            }
        }
        return null;
    }

    public class UIToastEvent : IntrusiveListNode<UIToastEvent>
    {
        public ToastMessage toastParams;
        public Character boxer;
        public string localizedMessage;
        public string localizedTittle;
        public UIToastEvent()
        {
            toastParams = null;
            boxer = null;
        }
        public UIToastEvent(Character c, ToastMessage m)
        {
            toastParams = m;
            boxer = c;
        }
    }

    /// <summary>
    /// An explicit message wins over a lookup by ctx. A pooled event is reused when Dequeue gives
    /// one, and a new one is allocated otherwise.
    /// </summary>
    UIToastEvent CreateEvent(string ctx, Character boxer = null, ToastMessage message = null)
    {
        if (message == null)
        {
            message = FindMessage(ctx);
        }
        var ev = pool.Dequeue();
        if (ev == null)
        {
            ev = new UIToastEvent();
        }
        ev.toastParams = message;
        ev.boxer = boxer;
        return ev;
    }

    /// <summary>
    /// Clears references so a pooled event holds no character or message. Events allocated by the
    /// Add methods also end up here, so the pool can grow past five.
    /// </summary>
    void RecycleEvent(UIToastEvent ev)
    {
        ev.boxer = null;
        ev.toastParams = null;
        pool.Enqueue(ev);
    }


    /// <summary>
    /// Resumes the queue when NextMessage ran while disabled and left messages waiting.
    /// </summary>
    void OnEnable()
    {
        if (messageQueue != null && messageQueue.Count > 0 && currentEvent == null)
        {
            ShowMessage(messageQueue.Dequeue());
        }
    }

    void BuildSequence()
    {
        if (toastTween != null)
        {
            toastTween.Kill();
            toastTween = null;
        }

        // With the defaults the toast jumps to startPos, waits 0.5 s, enables its collider, slides
        // to endPos over 1 s, holds 2 s, slides back over 1 s and disables the collider: 4.5 s per
        // toast.
        toastTween = DOTween.Sequence();

        // Variables
        var startPos = anchor.localPosition.y + startOffset;
        var endPos = anchor.localPosition.y + endOffset;

        //Offset the toast before we show it;
        toastTween.Append(toastView.transform.DOLocalMoveY(startPos, 0f));
        toastTween.AppendInterval(toastInterval);
        toastTween.AppendCallback(() =>
        {
            toastView.GetComponent<Collider>().enabled = true;
        });
        toastTween.Append(toastView.transform.DOLocalMoveY(endPos, toastTweenTime));
        // Inserted at time toastInterval, the fade from alpha 0 to 1 runs alongside the upward
        // slide instead of after it.
        toastTween.Insert(toastInterval, DOTween.To((value) => { toastView.GetComponent<UIPanel>().alpha = value; }, 0, 1, toastFadeTime));
        toastTween.AppendInterval(toastDisplayTime);

        toastTween.Append(toastView.transform.DOLocalMoveY(startPos, toastTweenTime));
        toastTween.AppendCallback(() =>
        {
            toastView.GetComponent<Collider>().enabled = false;
        });
        toastTween.OnComplete(NextMessage);
        // Turning auto-kill off and pausing keep the sequence alive, so ShowMessage can Restart
        // and Play it for each toast.
        toastTween.SetAutoKill(false);
        toastTween.Pause();
        toastTween.SetId("UIToast");
    }

    void ShowMessage(UIToastEvent ev)
    {
        // currentEvent marks the toast as busy; EnqueueMessage queues new events while it is set.
        currentEvent = ev;
        if (!toastView.activeSelf)
        {
            toastView.SetActive(true);
        }
        Transform go = toastView.transform;
        UITools.SetLabelText(go, "txt_title", ev.localizedTittle);
        UITools.SetLabelText(go, "txt_message", ev.localizedMessage);

        if (toastTween == null)
        {
            BuildSequence();
        }
        else
        {
            toastTween.Restart();
        }
        toastTween.Play();
    }

    void NextMessage()
    {
        // Runs from the sequence's OnComplete; the finished event returns to the pool before the
        // next one is shown.
        RecycleEvent(currentEvent);
        
        currentEvent = null;
        // When the component is disabled or inactive, waiting messages stay queued for OnEnable.
        if (enabled && gameObject.activeSelf)
        {
            if (messageQueue.Count > 0)
            {
                ShowMessage(messageQueue.Dequeue());
            }
            else
            {
                toastView.SetActive(false);
            }
        }
    }

    void OnToastImpression()
    {
        // The context chooses where to go: trainings opens the boxers screen for the stored
        // character, missions opens missions, and any other context does nothing.
        if(currentEvent != null && currentEvent.toastParams.context != null)
        {
            switch (currentEvent.toastParams.context)
            {
                case "trainings":
                    MainMenu.GetInstance().GoToBoxers(currentEvent.boxer);
                    break;
                case "missions":
                    MainMenu.GetInstance().GoToMissions();
                    break;
            }
        }
    }
}
