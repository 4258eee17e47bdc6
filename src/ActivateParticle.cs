using UnityEngine;

/** This class makes sure that when hos is activated from the Inspector, a particleSystem will start emitting particles.
This is only for the editor control, not meant to be used from the code. */
public class ActivateParticle : MonoBehaviour
{
	public bool activate;

	/// <summary>
	/// Emit(1) shows a particle immediately instead of waiting for the emission rate.
	/// </summary>
	void OnEnable()
	{
		GetComponent<ParticleSystem>().Play ();
		GetComponent<ParticleSystem>().Emit(1);
	}

	void OnDisable()
	{
		GetComponent<ParticleSystem>().Stop ();
	}
}
