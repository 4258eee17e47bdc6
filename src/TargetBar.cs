/*
 * Runs a rhythm bar where push targets and push-and-hold targets scroll from a spawn point across
 * a clipped panel toward a hit area. Spawning is either one-shot through the spawn flags or
 * continuous through a coroutine that picks the target kind at random and spaces targets by their
 * length. Presses are forwarded to the earliest active target. Target events come back with press
 * and release positions, which are turned into 0-to-1 timings for onTargetScore. Finished targets
 * are deactivated and pooled by kind for reuse.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TargetBar : MonoBehaviour
{
    public float extraSpace = 100.0f;
    public float targetTime = 3.0f;
    public float targetTimeMult = 1.0f;
    public float direction = 1.0f;
    public GameObject spawnPoint;

    public float holdTime = 1.0f;

    public GameObject hitTargetPrefab;
    public GameObject hitAndPressPrefab;
    public float spawnExtraTime = 0.05f;
    public float perfectHitAreaSize;

    public float maxSpawnInterval = 0.25f;
    public float targetBaseProb = 0.8f;
    public float targetBaseProbIncDec = 0.01f;
    public float targetHoldMinTime = 1.0f;
    public float targetHoldMaxTime = 3.0f;
    public float targetHoldTemperature = 3.0f;

    public delegate void OnTargetScore(float pressTiming, float releaseTiming);
    public OnTargetScore onTargetScore;

    public GameObject hitArea;
    public GameObject targetsWidget;
    Vector4 hitRect;

    float barWidth = 0.0f;
    float targetSpeed = 0.0f;

    public bool spawnPush;
    public bool spawnPushAndHold;

    public float minSpawnInterval = 0.0f;
    float minNextSpawnTime = 0.0f;

    /// <summary>
    /// Each value is scaled by 0.01, so 150 becomes 1.5. targetSpeed is derived from targetTime
    /// only in Start, so this must run before Start for target_speed to take effect.
    /// </summary>
    public void InitParameters(MiniGameParameters parameters)
    {
        maxSpawnInterval = (float) parameters.max_spawn_time * 0.01f;
        minSpawnInterval = (float) parameters.min_spawn_time * 0.01f;
        targetHoldMaxTime = (float) parameters.hold_max_time * 0.01f;
        targetHoldMinTime = (float) parameters.hold_min_time * 0.01f;
        targetTime = (float) parameters.target_speed * 0.01f;
    }

    /// <summary>
    /// Each flag is cleared as it is consumed, so one set flag yields one target.
    /// </summary>
    public void Spawn()
    {
        if (spawnPush) {
            spawnPush = false;
            AddHitTarget();
        }

        if (spawnPushAndHold) {
            spawnPushAndHold = false;
            AddHitAndPressTarget(holdTime);
        }
    }

    /// <summary>
    /// Speed is the bar width over the crossing time; a width of 600 (clip 500 plus extraSpace 100)
    /// over 3 s gives 200 units per second. targetTime must be nonzero.
    /// </summary>
    void ComputeSpeed()
    {
        targetSpeed = (barWidth / targetTime);
    }

    void Start()
    {
        barWidth = targetsWidget.GetComponent<UIPanel>().clipRange.z + extraSpace;
        pushTargetPool = new BetterList<GameObject>();
        pushHoldTargetPool = new BetterList<GameObject>();
        currentActiveTargets = new BetterList<GameObject>();
        ComputeSpeed();
        // hitRect packs the hit area: x is its left edge, y its right edge, and z and w the +/-
        // bounds of the centred perfect zone.
        hitRect.x = hitArea.transform.localPosition.x - hitArea.GetComponentInChildren<UIWidget>().transform.localScale.x * 0.5f;
        hitRect.y = hitArea.transform.localPosition.x + hitArea.GetComponentInChildren<UIWidget>().transform.localScale.x * 0.5f;
        hitRect.z = perfectHitAreaSize;
        hitRect.w = -perfectHitAreaSize;
    }
	
    bool spawnTargets;
    BetterList<GameObject> pushTargetPool;
    BetterList<GameObject> pushHoldTargetPool;
    BetterList<GameObject> currentActiveTargets;
    public void StartSpawnTargets()
    {
        spawnTargets = true;
        minNextSpawnTime = 0.0f;
        StartCoroutine("SpawnCoro");		
    }
	
    public void StopSpawnTargets()
    {
        spawnTargets = false;
        StopCoroutine("SpawnCoro");
    }

    public int ActiveTargets
    {
        get { return currentActiveTargets.size; }
    }

    public void AddHitTarget()
    {
        // Reuses the most recently pooled object when one exists, else creates a child of the
        // targets panel.
        GameObject target = null;
        if (pushTargetPool.size == 0) {
            target = NGUITools.AddChild(targetsWidget, hitTargetPrefab);
        } else {
            target = pushTargetPool[pushTargetPool.size - 1];
            pushTargetPool.RemoveAt(pushTargetPool.size - 1);
            NGUITools.SetActive(target, true);
        }

        float size = target.GetComponent<PushTarget>().size;

        Vector3 pos = spawnPoint.transform.localPosition;
        // Shifting by half the size lines the target's edge up with the spawn point.
        pos.x += size * 0.5f;

        target.GetComponent<PushTarget>().HitArea = hitRect;
        target.GetComponent<PushTarget>().StartPosition = pos;
        target.GetComponent<PushTarget>().Speed = direction * targetSpeed;
        target.GetComponent<PushTarget>().OnTargetEvent = OnTargetEvent;
        target.SendMessage("Initialize");
        // The time the target needs to travel its own width, for example 50 / 200 = 0.25 s, so the
        // next spawn does not overlap it.
        minNextSpawnTime = size / targetSpeed;

        currentActiveTargets.Add(target);
    }

    public void AddHitAndPressTarget(float pressSeconds)
    {
        GameObject target = null;
        if (pushHoldTargetPool.size == 0) {
            target = NGUITools.AddChild(targetsWidget, hitAndPressPrefab);
        } else {
            target = pushHoldTargetPool[pushHoldTargetPool.size - 1];
            pushHoldTargetPool.RemoveAt(pushHoldTargetPool.size - 1);
            NGUITools.SetActive(target, true);
        }

        // Length in bar units: holding 1.5 s at 200 units/s gives 300. Ceil rounds up, and Abs
        // keeps it positive if targetSpeed is negative.
        float size = Mathf.Abs(Mathf.Ceil(pressSeconds * targetSpeed));
        target.GetComponent<PushAndHoldTargets>().HitArea = hitRect;
        target.GetComponent<PushAndHoldTargets>().StartPosition = spawnPoint.transform.localPosition;
        target.GetComponent<PushAndHoldTargets>().Speed = direction * targetSpeed;
        target.GetComponent<PushAndHoldTargets>().Length = size;
        target.GetComponent<PushAndHoldTargets>().OnTargetEvent = OnTargetEvent;
        target.SendMessage("Initialize");
        // About pressSeconds, rounded up by the Ceil above.
        minNextSpawnTime = size / targetSpeed;

        currentActiveTargets.Add(target);
    }

    IEnumerator SpawnCoro()
	{	
        // The first target appears one second after spawning starts.
        float spawnTime = 1.0f;
        while (spawnTargets) {
            yield return new WaitForSeconds(spawnTime);
            // Rechecked after the wait so that a stop during the wait spawns nothing.
            if (!spawnTargets) 
                break;
            bool spawnBase = (UnityEngine.Random.value < targetBaseProb);
            if (spawnBase) {
                AddHitTarget();
                // The probability steers itself: each push target lowers it and each hold target
                // raises it by targetBaseProbIncDec, for example 0.8 to 0.79.
                targetBaseProb -= targetBaseProbIncDec;
            }
            else {
                targetBaseProb = targetBaseProb + targetBaseProbIncDec;

                float time = (float) URandom.NormalDistribution.Normalize(UnityEngine.Random.value, targetHoldTemperature);
                // Mathf.Lerp clamps its factor to [0, 1], so the hold always lasts between
                // targetHoldMinTime and targetHoldMaxTime.
                float durationTime = Mathf.Lerp(targetHoldMinTime, targetHoldMaxTime, time);
                    AddHitAndPressTarget(durationTime);
            }
            float minSpawnTime = minNextSpawnTime + spawnExtraTime;
            // For example, 0.25 s of travel plus 0.05 extra plus a random 0 to 0.25 gives a wait
            // of 0.30 to 0.55 s.
            float nextTime = minSpawnTime + UnityEngine.Random.Range(minSpawnInterval, maxSpawnInterval);
            spawnTime = nextTime;
		}
	}

    void OnPress(bool pressed)
    {
        // Only the earliest-added active target gets the press, and only when it accepts touches.
        if (currentActiveTargets.size > 0) {
            GameObject target = currentActiveTargets[0];
            if (target.GetComponent<AbstractTarget>().CanReceiveTouch) {
                target.SendMessage("OnPress", pressed);
            }
        }
    }

    /// <summary>
    /// Maps a position to 0 inside the perfect zone, rising to 1 at the hit-area edge. With a
    /// perfect zone of 10 and a right edge at 60, position 35 gives (35 - 10) / 50 = 0.5. With a
    /// left edge at -60, position -35 gives (-10 + 35) / 50 = 0.5. Values inside the zone go
    /// negative and clamp to 0.
    /// </summary>
    float ComputeTiming(float position)
    {
        if (position >= 0) {
            float v = (position - hitRect.z) / (hitRect.y - hitRect.z);
            return Mathf.Clamp01(v);
        } else {
            float v = (hitRect.w - position) / (hitRect.w - hitRect.x);
            return Mathf.Clamp01(v);
        }
    }

    void OnTargetEvent(GameObject target, bool hit, float pressPosition, float releasePosition)
    {
        float pressTiming;
        float releaseTiming;
        if (hit) {
            pressTiming = ComputeTiming(pressPosition);
            releaseTiming = ComputeTiming(releasePosition);
        } else {
            // 1000 lies outside the clamped 0-to-1 range, so listeners can tell a miss from any
            // hit.
            pressTiming = releaseTiming = 1000.0f;
        }
        if (onTargetScore != null) {
            onTargetScore(pressTiming, releaseTiming);
        }
        currentActiveTargets.Remove(target);
    }

    /// <summary>
    /// Writes raw positions and timings to four labels found by path under a Debug child.
    /// </summary>
    void ShowDebugTiming(float pressPosition, float releasePosition, float pressTiming, float releaseTiming)
    {
        transform.FindChild("Debug/pressed").GetComponent<UILabel>().text = pressPosition.ToString();
        transform.FindChild("Debug/p-timing").GetComponent<UILabel>().text = (pressTiming).ToString();
        transform.FindChild("Debug/released").GetComponent<UILabel>().text = releasePosition.ToString();
        transform.FindChild("Debug/r-timing").GetComponent<UILabel>().text = (releaseTiming).ToString();
    }

    void OnTargetDestroy(GameObject target)
    {
        // Any target without a PushTarget component is pooled as a push-and-hold target.
        if (target.GetComponent<PushTarget>()) {
            pushTargetPool.Add(target);
        } else {
            pushHoldTargetPool.Add(target);
        }
        NGUITools.SetActive(target, false);
        currentActiveTargets.Remove(target);
    }
}
