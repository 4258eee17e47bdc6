/*
 * Shows the result of a finished training minigame and sends it to the server when the player
 * collects. Start reads the minigame configuration from MiniGameManager and then asks the manager
 * to reset, so every later step uses the local currentMiniConfig reference. FillStatsGains fills
 * stat slots under "gains" from the last child downward. After the server confirms,
 * ApplyStatsGains walks the slots in the same downward order to spawn bonus animations over them.
 * The screen goes back once no bonus animation is still running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BC_Json;

public class MinigameResults : MonoBehaviour
{
    MinigameConfiguration currentMiniConfig;
    public GameObject collectButton;
    bool collecting;

    void Start()
    {
        UIEventListener.Get(collectButton).onClick = OnCollect;
        // The configuration is read before ResetMiniConfiguration is called, and all later methods
        // use only this saved reference.
        currentMiniConfig = Singleton<MiniGameManager>.Instance.MiniConfig;
        Singleton<MiniGameManager>.Instance.ResetMiniConfiguration();
        FillData();
    }

    public void FillData()
    {
        TrainingActivity activity = currentMiniConfig.gameInfo;
        UITools.SetLocalizedText(collectButton, "TXT_collect");
        Transform description = transform.FindChild("description");
        UITools.SetLocalizedText(description, "txt_trainingTitle", activity.activity_id);
        UITools.ChangeSpriteAtPath(description, "img_icon_large", activity.icon);
        UITools.SetLocalizedText(description, "txt_performance", GetScorePerformance());
        UITools.SetLocalizedText(transform, "ANCHOR_RIGHT/txt_pageTitle", activity.category);
        FillStatsGains();
    }

    string GetScorePerformance()
    {
        // Maps the performance rank to a localization key; QTERank.Null and any rank not listed
        // fall to the too-slow text.
        string txtScore = null;
        switch (currentMiniConfig.results.performance)
        {
            case QTERank.Normal: txtScore = "TXT_hud_normal_hit"; break;
            case QTERank.Good: txtScore = "TXT_hud_good_hit"; break;
            case QTERank.Perfect: txtScore = "TXT_hud_perfect_hit"; break;
            case QTERank.Bad: txtScore = "TXT_hud_poor_hit"; break;
            case QTERank.Null:
            default: txtScore = "TXT_hud_tooslow_hit"; break;
        }
        return txtScore;
    }

    void FillStatsGains()
    {
        Transform gains = transform.FindChild("gains");
        // Slots are used from the last child toward the first, so childIdx counts down once per
        // shown stat.
        int childIdx = gains.transform.childCount - 1;
        Character character = CharacterManager.CurrentCharacter();
        TrainingBoost boost = character.GetTrainingBoost(currentMiniConfig.gameInfo.id);
        foreach (KeyValuePair<string, int> pair in currentMiniConfig.results.statsGains)
        {
            GameObject attrContainer = gains.transform.GetChild(childIdx).gameObject;
            // training_level entries get no slot and do not use up an index.
            if (pair.Key != "training_level")
            {
                // With no boost for this activity the value is 0, and the percent label is emptied
                // instead of showing +0%.
                int boostValue = (boost == null) ? 0 : boost.GetBoost(pair.Key);
                int incValue = TrainingActivity.GetGainValue(pair.Value, boostValue);

                UITools.ChangeSpriteAtPath(attrContainer, "img_icon", CharacterAttributes.stats_icons[pair.Key], false);
                UITools.SetLabelIncrement(attrContainer, "txt_pointsValue", incValue);
                if (boostValue > 0)  UITools.SetLabelIncrementPercent(attrContainer, "txt_valuePercent", boostValue);
                else UITools.SetEmptyText(attrContainer, "txt_valuePercent");
                childIdx--;
            }
        }
        // disable the rest
        for (; childIdx >= 0; childIdx--)
        {
            // Children 0..childIdx were not used. For example, with 5 children and 3 shown stats,
            // children 4, 3 and 2 are filled and children 1 and 0 are hidden.
            gains.transform.GetChild(childIdx).gameObject.SetActive(false);
        }
    }

    void OnCollect(GameObject btn)
    {
        // The flag stops a second tap from sending a duplicate completion. Only the failure
        // handler clears it, so after a success the button stays inert.
        if (collecting) return;
        collecting = true;
        // Send complation
        MiniGameCompleted query = new MiniGameCompleted(currentMiniConfig.gameInfo, currentMiniConfig.results, currentMiniConfig.boxer);
        query.OnComplete += OnCompletedSuccess;
        query.OnFailure += (cmd) => collecting = false;
        query.Send();
    }

    /// <summary>
    /// Progress is recorded only on server success. After a failure the collect button can be
    /// pressed again.
    /// </summary>
    void OnCompletedSuccess(AsyncCommand command)
    {
        // Player stats, the minigame counter and the TRAINING_CONSUMED event are updated only
        // here, after the server accepts the result.
        Singleton<PlayerData>.Instance.Stats.IncrementTrainings(currentMiniConfig.gameInfo.category);
        Singleton<MiniGameManager>.Instance.UpdateMinigameCounter(currentMiniConfig.gameInfo, currentMiniConfig.boxer.id);
        Singleton<EventPublisher>.Instance.notifyEvent(GameEvent.TRAINING_CONSUMED, currentMiniConfig.gameInfo.category);

        Analytics.SendDesignEvent(Analytics.EventArea.GP, "BOXER_TRAINING", "Redeem",
                                    currentMiniConfig.gameInfo.weight_category,
                                    currentMiniConfig.gameInfo.category,
                                    currentMiniConfig.gameInfo.activity_id);
        Analytics.SendDesignEvent(Analytics.EventArea.GP, "BOXER_TRAINING", "MiniScore",
                                    currentMiniConfig.gameInfo.weight_category,
                                    Analytics.MiniName(currentMiniConfig.gameInfo.miniParams.minigameType),
                                    currentMiniConfig.results.performance.ToString());
        ApplyStatsGains();
    }

    void ApplyStatsGains()
    {
        Transform gains = transform.FindChild("gains");
        Character character = CharacterManager.CurrentCharacter();
        TrainingBoost boost = character.GetTrainingBoost(currentMiniConfig.gameInfo.id);
        int childIdx = gains.transform.childCount - 1;

        SortedList<string, int> fixedGains;
        // ApplyActivityGains works out the final gains (fixedGains) from the raw gains, the boost
        // and the boxer, and those values are animated below.
        GameActivities.ApplyActivityGains(currentMiniConfig.results.statsGains, boost, currentMiniConfig.boxer, out fixedGains);
        foreach (KeyValuePair<string, int> pair in fixedGains)
        {
            if (pair.Key != "training_level")
            {
                // Uses the same last-to-first slot walk as FillStatsGains, skipping
                // training_level, so each animation is placed by slot position.
                GameObject attrContainer = gains.transform.GetChild(childIdx).gameObject;
                BonusAnimations.Instance.SpawnStatsBonus(pair.Key, pair.Value, attrContainer.transform.position, true);
                childIdx--;
            }
        }

        // Turning off the collider keeps the button from being pressed again while the screen
        // waits to close.
        collectButton.GetComponent<Collider>().enabled = false;
        character.ConsumeTrainingBoost(currentMiniConfig.gameInfo.id);
        StartCoroutine(WaitAndBack());
    }

    IEnumerator WaitAndBack()
    {
        while (BonusAnimations.Instance.HasActiveAnimations) yield return null;
        UIManager.Instance.Back(1);
    }
}
