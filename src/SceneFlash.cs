/*
 * Fires random bursts of flash particles drawn from a pool of objects tagged "Flash". Start puts
 * each tagged object's child particle system into the pool and stops them all. Play arms a
 * countdown chosen between the current minimum and maximum interval. Each frame, active flashes
 * count down and return to the pool when expired. When the countdown runs out, a burst of randomly
 * picked pool entries plays, limited by maxFlashActive and the pool size, and the countdown is
 * armed again.
 */
using UnityEngine;
using System.Collections.Generic;

public class SceneFlash : MonoBehaviour
{
	public float flashDuration;
	
	public float flashNormalMin;
	public float flashNormalMax;
	
	public float flashIntroMin;
	public float flashIntroMax;

	public int flashBurstMin;
	public int flashBurstMax;

	public int maxFlashActive;
	
	public float randTemperature;
	public float burstTemperature;
	
	public GameObject flashParticle;
	
	struct FlashObject
	{
		public GameObject flash;
		public float duration;
	};
	
	float flashMinInterval;
	float flashMaxInterval;
	
	List<FlashObject> activeFlashes;
	List<GameObject> flashPool;
	
	float timer;

	void Start () 
	{
		SetNormalFrequency();
		
		GameObject[] flashes = GameObject.FindGameObjectsWithTag("Flash");
		
		flashPool = new List<GameObject>(flashes.Length);
		activeFlashes = new List<FlashObject>(flashes.Length);
		
		foreach(GameObject obj in flashes)
		{
			flashPool.Add(obj.GetComponentInChildren<ParticleSystem>().gameObject);
		}
		
		Stop();
	}
	
	public void Update()
	{
		UpdateParticles();
	}
	
	public void Play()
	{
		CalcNextTime();
	}
	
	public void Stop()
	{
		foreach(GameObject particleObj in flashPool)
		{
			particleObj.GetComponent<ParticleSystem>().Stop(true);
		}
	}
	
	public void SetIntroFrequency()
	{
		flashMinInterval = flashIntroMin;
		flashMaxInterval = flashIntroMax;
	}
	
	/// <summary>
	/// KO mode uses the intro minimum and the normal minimum as its interval bounds.
	/// </summary>
	public void SetKOFrequency()
	{
		flashMinInterval = flashIntroMin;
		flashMaxInterval = flashNormalMin;
	}

	public void SetNormalFrequency()
	{
		flashMinInterval = flashNormalMin;
		flashMaxInterval = flashNormalMax;
	}

	private void CalcNextTime()
	{
		// The random value, reshaped through URandom with randTemperature, is used as the lerp
		// factor between the interval bounds.
		float value = (float) URandom.NormalDistribution.Normalize(UnityEngine.Random.value, randTemperature);
		timer = Mathf.Lerp(flashMinInterval, flashMaxInterval, value);
	}
	
	private void UpdateParticles()
	{
		if(activeFlashes.Count > 0)
		{
			// Reverse order so we can move elements from active to pool if needed
			for(int i = activeFlashes.Count - 1; i >= 0; --i)
			{
				FlashObject obj = activeFlashes[i];
				
				obj.duration -= Time.deltaTime;
				
				// FlashObject is a struct, so the decremented copy must be written back or the
				// stored duration would never change.
				activeFlashes[i] = obj;
				
				if(obj.duration < 0.0f)
				{
					// Put in pool
					activeFlashes[i].flash.GetComponent<ParticleSystem>().Stop(true);
					
					flashPool.Add(activeFlashes[i].flash);
					activeFlashes.RemoveAt(i);
				}
			}
		}
		
		timer -= Time.deltaTime;
		
		if(timer < 0)
		{
			float value = (float) URandom.NormalDistribution.Normalize(UnityEngine.Random.value, burstTemperature);
			
			// The burst size is the lerped count rounded up, plus one. With min 1, max 3 and
			// factor 0.5 that is 2 + 1 = 3 plays, or fewer if the active cap or an empty pool ends
			// the loop.
			for(int times = Mathf.CeilToInt(Mathf.Lerp(flashBurstMin, flashBurstMax, value)) + 1; times > 0 && activeFlashes.Count < maxFlashActive && flashPool.Count > 0; --times)
			{
				int index = UnityEngine.Random.Range(0, flashPool.Count);
				
				FlashObject obj = new FlashObject();
				
				obj.flash = flashPool[index];
				obj.flash.GetComponent<ParticleSystem>().Play(true);
				obj.duration = flashDuration;
				activeFlashes.Add(obj);
				flashPool.RemoveAt(index);
			}
			
			CalcNextTime();
		}
	}
}
