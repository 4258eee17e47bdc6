/*
 * Renders one row of the challenge list. RefreshData stores a Challenge and shows it as available,
 * waiting for a rematch, or waiting for new fights, depending on whether it is locked at
 * ChallengeClient.Now. While the countdown timer is visible, Update recomputes the seconds to the
 * unlock date each frame and rewrites the label only when the value changes. When that value turns
 * negative, Update hides the timer and schedules a redraw for the next frame. A click on the play
 * button is forwarded to parents as OnChallengeSelected with this row's GameObject.
 */
using System;
using UnityEngine;

public class ChallengeListItem : MonoBehaviour
{
    public GameObject btnPlay;
    public GameObject timer;
    public GameObject energy;
    public GameObject prizes;
    public GameObject[] boxerHeads;

    public GameObject txtStatus;

    public Color barColorMulti;
    public Color barColorSingle;
    public Color pending;
    public Color normal;
    public UISprite imageBar;
    public UISprite bacground;

    private Challenge _challenge;
    /// <summary>
    /// Copied from the challenge's is_available in RefreshData; it gates the play button in every
    /// state.
    /// </summary>
    private bool _available;
    /// <summary>
    /// Pending-redraw flag. Update consumes it, and UpdateContents clears it.
    /// </summary>
    private bool _update;

    /// <summary>
    /// Last seconds value written to the timer label. It is reset to -1, a value never shown,
    /// whenever the countdown is (re)started.
    /// </summary>
    private int lastTime;

    void Start()
    {
        // Assigned rather than added, so this replaces any earlier click handler on the button.
        UIEventListener.Get(btnPlay).onClick = delegate(GameObject go)
        {
            this.SendMessageUpwards("OnChallengeSelected", gameObject);
        };

    }

    void Update()
    {
        if (_update)
        {
            this.UpdateContents(ChallengeClient.Now);
        }

        // The visible timer marks a locked challenge; IsRecovery reports the same state.
        if (this.timer.activeSelf)
        {
            int remainingSeconds = DateTimeUtils.CeilDeltaSeconds(_challenge.UnlockDate, ChallengeClient.Now);
            // Non-negative values are shown as a countdown. A negative value means the unlock date
            // has passed, which ends it.
            if (remainingSeconds >= 0)
            {
                // The label is rewritten only when TimerHelper reports a change from lastTime, not
                // on every frame.
                if (TimerHelper.CheckTimeChanged(lastTime, remainingSeconds))
                {
                    UITools.SetLabelTime(this.timer, remainingSeconds);
                    lastTime = remainingSeconds;
                }
                
            }
            else
            {
                this.timer.SetActive(false);
                // Schedules a redraw for the next Update, which re-evaluates the lock state.
                this.UpdateChallenge();
            }
        }
    }

    public bool update 
    {
        // Write-only: assigning any value, true or false, schedules a redraw.
        set { _update = true; }
    }

    public Challenge Descriptor
    {
        get { return _challenge; }
    }

    public bool IsRecovery
    {
        get { return this.timer.activeSelf; }
    }

    public void RefreshData(Challenge arena)
    {
        _challenge = arena;
        _available = arena.is_available;
        this.UpdateContents(ChallengeClient.Now);
    }

    private void UpdateContents(DateTime now)
    {
        if (_challenge.MultiMatch)
        {
            this.imageBar.color = this.barColorMulti;
        }
        else
        {
            this.imageBar.color = barColorSingle;
        }

        if (_challenge.IsLocked(now))
        {
            // A locked challenge with rematches shows the rival heads. One without rematches hides
            // them and shows the status text instead.
            if (_challenge.HasRematches())
            {
                this.SetWaitingRematch();
            }
            else
            {
                this.SetWaitingForNewFights();
            }
        }
        else
        {
            this.SetAvailable();
        }
        _update = false;
    }

    public void SetWaitingForNewFights()
    {
        this.energy.SetActive(false);
        this.prizes.SetActive(false);

        this.transform.FindChild("txt_reward").GetComponent<UILabel>().enabled = false;

        UITools.SetLocalizedText(this.btnPlay, "TXT_fight_now");
        this.btnPlay.GetComponent<UIImageButtonEx>().isEnabled = _available;
        this.timer.SetActive(true);
        lastTime = -1;

        this.bacground.color = pending;
        this.txtStatus.SetActive(true);

        this.DisableHeads();
    }

    public void SetWaitingRematch()
    {
        this.energy.SetActive(false);
        this.prizes.SetActive(false);
        this.transform.FindChild("txt_reward").GetComponent<UILabel>().enabled = false;

        UITools.SetLocalizedText(this.btnPlay, "TXT_fight_now");
        this.btnPlay.GetComponent<UIImageButtonEx>().isEnabled = _available;

        timer.SetActive(true);
        lastTime = -1;

        this.bacground.color = pending;
        this.txtStatus.SetActive(false);

        this.SetBoxerHead();
    }

