/*
 * Scene singleton in front of the tutorial state held in player data: it queues tutorial and help
 * popups as ShowTutorScreenAction events, drives the arrow widgets under tutorPanel, and decides
 * when the challenge tutorial starts. Help screens appear only after the main tutorial is
 * completed, and a help request can instead bump the hint counter and start the challenge tutorial
 * once that counter reaches three.
 */
using System;
using UnityEngine;

public class Tutorial : SingletonMonobehavior<Tutorial>
{
    const int HINTS_BEFORE_SHOW_CHALLENGE_TUTOR = 3;
    public const float DEFAULT_DIALOG_DELAY = .25f;

    public GameObject tutorPopup;
    public Transform tutorPanel;

    internal TutorialStatus tutorialStatus;

    protected override void Awake()
    {
        persist = false;
        tutorialStatus = PlayerData.Instance.Tutorial;
        base.Awake();
    }

    public MainTutorialFSM MainTutorial {
        get { return tutorialStatus.mainTutorial; }
    }
    public ChallengeTutFSM SecondTutorial {
        get { return tutorialStatus.secondTutorial; }
    }

    public bool WasTutorShown(TutorText tutor)
    {
        return tutorialStatus.WasTutorShown(tutor);
    }

    public bool TutorialInProgress {
        get { return tutorialStatus.mainTutorial.IsRunning || tutorialStatus.secondTutorial.IsRunning; }
    }

    /// <summary>
    /// True only when the challenge tutorial is neither enabled nor running and at least three
    /// hints have been counted.
    /// </summary>
    public bool CheckFightTutorialTrigger()
    {
        return !(tutorialStatus.secondTutorial.IsEnabled || tutorialStatus.secondTutorial.IsRunning || 
            tutorialStatus.secondTutorial.HintCounter < HINTS_BEFORE_SHOW_CHALLENGE_TUTOR);
    }

    /// <summary>
    /// The tutor is marked as shown when the action executes; note the delegates arrive
    /// closed-then-opened here but go to the constructor opened-then-closed.
    /// </summary>
    public void ShowTutor(TutorText tutorText, Action tutorClosedDelegate = null, Action tutorOpenedDelegate = null)
    {
        GameEventsTrigger.AddEvent(new ShowTutorScreenAction(tutorText, tutorOpenedDelegate, tutorClosedDelegate, true));
    }

    public void ShowTutor(TutorText tutorText, String customText, Action tutorClosedDelegate = null, Action tutorOpenedDelegate = null)
    {
        GameEventsTrigger.AddEvent(new ShowTutorScreenAction(tutorText, customText, tutorOpenedDelegate, tutorClosedDelegate, true));
    }

    public void ShowTutor(String text, Action tutorClosedDelegate = null, Action tutorOpenedDelegate = null)
    {
        GameEventsTrigger.AddEvent(new ShowTutorScreenAction(text, tutorOpenedDelegate, tutorClosedDelegate));
    }

    public void ShowTutorDialog(String tutorText, float delay = 0.0f)
    {
        ShowTutorScreenAction action = new ShowTutorScreenAction(tutorText, null, null);
        action.SetDelay(delay);
        GameEventsTrigger.AddEvent(action);
    }

    /// <summary>
    /// Passes setFlag false, so this dialog does not mark the tutor as shown; the default delay of
    /// 0 still overrides the trigger's popupDelay.
    /// </summary>
    public void ShowTutorDialog(TutorText tutorText, float delay = 0.0f)
    {
        ShowTutorScreenAction action = new ShowTutorScreenAction(tutorText, null, null, false);
        action.SetDelay(delay);
        GameEventsTrigger.AddEvent(action);
    }

    public void ShowTutorDialog(TutorText tutorText, Action tutorClosedDelegate, float delay = 0.0f)
    {
        ShowTutorScreenAction action = new ShowTutorScreenAction(tutorText, null, tutorClosedDelegate, false);
        action.SetDelay(delay);
        GameEventsTrigger.AddEvent(action);
    }

