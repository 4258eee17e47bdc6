// Stands in for the Mixamo animation helpers: Util's cross-fade weight steps (on Time.deltaTime) and
// RootMotionComputer. Headless no animation moves the pelvis, so root motion is zero.
using UnityEngine;

namespace Mixamo
{
	public static class Util
	{
		/// <summary>Raises a weight towards 1 so that a full fade takes fadeTime seconds.</summary>
		public static float CrossFadeUp(float weight, float fadeTime) { return Mathf.Min(1f, weight + Step(fadeTime)); }

		public static float CrossFadeDown(float weight, float fadeTime) { return CrossFadeDown(weight, fadeTime, 0f); }

		/// <summary>Lowers a weight towards target so that a full fade takes fadeTime seconds.</summary>
		public static float CrossFadeDown(float weight, float fadeTime, float target) { return Mathf.Max(target, weight - Step(fadeTime)); }

		public static void CrossFade(ref float fadeIn, ref float fadeOut, float fadeTime)
		{
			fadeIn = CrossFadeUp(fadeIn, fadeTime);
			fadeOut = CrossFadeDown(fadeOut, fadeTime);
		}

		static float Step(float fadeTime) { return fadeTime > 0f ? Time.deltaTime / fadeTime : 1f; }
	}

	public class RootMotionComputer : MonoBehaviour
	{
		public Animation anim;
		public Transform rootNode;
		public Transform pelvis;
		public bool isFirstFrame = true;
		public Vector3 deltaPosition;

		/// <summary>Fills what the inspector left empty: the Animation below, the root node (this object) and the pelvis (the root node).</summary>
		public void Initialize()
		{
			if (anim == null) anim = GetComponentInChildren<Animation>();
			if (rootNode == null) rootNode = transform;
			if (pelvis == null) pelvis = rootNode;
		}

		public void ComputeRootMotion()
		{
			deltaPosition = Vector3.zero;
			isFirstFrame = false;
		}
	}
}
