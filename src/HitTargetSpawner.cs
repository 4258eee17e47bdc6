/*
 * Hands out hit targets. When a pool of child targets exists, it cycles through them in shuffled
 * order and reshuffles once every child has been used. Without a pool it instantiates the prefab
 * under this object. Each returned target gets the hit handler and configuration and shows its
 * marker with the timer, and a spawn sound plays.
 */
using UnityEngine;
using System;

public class HitTargetSpawner : MonoBehaviour
{
	public GameObject targetPrefab;
	public Transform targetsPool;
	public AudioClip onTargetSpawned;

	private int lastSpawned;
	private BetterList<Int32> targetRandom;

	public void Start() {
		targetRandom = new BetterList<Int32>();

		if (targetsPool != null && targetsPool.childCount > 0) {
			for (int z=0; z<targetsPool.childCount; z++) {
				targetRandom.Add(z);
			}
			Shuffle();
		}
	}

	private void Shuffle() {
		for (int j=targetsPool.childCount - 1; j > 0; j--) {
			// The integer Range excludes its upper bound, so k runs from 0 to j-1 and position j
			// always swaps with an earlier slot.
			int	k = UnityEngine.Random.Range(0, j);
			int tmp = targetRandom[j];
			targetRandom[j] = targetRandom[k];
			targetRandom[k] = tmp;
		}
	}

	public GameObject Spawn(float timer, float maxTimer, System.Object hitConfiguration, NewMarker.OnHitEvent hitHandler) {
		GameObject targetObj;

		if (targetsPool != null && targetsPool.childCount > 0) {
			// Counts pool entries used in the current order; with 4 children, calls one to four
			// use entries 0 to 3 and the fifth call reshuffles first.
			if (lastSpawned == targetRandom.size) {
				Shuffle();
				lastSpawned = 0;
			}
			targetObj = targetsPool.GetChild(targetRandom[lastSpawned]).gameObject;
			lastSpawned++;
		} else {
			targetObj = NGUITools.AddChild(gameObject, targetPrefab);
		}

		targetObj.GetComponent<Targets>().hitDelegate = hitHandler;
		targetObj.GetComponent<Targets>().targetInfo = hitConfiguration;
		targetObj.GetComponent<Targets>().ShowMarker(timer);
		NGUITools.PlaySound(onTargetSpawned);
		return targetObj;
	}

}
