/*
 * Step machines for the tutorials plus the persisted tutorial status. TutorialFSM walks an array
 * of enum values by index, and both subclasses fill it with every value of their enum, so casts
 * like (int)phase match the step index only while those values run 0, 1, 2 and so on.
 * TutorialStatus owns one machine of each kind, keeps shown tutors and first-time events as 64-bit
 * masks mirrored to local data and posted to the server, and holds the completion flags the
 * machines set when they finish.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class TutorialFSM<T>
{
    /// <summary>
    /// mCurrentStep indexes into this array; mCurrentStep equal to mSteps means past the last
    /// phase.
    /// </summary>
    private T[] mValues;
    protected int mSteps;
    protected int mCurrentStep;
    protected bool mRunning;

    public void Init(T[] values)
    {
        mValues = values;                                    
        mSteps = values.Length;
        mCurrentStep = 0;
        mRunning = false;
    }

    public virtual void Reset()
    {
        mCurrentStep = 0;
        mRunning = false;
    }

    public virtual void Start()
    {
        mRunning = true;
        mCurrentStep = 0;
    }

    public void SetStep(int step)
    {
        mCurrentStep = step;
    }

    public bool IsRunning => mRunning;

    /// <summary>
    /// False when stopped or past the last step; otherwise compares with the default comparer,
    /// which orders enums by underlying value.
    /// </summary>
    public bool IsPhase(T phase)
    {
        if (!mRunning) {
            return false;
        }
        if (mCurrentStep == mSteps) {
            return false;
        }
        return Comparer<T>.Default.Compare(mValues[mCurrentStep], phase) == 0;
    }

    /// <summary>
    /// True when running and the current phase sorts after phase, e.g. current value 3 against
    /// phase 2 gives true.
    /// </summary>
    public bool IsPhaseCompleted(T phase)
    {
        if (!mRunning) {
            return false;
        }
        return Comparer<T>.Default.Compare(mValues[mCurrentStep], phase) > 0;
    }

    public bool IsPhaseGTE(T phase)
    {
        if (!mRunning) {
            return false;
        }
        return Comparer<T>.Default.Compare(mValues[mCurrentStep], phase) >= 0;
    }

    public T GetPhase()
    {
        return mValues[mCurrentStep];
    }
}


public class MainTutorialFSM : TutorialFSM<TutorialPhase>
{
    public MainTutorialFSM()
    {
        TutorialPhase[] v = (TutorialPhase[])Enum.GetValues(typeof(TutorialPhase));
        Init(v);
    }

    /// <summary>
    /// Picks the starting phase by priority: no characters, no rounds played, a running challenge
    /// (jumps to FINISHED), no redeemed mission, else CHALLENGE; no state-changed event is sent.
    /// </summary>
    public override void Start()
    {
        mRunning = true;
        if (Singleton<CharacterManager>.Instance.Characters.Count == 0) {
            SetStep((int)TutorialPhase.UNLOCK_CHARACTER);
        } else if (Singleton<PlayerData>.Instance.Stats[PlayerStats.Field.totalRounds] == 0) {
            SetStep((int)TutorialPhase.CHOOSE_STAGE);
        } else if (Singleton<ChallengeManager>.Instance.HasRunningChallenge(CharacterManager.CurrentCharacter())) {
            SetStep((int)TutorialPhase.FINISHED);
        } else if (Singleton<MissionManager>.Instance.RedeemedMissionCount == 0) {
            SetStep((int)TutorialPhase.FIRST_MISSION);
        } else {
            SetStep((int)TutorialPhase.CHALLENGE);
        }
    }

    private void OnEnter(TutorialPhase phase)
    {
        Singleton<EventPublisher>.Instance.notifyEvent(GameEvent.TUTORIAL_STATE_CHANGED);
    }

    private void OnCompleted()
    {
        Singleton<EventPublisher>.Instance.notifyEvent(GameEvent.TUTORIAL_STATE_CHANGED);
        Singleton<PlayerData>.Instance.Tutorial.MainTutorialCompleted();
        mRunning = false;
    }

    /// <summary>
    /// Jumps straight to phase, logging analytics every call but notifying listeners only on a
    /// change; unlike Next it never completes the tutorial.
    /// </summary>
    public void DoStep(TutorialPhase phase)
    {
        Analytics.SendDesignEvent(Analytics.EventArea.NULL, "TUTORIAL", phase.ToString());
        if (phase != GetPhase()) {
            mCurrentStep = (int)phase;
            Singleton<EventPublisher>.Instance.notifyEvent(GameEvent.TUTORIAL_STATE_CHANGED);
        }
    }

    /// <summary>
    /// With five phases, Next from step 4 makes 5, which completes the tutorial in player data and
    /// stops the machine; later calls do nothing since the step already equals mSteps.
    /// </summary>
    public void Next()
    {
        if (mCurrentStep < mSteps) {
            ++mCurrentStep;
            if (mCurrentStep < mSteps) {
                OnEnter(GetPhase());
            } else {
                OnCompleted();
                mRunning = false;
            }
        }
    }
}


public class ChallengeTutFSM : TutorialFSM<FightTutorSteps>
{
    /// <summary>
    /// Help requests counted toward starting this tutorial; Tutorial compares it against three.
    /// </summary>
    int hintCounter;
    bool enabled;

    public ChallengeTutFSM()
    {
        enabled = true;
        Init((FightTutorSteps[])Enum.GetValues(typeof(FightTutorSteps)));
    }

    /// <summary>
    /// Only moves forward: a phase not after the current one returns false with no analytics, so
    /// repeated or stale steps are ignored.
    /// </summary>
    public bool DoStep(FightTutorSteps phase)
    {
        if (phase > GetPhase()) {
            Analytics.SendDesignEvent(Analytics.EventArea.NULL, "TUTORIAL", phase.ToString());
            mCurrentStep = (int)phase;
            return true;
        }
        return false;
    }

    public void Completed()
    {
        OnCompleted();
    }

    public void Enable(bool enable)
    {
        enabled = enable;
    }

    public bool IsEnabled => enabled;

    public override void Reset()
    {
        mRunning = false;
        mCurrentStep = 0;
        hintCounter = 0;
        enabled = true;
    }

    /// <summary>
    /// Also clears hintCounter, so GotoFight resets the counter that triggered it.
    /// </summary>
    public override void Start()
    {
        mRunning = true;
        hintCounter = 0;
        mCurrentStep = 0;
    }

    public int HintCounter {
        get { return hintCounter; }
        set { hintCounter = value; }
    }

    public void GotoFight()
    {
        Start();
        ShowPopupGotoFight();
    }

    public void ShowPopupGotoFight()
    {
        GameObject rootObj = GameObject.FindGameObjectWithTag("UI_Root");
        Transform t = rootObj.transform.FindChild("main/TutorGotoFight");
        UIManager.ShowViewWithDelay(t.gameObject, UIManager.OpenMode.View, 0.25f);
    }

    public void InstallEventFilter()
    {
        UICamera uiMain = UICamera.FindCameraForLayer(LayerMask.NameToLayer("UI_Main"));
        uiMain.eventFilter = EventFilter;
    }

    public void UninstallEventFilter()
    {
        UICamera uiMain = UICamera.FindCameraForLayer(LayerMask.NameToLayer("UI_Main"));
        uiMain.eventFilter = null;
    }

    /// <summary>
    /// On the first step of a running tutorial only objects inside a panel named Menu_1 get input;
    /// otherwise everything passes.
    /// </summary>
    bool EventFilter(GameObject go)
    {
        if (mRunning && mCurrentStep == 0) {
            UIPanel tl = go.GetComponentInParent<UIPanel>();
            return tl != null && tl.name == "Menu_1";
        }
        return true;
    }

    /// <summary>
    /// Drops the UI_Main input filter and sets the SECOND flag before broadcasting completion.
    /// </summary>
    void OnCompleted()
    {
        mRunning = false;
        enabled = false;
        UninstallEventFilter();
        Singleton<PlayerData>.Instance.Tutorial.SecondTutorialCompleted();
        Singleton<EventPublisher>.Instance.notifyEvent(GameEvent.TUTORIAL_TWO_COMPLETED);
    }
}


public class TutorialStatus
{
    public const int NumMatchBeforeForSecondTutor = 2;

    const int TUTORIAL_FLAG_MAIN = 1;
    const int TUTORIAL_FLAG_SECOND = 2;
    const int TUTORIAL_FLAG_COMBAT = 4;
    const int TUTORIAL_FLAG_COMBAT_2 = 8;

    public MainTutorialFSM mainTutorial;
    public ChallengeTutFSM secondTutorial;

    /// <summary>
    /// Bit n set means tutor value n was shown; values must stay below 64 because C# masks a ulong
    /// shift count to six bits.
    /// </summary>
    ulong mTutorShown;
    ulong mFTE;
    /// <summary>
    /// Set when a new bit is added; SyncHelpStatus posts only while it is true.
    /// </summary>
    bool mNeedSync;
    int mFlags;
    DataObject localData;

    public TutorialStatus(DataObject data)
    {
        mainTutorial = new MainTutorialFSM();
        secondTutorial = new ChallengeTutFSM();

        mTutorShown = 0;
        mFTE = 0;
        mNeedSync = false;
        mFlags = 0;
        localData = data;
    }

    /// <summary>
    /// Only the first call for a tutor marks the status dirty and rewrites local data; tutor 3 sets
    /// bit value 8.
    /// </summary>
    public void SetTutorShown(TutorText tutor)
    {
        ulong val = 1ul << (int)tutor;
        if ((mTutorShown & val) == 0) {
            mNeedSync = true;
            mTutorShown |= val;
            UpdateLocalData();
        }
    }

    public bool WasTutorShown(TutorText tutor)
    {
        ulong val = 1ul << (int)tutor;
        return ((mTutorShown & val) != 0);
    }

    /// <summary>
    /// Analytics fire only the first time, but a sync is always attempted; local data is not
    /// rewritten here.
    /// </summary>
    public void SetFTE(FirstTimeEvent ev)
    {
        ulong val = 1ul << (int)ev;
        if ((mFTE & val) == 0) {
            mNeedSync = true;
            mFTE |= val;
            Analytics.SendFTE(ev.ToString(), false);
        }
        SyncHelpStatus();
    }

    /// <summary>
    /// Posts both masks and clears the dirty flag right after Send; forceNow turns off background
    /// sending.
    /// </summary>
    public void SyncHelpStatus(bool forceNow = false)
    {
        if (mNeedSync) {
            ChallengeCommand cmd = new ChallengeCommand(HttpVerb.Post, "/me/tutor");
            cmd.SetArg("hints", mTutorShown);
            cmd.SetArg("fte", mFTE);
            cmd.background = !forceNow;
            cmd.Send();
            mNeedSync = false;
        }
    }

    /// <summary>
    /// Replaces masks and flags with server values, defaulting to 0; SyncState later ORs locally
    /// stored bits back in.
    /// </summary>
    public void ParseFromJSON(BC_Json.JsonObject data)
    {
        mTutorShown = data.ParseULong("hints", 0);
        mFTE = data.ParseULong("fte", 0);
        mFlags = data.ParseInt("tutorial", 0);
    }

    /// <summary>
    /// Under two arena matches the main tutorial starts unless its flag is set; from two on the
    /// flag is set without running it. The challenge tutorial stays enabled only while its flag is
    /// clear.
    /// </summary>
    public void SyncState()
    {
        ReadFromPrefs();
        if (PlayerData.Instance.Stats[PlayerStats.Field.totalMatchArena] < TutorialStatus.NumMatchBeforeForSecondTutor) {
            if ((mFlags & TUTORIAL_FLAG_MAIN) == 0) {
                mainTutorial.Start();
            }
        } else {
            SetTutorialFlag(TUTORIAL_FLAG_MAIN);
        }
        secondTutorial.Enable((mFlags & TUTORIAL_FLAG_SECOND) == 0);
        UpdateLocalData();
    }

    public bool Completed {
        get { return ((mFlags & TUTORIAL_FLAG_MAIN) != 0); }
    }
    public bool ChallengeTutorialCompleted {
        get { return ((mFlags & TUTORIAL_FLAG_SECOND) != 0); }
    }

    public bool CombatTutorialCompleted {
        get { return ((mFlags & TUTORIAL_FLAG_COMBAT_2) != 0); }
        set {
            if (value) {
                mFlags |= TUTORIAL_FLAG_COMBAT_2;
            } else {
                mFlags &= ~TUTORIAL_FLAG_COMBAT_2;
            }
        }
    }

    public void MainTutorialCompleted()
    {
        SetTutorialFlag(TUTORIAL_FLAG_MAIN);
        PlayerData.Instance.Tutorial.SyncHelpStatus();
    }

    public void SecondTutorialCompleted()
    {
        SetTutorialFlag(TUTORIAL_FLAG_SECOND);
        PlayerData.Instance.Tutorial.SyncHelpStatus();
    }

    void SetTutorialFlag(int flag)
    {
        mFlags |= flag;
    }

    void ResetTutorialFlag(int flag)
    {
        mFlags &= ~flag;
    }

    /// <summary>
    /// Clears memory only; local data keeps its stored masks until UpdateLocalData runs again.
    /// </summary>
    public void Reset()
    {
        mTutorShown = 0;
        mFTE = 0;
        mNeedSync = false;
        mFlags = 0;
        mainTutorial.Reset();
        secondTutorial.Reset();
    }

    /// <summary>
    /// Masks are stored as signed longs; casting back to ulong keeps the bit pattern, so bit 63
    /// survives.
    /// </summary>
    void ReadFromPrefs()
    {
        if (localData.HasKey("WBC_hints")) {
            mTutorShown |= (ulong)localData.GetLong("WBC_hints");
        }
        if (localData.HasKey("WBC_fte")) {
            mFTE |= (ulong)localData.GetLong("WBC_fte");
        }
    }

    void UpdateLocalData()
    {
        localData.SetLong("WBC_hints", (long)mTutorShown);
        localData.SetLong("WBC_fte", (long)mFTE);
    }
}
