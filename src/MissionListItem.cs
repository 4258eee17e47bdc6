/*
 * Mission pairs a definition with its index and status, and OrderBy gives the keys used to sort
 * the list. MissionListItem shows one mission row. Its data may arrive before or after Start, so
 * Refresh runs only when both a mission is set and Start has wired the redeem handler.
 */
using UnityEngine;

public class Mission
{
    public readonly int index;
    public MissionDesc desc;
    public MissionStatus status;

    public Mission() 
    { 
        desc = null;
        status = MissionStatus.RUNNING;
    }

    public Mission(MissionDesc m, int idx)
    {
        index = idx;
        desc = m; 
        status = MissionStatus.RUNNING;
    }

    public int OrderBy()
    {
        // Completed missions get negative keys so they sort first, running ones sort by index, and
        // redeemed ones come last. For index 3 the keys are -1027, 3 and 1027. The groups stay
        // apart only while index is below 1024.
        if (status == MissionStatus.REDEEMED)
        {
            return (1<<10) | index;
        }
        if (status == MissionStatus.COMPLETED)
        {
            return -((1<<10) | index);
        }
        return index;
    }
}

public class MissionListItem : MonoBehaviour
{
    public UIImageButtonEx btnRedeem;
    public UILabel txtMission;
    public UILabel txtDesc;
    public GameObject reward;
    
    private Mission _mission = null;
    private bool started = false;

    public Mission mission
    {
        get { return _mission; }
    }

    void Start()
    {
        // On click the mission is redeemed, its reward applied and animated, and the button hidden
        // right away so it cannot redeem twice.
        btnRedeem.GetComponent<UIEventListener>().onClick = delegate(GameObject go)
        {
            Singleton<MissionManager>.Instance.RedeemMissionReward(_mission);
            GameActivities.ApplyMissionGain(mission.desc.reward, mission.desc.id);
            GameActivities.PlayGainAnimation(mission.desc.reward.coins, mission.desc.reward.gems, transform ,"reward");
            btnRedeem.gameObject.SetActive(false);
        };

        started = true;
        if (_mission != null) Refresh();
    }

    public void RefreshData(Mission myMission)
    {
        _mission = myMission;
        if (started) Refresh();
    }

    public void Redeemed()
    {
        btnRedeem.gameObject.SetActive(false);
    }

    private void Refresh()
    {
        // Any running bonus animation is stopped by name, because a reused row may now show a
        // different mission.
        StopCoroutine("PlayBonusAnimation");
        UITools.SetLocalizedText(txtMission, _mission.desc.id, 1);
        UITools.SetLocalizedText(txtDesc, _mission.desc.id, 0);
        // The redeem button and its collider are turned on only for completed missions.
        if (_mission.status == MissionStatus.COMPLETED)
        {
            btnRedeem.gameObject.SetActive(true);
            btnRedeem.GetComponent<Collider>().enabled = true;
        }
        else
        {
            btnRedeem.gameObject.SetActive(false);
        }
        
        UITools.ChangeSpriteAtPath(transform, "img_icon", _mission.desc.icon);

        UITools.FillCreditsGain(reward, _mission.desc.reward);
    }
}
