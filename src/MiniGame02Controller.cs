/*
 * Runs a bag-punching mini-game. It waits until the next beat, then spawns markers on the HUD with
 * no target data, one after another. Each hit callback scores the response time and shows a rank
 * popup. On a hit it also makes the boxer punch the bag, using slow motion in the final second.
 * The next spawn is scheduled only after the boxer is idle again, through a respawnTimer that
 * SpawnTargets counts down alongside gameTime. When time runs out, the loop waits for outstanding
 * markers before starting GameOver if the game is still running.
 */
using UnityEngine;
using System.Collections;

public class MiniGame02Controller : MiniGameController
{
	public float minTargetLifetime = 1f;
	public float maxTargetLifetime = 2f;
	public float minRespawnInterval = 0.25f;
	public float maxRespawnInterval = 0.5f;
	public float slowMotionSpeed = 0.5f;
	
	public GameObject boxingBag;

	float respawnTimer;
	int targetSpawned;

	protected override void InitParamaters(MiniGameParameters parameters)
	{
		minTargetLifetime = parameters.min_marker_time * 0.01f;
		maxTargetLifetime = parameters.max_marker_time * 0.01f;
		minRespawnInterval = parameters.min_spawn_time * 0.01f;
		maxRespawnInterval = parameters.max_spawn_time * 0.01f;
	}

	protected override void OnPlay()
	{
		// At zero the timer is idle, so after the first marker nothing spawns until NextRespawn
		// sets it.
		respawnTimer = 0;
		targetSpawned = 0;
	}

	protected override void OnGameQuit()
	{
		StopCoroutine("SpawnTargets");
	}

	IEnumerator SpawnTargets()
	{
		// This delay aligns the first marker with the tracker's next beat.
		float startTime = GetComponent<MinigameTracker>().secondsToNextBeat();
		
		while ( startTime > 0)
		{
			startTime -= Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		CreateRandomTarget();
		
		while (gameTime >= 0)
		{
			gameTime -= Time.deltaTime;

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

		// The game does not end while markers are still out; OnTargetHit decrements the count.
		while (targetSpawned > 0)
			yield return new WaitForEndOfFrame();
		
		if(running)
			StartCoroutine("GameOver");
	}

	IEnumerator WaitCollisionAndSpawnTarget()
	{
		PlayerControl controller = boxer.GetComponent<PlayerControl>();
		
		while (!controller.IsIdle)
			yield return new WaitForEndOfFrame();

		NextRespawn();
	}

	void NextRespawn()
	{
		respawnTimer = GetComponent<MinigameTracker>().secondsToBeat(minRespawnInterval, maxRespawnInterval);
	}
	
	void CreateRandomTarget()
	{

		float lifetime = Random.Range(minTargetLifetime, maxTargetLifetime);
		GameObject obj = gameHud.GetComponent<HitTargetSpawner>().Spawn(lifetime, maxTargetLifetime, null , new NewMarker.OnHitEvent(OnTargetHit));
		
		targetSpawned++;

	}
	
	void OnTargetHit(GameObject hitTarget, float responseTime, bool hit)
	{
		targetSpawned --;
				
		score.UpdateScore(responseTime);

		QTERank rank = score.ComputeHitRank(responseTime);
		gameHud.GetComponent<PopupSpawner>().Spawn(hitTarget.transform.localPosition, rank);
		gameHud.SendMessage("UpdateStats");
		
		AfterTargetHitEvent(rank);

		if (hit)
		{
		    // Below one second of remaining gameTime the punch is forced into slow motion.
		    bool slowMotion = gameTime < 1.0;
			SetBoxerConfiguration(slowMotion);
			StartCoroutine(WaitCollisionAndSpawnTarget());
		}
		else
		{
			StartCoroutine(WaitCollisionAndSpawnTarget());
		}
	}
	
	void SetBoxerConfiguration(bool slowMotion = false)
	{
		float punchspeed = slowMotion ? slowMotionSpeed : 1.0f;
		PlayerControl boxerControl = boxer.GetComponent<PlayerControl>();
		Transform dest = boxingBag.GetComponentInChildren<BoxingBag>().hitMarker.transform;
		
		int index;
		// With six animation names this picks an index from 1 to 4, because the upper bound is
		// exclusive. The first and last names are never used for normal punches.
		if (!slowMotion)
			index = Random.Range(1, boxerControl.animNames.Length - 1);
		else
			index = System.Array.IndexOf(boxerControl.animNames, "cross");
		
		// The extreme hit happens only in slow motion, and only when the mean rank so far is
		// Perfect.
		bool extremeHit = slowMotion && score.MeanRank() == QTERank.Perfect;
		boxingBag.GetComponentInChildren<BoxingBag>().SetConfiguration(boxerControl.animNames[index], extremeHit);
		boxer.GetComponent<PlayerControl>().ThrowPunchToTarget(boxerControl.animNames[index], dest, punchspeed);
	}
}
