// Stands in for the CameraPath plug-in: an animator plays its path for `duration` seconds of game
// time (the camera is not moved headless), raises CameraPathEvent.animatonFinished (sic) and starts
// its nextAnimation.
using System;
using UnityEngine;

public static class CameraPathEvent
{
	public static event Action animatonFinished;

	internal static void Finished() { if (animatonFinished != null) animatonFinished(); }
}

public class CameraPathBezierAnimator : MonoBehaviour
{
	public CameraPathBezierAnimator nextAnimation;
	public float duration = 1f;
	float elapsed = -1f;

	public void Play() { elapsed = 0f; }

	public void Stop() { elapsed = -1f; }

	void Update()
	{
		if (elapsed < 0f) return;
		elapsed += Time.deltaTime;
		if (elapsed < duration) return;
		elapsed = -1f;
		if (nextAnimation != null) nextAnimation.Play();
		CameraPathEvent.Finished();
	}
}
