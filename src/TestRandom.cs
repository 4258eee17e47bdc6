/*
 * Draws 1000 values below 100 from a seeded Rng.Pcg32 and tallies each value.
 */
using System;
using UnityEngine;

public class TestRandom : MonoBehaviour
{
	void Start()
	{
		Test();
	}

	public uint Range(uint max, Rng.Pcg32 rnd)
	{
		// Equals 2^32 mod max; for max 100 that is 96, so draws up to 96 are retried.
		uint threshold = (uint)(-max) % max;

		while(true)
		{
			uint rand = rnd.next();
			if(rand > threshold)
			{
				return rand % max;
			}
		}
	}

	void Test()
	{
		Rng.Pcg32 rnd = new Rng.Pcg32(12391284142, 0);

		int[] list = new int[101];
		int count = 1000;
		for(int i = 0; i<count; i++)
		{
			list[Range(100u, rnd)]++;
		}

		for(int i = 0; i<list.Length; i++)
		{
			var rate = (float)(list[i] * 100) / count;
		}
	}
}
