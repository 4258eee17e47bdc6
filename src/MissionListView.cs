/*
 * Lists the player's unredeemed missions with a completed/total counter and guides the main
 * tutorial through redeeming one. Start registers for MISSION_REWARD and builds the list; each
 * reward event removes the redeemed mission from the adapter. During the tutorial, closing the
 * help text locks scrolling and the close button and points an arrow at the top redeem button.
 * Redeeming then unlocks both and moves an arrow to the close button.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionListView : MonoBehaviour, EventPublisher.Listener
{
    public GameObject scrollView;
    public GameObject noMissions;
    public UILabel missionCounter;
    public GameObject btnClose;
 
    ListView listView;
    ArrayListAdapter<Mission> listAdapter;

    bool started = false;

    public GameObject GetTopRedeemButton()
    {
        // Row 0 is the first mission after sorting; completed missions sort first, so this is the
        // first redeemable one when one exists.
        GameObject obj = listView.GetObject(0);
        return obj.transform.FindChild("ibtn_redeem").gameObject;
    } 

    public void EnableCloseButton(bool enable)
    {
        // With color emulation on, the disabled close button is shown by color.
        btnClose.GetComponent<UIImageButtonEx>().emulateDisableWithColor = true;
        btnClose.GetComponent<UIImageButtonEx>().isEnabled = enable;
    }

    public void EnableScrolling(bool enable)
    {
        scrollView.transform.parent.GetComponent<Collider>().enabled = enable;
    }

    void Start()
    {
        // Paired with Unregister in OnDestroy so the publisher stops calling a destroyed view.
        EventPublisher.Register(this, GameEvent.MISSION_REWARD);
        listAdapter = new ArrayListAdapter<Mission>(8);
        listView = GetComponent<ListView>();
        listView.SetScrollView(scrollView);
        listView.adapter = listAdapter;
        listView.autoCenter = false;
        listView.fa = 120f;
        started = true;
        BuildList();
    }

    void OnDestroy()
    {
        EventPublisher.Unregister(this);
    }

    void OnClosing()
    {
        // BuildList only appends, so the adapter is emptied here before the list is built again.
        listAdapter.Clear();
        listAdapter.NotifyDataInvalidated();
        ShowNoMission(false);
        if (SingletonMonobehavior<Tutorial>.Instance.MainTutorial.IsRunning)
        {
            SingletonMonobehavior<Tutorial>.Instance.DisableAllArrows();
        }
    }

    void RefreshContents()
    {
        if (started)
        {
            BuildList();
        }
    }

    void BuildList()
    {
        Dictionary<string, Mission> missions = Singleton<MissionManager>.Instance.Missions;

        if (missions.Count == 0)
        {
            ShowNoMission(true);
        }
        else
        {
            ShowNoMission(false);
            // Redeemed missions are left out, though they still count in the counter below.
            foreach (var pair in missions)
            {
                if (pair.Value.status != MissionStatus.REDEEMED)
                {
                    listAdapter.Add(pair.Value);
                }
            }
            // Sorting by OrderBy puts completed missions first, then running ones by index.
            listAdapter.Sort(SortByRedeemAndID);
            listAdapter.NotifyDataChanged(true);            
        }
        // The counter shows the completed-mission count over the manager's total missions.
        int redeemed = Singleton<MissionManager>.Instance.GetCompletedMissionCount();
        UITools.SetLocalizedFormattedText(missionCounter, "TXT_missions_ratio", redeemed, Singleton<MissionManager>.Instance.TotalMissions);
        if (SingletonMonobehavior<Tutorial>.Instance.MainTutorial.IsRunning)
        {
            SingletonMonobehavior<Tutorial>.Instance.MainTutorial.DoStep(TutorialPhase.Step18_ConfirmMission);
            // OnTutorClosed runs when this help text is dismissed and locks the screen around the
            // redeem button.
            SingletonMonobehavior<Tutorial>.Instance.ShowTutor(TutorText.HELP_MISSIONS, OnTutorClosed);
        }
    }

    void ShowNoMission(bool show)
    {
        noMissions.SetActive(show);
        if (show)
            noMissions.GetComponentInChildren<TextBaloon>().SetLocalizedText("TXT_no_missions");
    }

    void OnTutorClosed()
    {
        EnableScrolling(false);
        EnableCloseButton(false);
        SingletonMonobehavior<Tutorial>.Instance.EnableTutorialArrow("BetArrow", true);
        SingletonMonobehavior<Tutorial>.Instance.SetArrowTarget("BetArrow", GetTopRedeemButton());   
    }

    static int SortByRedeemAndID(Mission m1, Mission m2)
    {
        return m1.OrderBy().CompareTo(m2.OrderBy());
    }

    public void OnPublisherEvent(GameEvent eventID, params object[] param)
    {
        // The event's first parameter is taken as the redeemed Mission and its row is removed from
        // the adapter.
        Mission m = (param[0] as Mission);
        int idx = listAdapter.IndexOf(m);
        listAdapter.RemoveAt(idx);
        if (SingletonMonobehavior<Tutorial>.Instance.MainTutorial.IsRunning)
        {
            SingletonMonobehavior<Tutorial>.Instance.MainTutorial.DoStep(TutorialPhase.Step19_RedeemMission);
            EnableScrolling(true);
            EnableCloseButton(true);
            SingletonMonobehavior<Tutorial>.Instance.EnableTutorialArrow("BetArrow", false);
            SingletonMonobehavior<Tutorial>.Instance.EnableTutorialArrow("SmallLeftArrow", true);
            SingletonMonobehavior<Tutorial>.Instance.SetArrowTarget("SmallLeftArrow", btnClose);
        }
    }
}