    public void SetAvailable()
    {
        this.SetEnergy();

        this.SetPrizes();

        UITools.SetLocalizedText(this.btnPlay, "TXT_confirm");
        // When unlocked, the button additionally requires the challenge to have fights.
        this.btnPlay.GetComponent<UIImageButtonEx>().isEnabled = _available && _challenge.HasFights;
        this.timer.SetActive(false);

        this.bacground.color = normal;
        this.txtStatus.SetActive(false);
        this.bacground.color = normal;

        this.SetBoxerHead();
    }

    private void SetEnergy()
    {
        this.energy.SetActive(true);
        var energyLabel = this.energy.transform.GetChild(0).GetComponent<UILabel>();
        // The cost is shown negated; for example, an energy cost of 5 is displayed as the cost
        // label followed by -5.
        UITools.SetFormattedText(energyLabel, "{0} {1}", TextManager.GetText("TXT_energy_cost"), -_challenge.EnergyCost);
        Transform lightning = this.energy.transform.GetChild(1);

        // relativeSize.x times fontSize gives the label's width in local units. The icon is then
        // placed half its scale beyond that. For example, 3.2 × 20 = 64, and with an icon scale of
        // 30 the x position grows by 79.
        float width = energyLabel.relativeSize.x;
        width *= energyLabel.font.fontSize;
        Vector3 lightningPos = energyLabel.transform.localPosition;
        lightningPos.x += width + lightning.localScale.x / 2;
        lightning.localPosition = lightningPos;
    }

    private void SetPrizes()
    {
        this.prizes.SetActive(true);
        
        UITools.FillCreditsGain(this.prizes, _challenge.Reward.coins, _challenge.Reward.gems);
        Bounds b = NGUIMath.CalculateRelativeWidgetBounds(this.prizes.transform);

        Transform rewardLabel = this.transform.FindChild("txt_reward");
        rewardLabel.GetComponent<UIWidget>().enabled = true;
        Vector3 labelPos = rewardLabel.localPosition;
        // The reward label sits 30 units left of the prize block's left edge: prizes x minus the
        // bounds width minus 30. For example, with prizes at x 400 and width 120, it lands at 250.
        labelPos.x = this.prizes.transform.localPosition.x - b.size.x - 30;
        rewardLabel.localPosition = labelPos;
    }

    private void SetBoxerHead()
    {
        // With a single rival, the name label is shown and the level bar goes to x 507. With
        // several rivals, names are hidden and each level bar goes to x -710.
        if (_challenge.NumMatches == 1)
        {
            //Siempre se muestra la cabeza del único rival
            boxerHeads[0].SetActive(true);
            boxerHeads[0].GetComponentInChildren<BoxerSnapTexture>().SetBoxer(_challenge.GetMatch(0).customization);

            UITools.SetFormattedText(boxerHeads[0].transform, "txt_boxer_name", "{0} \"{1}\"", _challenge.GetMatch(0).Name, _challenge.GetMatch(0).Alias);

            Transform levelTrs = boxerHeads[0].transform.FindChild("level");
            Vector3 pos = levelTrs.localPosition;
            pos.x = 507;
            levelTrs.localPosition = pos;
            levelTrs.GetComponent<LevelBar>().RefreshData(_challenge.GetMatch(0));
        }
        else
        {
            UITools.SetActive(boxerHeads[0], "txt_boxer_name", false);

            // Requires boxerHeads to have at least NumMatches entries.
            for (int i = 0; i < _challenge.NumMatches; i++)
            {
                boxerHeads[i].SetActive(true);
                boxerHeads[i].GetComponentInChildren<BoxerSnapTexture>().SetBoxer(_challenge.GetMatch(i).customization);
                Transform levelTrs = boxerHeads[i].transform.FindChild("level");
                Vector3 pos = levelTrs.localPosition;
                pos.x = -710;
                levelTrs.localPosition = pos;

                levelTrs.GetComponent<LevelBar>().RefreshData(_challenge.GetMatch(i));
            }
        }

        // Hide extra heads
        for (int i = _challenge.NumMatches; i < this.boxerHeads.Length; i++)
        {
            boxerHeads[i].SetActive(false);
        }
    }

    private void DisableHeads()
    {
        // Used for the waiting-for-new-fights state, where no rival is shown.
        for (int i = 0; i < this.boxerHeads.Length; i++)
        {
            boxerHeads[i].SetActive(false);
        }
    }

    private void UpdateChallenge()
    {
        _update = true;
    }
}
