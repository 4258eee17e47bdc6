/*
 * Runs a speed-bag mini-game on a target bar. OnPlay builds the 5x5 outcome table, routes the
 * bar's score callback to OnScore and starts the boxer's speed-bag loop at speed 1. The
 * SpawnTargets coroutine counts gameTime down once per frame, stops spawning, waits for the
 * remaining targets to clear and then starts GameOver. Each scored target turns its press and
 * release timings into one outcome that adds points, shows a popup, refreshes the HUD and speeds
 * up or slows down the boxer.
 */
using System.Collections;
using UnityEngine;

public class Mini03_GameController : MiniGameController
{
    public GameObject targetBar;
    public GameObject speedbag;
    public float minBoxerAnimSpeed = 0.75f;
    public float maxBoxerAnimSpeed = 1.75f;

    private QTERank[] outcomeTable;
    private AnimationState speedbagAnimState;

    protected override void InitParamaters(MiniGameParameters parameters)
    {
        targetBar.GetComponent<TargetBar>().InitParameters(parameters);
    }

    protected override void OnPlay()
    {
        InitOutcomeTable();
        targetBar.GetComponent<TargetBar>().onTargetScore = OnScore;
        PlaySpeedBagAnim(1f);
    }

    protected override void OnGameQuit()
    {
        // StopCoroutine with a string only stops coroutines that were started with the string
        // overload, so SpawnTargets has to be started by name.
        StopCoroutine("SpawnTargets");
    }

    private void InitOutcomeTable()
    {
        // The table is read at press + release * 5, so each row of five is one release rank and
        // each column is one press rank. For example, press 2 and release 1 give index 7, which is
        // Good. Press 4 and release 3 give index 19, which is Bad. Row 4 (20–24) is all Null.
        outcomeTable = new QTERank[25]; // 5 ranks x 5 ranks
        outcomeTable[0] = QTERank.Perfect;
        outcomeTable[1] = QTERank.Good;
        outcomeTable[2] = QTERank.Good;
        outcomeTable[3] = QTERank.Good;
        outcomeTable[4] = QTERank.Null;
        outcomeTable[5] = QTERank.Good;
        outcomeTable[6] = QTERank.Good;
        outcomeTable[7] = QTERank.Good;
        outcomeTable[8] = QTERank.Normal;
        outcomeTable[9] = QTERank.Null;
        outcomeTable[10] = QTERank.Good;
        outcomeTable[11] = QTERank.Normal;
        outcomeTable[12] = QTERank.Normal;
        outcomeTable[13] = QTERank.Bad;
        outcomeTable[14] = QTERank.Null;
        outcomeTable[15] = QTERank.Normal;
        outcomeTable[16] = QTERank.Bad;
        outcomeTable[17] = QTERank.Bad;
        outcomeTable[18] = QTERank.Bad;
        outcomeTable[19] = QTERank.Bad;
        outcomeTable[20] = QTERank.Null;
        outcomeTable[21] = QTERank.Null;
        outcomeTable[22] = QTERank.Null;
        outcomeTable[23] = QTERank.Null;
        outcomeTable[24] = QTERank.Null;
    }

    private void InitBoxer()
    {
        boxer.GetComponent<Animation>()["Boxer@bouncing boxing idle - loop"].blendMode = AnimationBlendMode.Blend;
        boxer.GetComponent<Animation>()["Boxer@bouncing boxing idle - loop"].layer = 1;
        boxer.GetComponent<Animation>()["Boxer@bouncing boxing idle - loop"].speed = 1.0f;
        boxer.GetComponent<Animation>()["Boxer@bouncing boxing idle - loop"].wrapMode = WrapMode.Loop;

        boxer.GetComponent<Animation>()["Boxer@punching a speedbag - loop"].blendMode = AnimationBlendMode.Blend;
        boxer.GetComponent<Animation>()["Boxer@punching a speedbag - loop"].layer = 1;
        boxer.GetComponent<Animation>()["Boxer@punching a speedbag - loop"].speed = 1.0f;
        boxer.GetComponent<Animation>()["Boxer@punching a speedbag - loop"].wrapMode = WrapMode.Loop;

        boxer.GetComponent<Animation>().SyncLayer(1);
    }

    private void PlaySpeedBagAnim(float speed)
    {
        Animation anim = boxer.GetComponentInChildren<Animation>();
        // The loop is only started when it is not already playing, so repeated calls do not
        // restart it. The speed is still overwritten on every call.
        if (!anim.IsPlaying("Boxer@punching a speedbag - loop"))
        {
            anim.Play("Boxer@punching a speedbag - loop");
        }
        // The cached state is what UpdateAnimSpeed adjusts, so PlaySpeedBagAnim must run before
        // any score arrives.
        speedbagAnimState = anim["Boxer@punching a speedbag - loop"];
        speedbagAnimState.speed = speed;
    }

    private void UpdateAnimSpeed(QTERank rank)
    {
        float diff = 0f;
        switch (rank)
        {
            case QTERank.Bad:
                diff = -0.15f;
                break;
            case QTERank.Null:
                diff = -0.5f;
                break;
            case QTERank.Normal:
                diff = 0.05f;
                break;
            case QTERank.Good:
                diff = 0.075f;
                break;
            case QTERank.Perfect:
                diff = 0.1f;
                break;
        }
        // The result is clamped to the min/max range. From 1.7, a Perfect gives 1.8 and is held at
        // 1.75. From 1.0, a Null gives 0.5 and is raised to 0.75.
        float newSpeed = speedbagAnimState.speed + diff;
        speedbagAnimState.speed = Mathf.Clamp(newSpeed, minBoxerAnimSpeed, maxBoxerAnimSpeed);
    }

    protected override void BeforeUnloadingGame()
    {
        speedbag.SetActive(false);
    }

    IEnumerator SpawnTargets()
    {
        targetBar.GetComponent<TargetBar>().StartSpawnTargets();
        // gameTime is decreased after each end-of-frame wait, so the loop exits slightly below
        // zero. That overshoot is then set back to 0.
        while (gameTime >= 0)
        {
            yield return new WaitForEndOfFrame();
            gameTime -= Time.deltaTime;
        }
        gameTime = 0;
        targetBar.SendMessage("StopSpawnTargets");
        // Targets that are still on the bar can be scored after spawning stops, because OnScore
        // checks only the running flag.
        while (targetBar.GetComponent<TargetBar>().ActiveTargets > 0)
        {
            yield return new WaitForEndOfFrame();
        }
        // GameOver is skipped if the game stopped running while the coroutine waited.
        if(running)
            StartCoroutine("GameOver");
    }

    private void OnScore(float pressTiming, float releaseTiming)
    {
        if (running)
        {
            // Both timings are ranked by the same score rules before they are combined through the
            // table.
            QTERank pressRank = score.ComputeHitRank(pressTiming);
            QTERank releaseRank = score.ComputeHitRank(releaseTiming);
            QTERank outcome = outcomeTable[((int)pressRank) + ((int)releaseRank * 5)];
            score.AddPoints(outcome);
            gameHud.GetComponent<PopupSpawner>().Spawn(targetBar.transform.localPosition, outcome);
            gameHud.SendMessage("UpdateStats");
            UpdateAnimSpeed(outcome);
            AfterTargetHitEvent(outcome);
        }
    }
}
