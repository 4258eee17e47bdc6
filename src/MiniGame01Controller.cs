/*
 * Runs a glove mini-game that keeps at most one marker alive at a time. The marker is chosen from
 * a configured list, spawned on the HUD and made to follow the matching glove. SpawnTargets counts
 * down gameTime and respawnTimer each frame. OnGloveHit scores the response and shows a rank
 * popup, then either makes the boxer punch or resets the glove. It then starts a coroutine that
 * waits for the boxer to be idle before setting respawnTimer again. When time runs out, the loop
 * waits for the live marker to resolve and starts GameOver only if the game is still running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MiniGame01Controller : MiniGameController
{
	public float minTargetLifetime = 1.5f;
	public float maxTargetLifetime = 5f;

	public float minRespawnInterval = 0.25f;
	public float maxRespawnInterval = 0.5f;
	public float slowMotionSpeed = 0.5f;

	public GameObject gloveLeft;
	public GameObject gloveRight;

	int totalSpawned;

	[SerializeField]
	public List<GloveTarget> targets;

	public int rangeStart;
	public int rangeEnd;

	public BoxerConfig boxerConfig;

	float respawnTimer;
	int targetSpawned;

	/**
	 * Interface methods
	 */
	public void AddTarget(GloveTarget tg)
	{
		if (targets == null)
			targets = new List<GloveTarget>(64);

		targets.Add(tg);
	}

	public void RemoveTarget(int index)
	{
		targets.RemoveAt(index);
	}

	public GloveTarget GetTarget(int index)
	{
		return targets[index];
	}

	public int GetTargetCount()
	{
		if (targets == null)
			return 0;

		return targets.Count;
	}

	/**
	 * Show the target glove
	 **/
	public void ShowTarget(GloveTarget target)
	{
		GameObject refGlove = target.leftSide ? gloveLeft : gloveRight;
		refGlove.GetComponent<HitBlow>().SetNewConfiguration(target);
	}


	protected override void InitParamaters(MiniGameParameters parameters)
	{
		// Parameters are in hundredths of a second, so a min_marker_time of 150 becomes 1.5
		// seconds.
		minTargetLifetime = parameters.min_marker_time * 0.01f;
		maxTargetLifetime = parameters.max_marker_time * 0.01f;
		minRespawnInterval = parameters.min_spawn_time * 0.01f;
		maxRespawnInterval = parameters.max_spawn_time * 0.01f;
	}

	protected override void OnPlay()
	{
		respawnTimer = firstSpawnDelay;
		targetSpawned = 0;
        totalSpawned = 0;
	}

	/** 
     * OnGameQuit
     **/
	protected override void OnGameQuit()
	{
		// The string form of StopCoroutine stops the coroutine only if it was started by that
		// name.
		StopCoroutine("SpawnTargets");
	}

	IEnumerator SpawnTargets()
	{
		CreateRandomTarget();

		while (gameTime >= 0)
		{
			gameTime -= Time.deltaTime;

			// The timer counts down only while positive. After it fires it stays at or below zero
			// until SetRespawnTimer sets it again.
			if (respawnTimer > 0)
			{
				respawnTimer -= Time.deltaTime;

				if (respawnTimer <= 0)
				{
					CreateRandomTarget();
				}
			}
			yield return new WaitForEndOfFrame();
		}

		gameTime = 0;

		// The game does not end while a marker is still out; targetSpawned drops only in
		// OnGloveHit.
		while (targetSpawned > 0)
			yield return new WaitForEndOfFrame();
		
		if(running)
			StartCoroutine("GameOver");
	}

		/// <summary>
		/// Polls once per frame until PlayerControl reports idle, and only then schedules the next
		/// spawn.
		/// </summary>
		IEnumerator WaitCollisionAndSpawnTarget(string coroName)
		{
			PlayerControl controller = boxer.GetComponent<PlayerControl>();
			
			while (!controller.IsIdle)
				yield return null;
	
			SetRespawnTimer(coroName);
		}

		void SetRespawnTimer(string coroName)
		{
			// The delay comes from MinigameTracker, given the configured min and max interval.
			respawnTimer = GetComponent<MinigameTracker>().secondsToBeat(minRespawnInterval, maxRespawnInterval);
		}

	void CreateRandomTarget()
	{
		//Can only have one target on the screen at a time
        if (targetSpawned == 0)		
		{
		
			float lifetime = Random.Range(minTargetLifetime, maxTargetLifetime);
			
			// The integer Random.Range excludes its upper bound, so rangeStart 0 and rangeEnd 4
			// pick an index from 0 to 3.
			int index = Random.Range(rangeStart, rangeEnd);
			GloveTarget tg = targets[index];
			
			GameObject refGlove = tg.leftSide ? gloveLeft : gloveRight;

            NewMarker.OnHitEvent delegateHandler = new NewMarker.OnHitEvent(OnGloveHit);
			GameObject obj = gameHud.GetComponent<HitTargetSpawner>().Spawn(lifetime, maxTargetLifetime, tg, delegateHandler);	
			// The marker tracks the glove's "glove/hook" child until OnGloveHit disables this
			// follower.
			obj.AddComponent<FollowObject>().target = refGlove.transform.Find("glove/hook").gameObject;
		
			refGlove.GetComponent<HitBlow>().SetNewConfiguration(tg);
			targetSpawned++;
			totalSpawned++;
		}
	}

	/**
     *  On Glove hit
     **/
	void OnGloveHit(GameObject hitTarget, float responseTime, bool hit)
	{
		score.UpdateScore(responseTime);
		targetSpawned --;
		
		QTERank rank = score.ComputeHitRank(responseTime);
		gameHud.GetComponent<PopupSpawner>().Spawn(hitTarget.transform.localPosition, rank);
		gameHud.SendMessage("UpdateStats");
		AfterTargetHitEvent(rank);
		
		hitTarget.GetComponent<FollowObject>().enabled = false;
		
		GloveTarget tg = hitTarget.GetComponent<Targets>().targetInfo as GloveTarget;
		GameObject refGlove = tg.leftSide ? gloveLeft : gloveRight;

		if (hit)
		{
		    // During the last second of gameTime the punch plays at slowMotionSpeed instead of the
		    // target's own speed.
		    float animationSpeed = gameTime > 1.0 ? tg.animSpeed : slowMotionSpeed;
			boxer.GetComponent<PlayerControl>().ThrowPunchToTarget(tg.punchType, refGlove.transform, animationSpeed);  
		}
		else
		{
			refGlove.GetComponent<HitBlow>().ResetPosition();
		}
		StartCoroutine(WaitCollisionAndSpawnTarget("CORO " + totalSpawned.ToString()));
	}
}


[System.Serializable]
public class GloveTarget
{
    [SerializeField]
    public Vector3 glovePosition ;

    [SerializeField]
    public Vector3 targetPosition;
    
    [SerializeField]
    public float animSpeed ;
    
    [SerializeField]
    public bool leftSide ;

    [SerializeField]
    public string punchType;
}