    /// <summary>
    /// Custom text and opened callback are null, so the localized text is shown and only the closed
    /// delegate runs.
    /// </summary>
    public void ShowHint(TutorText tutorText, Action tutorClosedDelegate)
    {
        GameEventsTrigger.AddEvent(new ShowTutorScreenAction(tutorText, null, null, tutorClosedDelegate, true));
    }

    public void ShowHelpScreenFormat(TutorText helpScreen, bool forceShow, params object[] data)
    {
        String text = TextManager.GetFormattedText(helpScreen.ToString(), data);
        ShowHelp(helpScreen, text, forceShow);
    }

    public void ShowHelpScreem(TutorText helpScreen, bool forceShow = false)
    {
        ShowHelp(helpScreen, null, forceShow);
    }

    /// <summary>
    /// arrow is a child name under tutorPanel; enabling restarts the TutorialArrow countdown and
    /// plays its Animation, disabling hides it and stops the animation.
    /// </summary>
    public void EnableTutorialArrow(String arrow, bool enable)
    {
        Transform t = tutorPanel.FindChild(arrow);

        if (enable) {
            t.GetComponent<TutorialArrow>().Activate();
            t.GetComponent<Animation>().Play();
        } else {
            t.GetComponent<TutorialArrow>().Disable();
            t.GetComponent<Animation>().Stop();
        }
    }

    public void DisableAllArrows()
    {
        // Every direct child of tutorPanel is expected to carry both TutorialArrow and Animation.
        foreach (Transform t in tutorPanel) {
            t.GetComponent<TutorialArrow>().Disable();
            t.GetComponent<Animation>().Stop();
        }
    }
    public void HideTutorialArrow(String arrow, bool hide)
    {
        Transform t = tutorPanel.FindChild(arrow);

        // Hiding works at any time, but showing only makes the arrow visible once its countdown
        // has finished.
        t.GetComponent<TutorialArrow>().Show(!hide);
    }

    public void SetArrowTarget(String arrow, GameObject go)
    {
        SetArrowTarget(arrow, go.transform);
    }

    public void SetArrowTarget(String arrow, Transform target)
    {
        Transform t = tutorPanel.FindChild(arrow);
        AttachToObject attach = t.GetComponent<AttachToObject>();
        if (attach != null) {
            attach.target = target;
        }
    }

    /// <summary>
    /// Gate order matters: nothing shows before the main tutorial is completed, and if this request
    /// pushes the hint counter to three the challenge tutorial starts instead of the popup.
    /// forceShow only bypasses the already-shown check.
    /// </summary>
    private void ShowHelp(TutorText tutor, String text, bool forceShow)
    {
        if (!tutorialStatus.Completed) {
            return;
        }
        if (CheckChallengeTutorialTrigger()) {
            return;
        }

        if (!tutorialStatus.WasTutorShown(tutor) || forceShow)
        {
            GameEventsTrigger.AddEvent(new ShowTutorScreenAction(tutor, text, null, null, true));
        }
    }

    public void NotifyMenuAction()
    {
        if (tutorialStatus.ChallengeTutorialCompleted) {
            return;
        }
        // Adds three at once, e.g. counter 0 becomes 3, so the next trigger check that passes its
        // other tests makes it 4 and starts the challenge tutorial.
        SecondTutorial.HintCounter += HINTS_BEFORE_SHOW_CHALLENGE_TUTOR;
    }

    /// <summary>
    /// Returns false without counting when the challenge tutorial is done, the UI is not top level,
    /// it is already running, or the current character has a running challenge; otherwise counts a
    /// hint and from the third on calls GotoFight, whose Start resets the counter.
    /// </summary>
    private bool CheckChallengeTutorialTrigger()
    {
        if (tutorialStatus.ChallengeTutorialCompleted ||
            !UIManager.Instance.TopLevel()) {
            return false;
        }
        if (SecondTutorial.IsRunning) {
            return false;
        }
        if (ChallengeManager.Instance.HasRunningChallenge(CharacterManager.CurrentCharacter())) {
            return false;
        }

        ++SecondTutorial.HintCounter;
        if (SecondTutorial.HintCounter < HINTS_BEFORE_SHOW_CHALLENGE_TUTOR) {
            return false;
        }

        SecondTutorial.GotoFight();
        return true;
    }
}
