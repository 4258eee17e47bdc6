/*
 * Switches off emission on every particle system under this object at Awake, waits one frame in a
 * coroutine, then turns emission back on and plays each one.
 */
using UnityEngine;
using System.Collections;

public class CFX_ShurikenThreadFix : MonoBehaviour
{
	ParticleSystem[] systems;

	void Awake()
	{
		systems = GetComponentsInChildren<ParticleSystem>();
		foreach (var ps in systems) ps.enableEmission = false;
		StartCoroutine("WaitFrame");
	}

	IEnumerator WaitFrame()
	{
		yield return null;

		foreach (var ps in systems)
		{
			ps.enableEmission = true;
			ps.Play();
		}
	}
}
