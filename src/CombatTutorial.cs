/*
 * Drives a step-by-step combat tutorial over a list of TutorialAction entries addressed by a
 * 1-based step number. StartTutorial enables the component and calls NextTutor, which picks the
 * next step and starts the ShowTutor coroutine. After a delay that coroutine opens and positions
 * the dialog and routes its press to OnTutorClosed, which either advances or, for steps that wait
 * for input, enables one strategy button. Each frame Update invokes the current step's UnityEvent,
 * and the Wait methods poll the simulation's CombatActions flags, clear the one they consume and
 * call NextTutor or RedoTutor.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using EventDelegate = global::EventDelegate;

public class CombatTutorial : MonoBehaviour
{
    [System.Serializable]
    public class TutorialAction 
    {
        public string text;
        /// <summary>
        /// Step number to jump to after this one, 1-based like currentAction; a negative value
        /// means simply the following step.
        /// </summary>
        public int next = -1;
        /// <summary>
        /// Step to show again after a missed defense; a negative value reshows the current step.
        /// </summary>
        public int redo = -1;
        public TutorPos position;
        public GameObject[] details;
		/// <summary>
		/// When false, closing the dialog advances at once; when true, OnTutorClosed enables
		/// buttons chosen by step number instead.
		/// </summary>
		public bool waitForUserInput;
		public UnityEngine.Events.UnityEvent actionDelegate;

        public void OnOpen(GameObject tutorDialog)
        {
            tutorDialog.SetActive(true);
            UITools.SetLocalizedText(tutorDialog, text, 0);
            foreach (GameObject go in details)
            {
                go.SetActive(true);
            }
        }
        public void OnClose(GameObject tutorDialog)
        {
            tutorDialog.SetActive(false);
            foreach (GameObject go in details)
            {
                go.SetActive(false);
            }
        }
		public void Update ()
		{
			if (actionDelegate != null)
				actionDelegate.Invoke ();
		}
    };

    public enum TutorPos { Top, Center, Bottom };
    public GameObject tutorialDlg;
    public List<TutorialAction> actions;
    public float relPos;
    public float tutorDelay = 0.5f;
    public BoxingSimulation sim;
    public float aiAttackTime = 1.5f;
    public bool aiAttack;

    /// <summary>
    /// 1-based step being shown: 0 before the first step and -1 after completion; the index into
    /// actions is currentAction - 1.
    /// </summary>
    private int currentAction;
    
	void Start ()
    {
        currentAction = 0;
    }

    public void StartTutorial()
    {
        currentAction = 0;
        enabled = true;
        NextTutor();
    }

	public int GetCurrentStep()
	{
		return currentAction;
	}
    
    public void OnRoundStart()
    {
        // Applies only while this component is enabled, so rounds outside the tutorial keep their
        // mask setting.
        if (enabled)
            sim.hud.GetStrategyBar().disableMaskAfterPress = 1;
    }
	void Update()
	{
		// The bounds check skips the not-started (0) and finished (-1) states.
		if (currentAction > 0 && currentAction <= actions.Count)
			actions [currentAction - 1].Update ();
	}
    void NextTutor(float delay = -1.0f)
    {
        // First call only: if a PlayerData instance reports ChallengeTutorialCompleted, steps 1 to
        // 3 are skipped and the match starts at step 4; otherwise, including when there is no
        // instance, it starts at step 1 with all four buttons disabled.
        if (currentAction == 0 && PlayerData.Instance != null)
            if (PlayerData.Instance.Tutorial.ChallengeTutorialCompleted == true)
            {
                currentAction = 4;
                sim.StartTutorialMatch();
            }
            else
            {
                currentAction = 1;
                sim.hud.GetStrategyBar().EnableButtons(false, false, false, false);
            }
        else if (currentAction == 0 )
        {
            currentAction = 1;
            sim.hud.GetStrategyBar().EnableButtons(false, false, false, false);
        }
        else if (currentAction <= actions.Count)
        {
            // Follows the explicit jump if one is set, else moves to the next step; the result may
            // exceed actions.Count.
            if (actions[currentAction - 1].next < 0)
                currentAction++;
            else
                currentAction = actions[currentAction - 1].next;
        }

        if (currentAction <= actions.Count)
        {
            // A negative delay means the caller passed none, so tutorDelay is used.
            if (delay >= 0.0f)
                StartCoroutine(ShowTutor(currentAction, delay));
            else 
                StartCoroutine(ShowTutor(currentAction, tutorDelay));
        }
        else
        {
            // Running past the last step finishes the tutorial: it restores the strategy bar, sets
            // currentAction to -1 and disables this component so Update stops.
            sim.OnTutorialCompleted();
            sim.hud.GetStrategyBar().disableMaskAfterPress = 0;
            sim.hud.GetStrategyBar().EnableButtons(true, true, true, true);
            currentAction = -1;
            enabled = false;
        }
    }

    void RedoTutor(float delay = -1.0f)
    {
        int tutor;
        // Only the shown dialog changes; currentAction stays put, so the later OnTutorClosed still
        // acts on the current step's settings.
        if (actions[currentAction - 1].redo >= 0)
            tutor = actions[currentAction - 1].redo;
        else
            tutor = currentAction;
        if (delay >= 0.0f)
            StartCoroutine(ShowTutor(tutor, delay));
        else
            StartCoroutine(ShowTutor(tutor, tutorDelay));
    }

	void OnTutorClosed() 
	{ 
		actions [currentAction - 1].OnClose (tutorialDlg);

		// Steps that do not wait for input advance immediately; closing step 3 also starts the
		// tutorial match first.
		if (!actions [currentAction - 1].waitForUserInput) {
            if(currentAction == 3)
            {
                sim.StartTutorialMatch();
            }
            NextTutor();

        }
        else if (currentAction == 4 || currentAction == 5)
        {
            // For input-waiting steps the step number alone picks which single button is enabled;
            // steps 7 to 11 also set aiAttack.
            sim.hud.GetStrategyBar().EnableButtons(true, false, false, false);
        }
        else if (currentAction == 6)
        {
            sim.hud.GetStrategyBar().EnableButtons(false, false, true, false);
        }
        else if (currentAction == 7 || currentAction == 8 || currentAction == 9)
        {
            aiAttack = true;
            sim.hud.GetStrategyBar().EnableButtons(false, true, false, false);
        }
        else if (currentAction == 10 || currentAction == 11)
        {
            aiAttack = true;
            sim.hud.GetStrategyBar().EnableButtons(false, false, false, true);
        }
    }

    IEnumerator ShowTutor(int tutor, float seconds)
    {
        yield return new WaitForSeconds(seconds);

        TutorialAction act = actions[tutor - 1];
        act.OnOpen(tutorialDlg);

        // Only the x and y of the "tutor" child are changed; its z is kept.
        Transform t = tutorialDlg.transform.FindChild("tutor");
        Camera cam = UICamera.mainCamera;
        Rect pr = cam.pixelRect;
        Vector3 tutorPos = t.position;
        if (act.position == TutorPos.Center)
        {
            tutorPos.x = 0.0f;
            tutorPos.y = 0.0f;
        }
        else if (act.position == TutorPos.Top)
        {
            // Top places the dialog relPos of the pixel height below the top edge. Example: relPos
            // 0.1 on a 1080-pixel rect starting at 0 gives screen y 972. Bottom measures the same
            // fraction up from the bottom.
            Vector3 p = cam.ScreenToWorldPoint(new Vector3(pr.center.x, pr.yMax - relPos * pr.height, 0.0f));
            tutorPos.x = p.x;
            tutorPos.y = p.y;
        }
        else
        {
            Vector3 p = cam.ScreenToWorldPoint(new Vector3(pr.center.x, pr.yMin + relPos * pr.height, 0.0f));
            tutorPos.x = p.x;
            tutorPos.y = p.y;
        }
        t.position = tutorPos;
        // Assigned rather than added, so OnTutorClosed replaces any earlier handler and is wired
        // only once this step's dialog is open.
        tutorialDlg.GetComponent<NotifyOnPress>().onClosed = this.OnTutorClosed;
    }

	public void WaitAttackPressed()
	{
		// Each Wait method resets the flag it reads, so one completed action advances only one
		// step.
		if (!sim.combatActions.attackCompleted)
			return;
		sim.combatActions.attackCompleted = false;
		NextTutor ();
    }

    public void WaitDefensePressed()
    {
        if (sim.combatActions.defenseCompleted)
        {
            sim.combatActions.defenseCompleted = false;
            NextTutor();
        }
        else if (sim.combatActions.defenseMissed)
        {
            // A missed defense clears both flags and reshows the step, or its redo target, instead
            // of advancing.
            sim.combatActions.defenseCompleted = false;
            sim.combatActions.defenseMissed = false;
            RedoTutor();
        }
    }

    public void WaitSuperAttackPressed()
    {
        if (!sim.combatActions.superAttackCompleted)
            return;
        sim.combatActions.superAttackCompleted = false;
		NextTutor ();
    }

	
	public void WaitSuperDefensePressed()
	{
        if (sim.combatActions.superDefenseCompleted)
        {
            sim.combatActions.superDefenseCompleted = false;
            NextTutor();
        }
        else if (sim.combatActions.defenseMissed)
        {
            sim.combatActions.superDefenseCompleted = false;
            sim.combatActions.defenseMissed = false;
            RedoTutor();
        }
	}
};
