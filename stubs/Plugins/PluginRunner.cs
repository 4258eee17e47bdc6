// Shared driver of the plug-in stand-ins (no vendor counterpart): one hidden persistent GameObject whose
// Update runs the SDK answers deferred to the next frame and advances the DOTween stand-in's tweens;
// its start (the SDKs' first use at the app's start) connects Tapjoy as the SDK's auto-connect does;
// its end (a reset) drops the SDKs' state.
using System;
using System.Collections.Generic;
using UnityEngine;

internal class PluginRunner : MonoBehaviour
{
	static PluginRunner instance;
	static readonly List<Action> later = new List<Action>();

	internal static void Ensure()
	{
		if (instance != null) return;
		GameObject go = new GameObject("[Plugins]");
		go.hideFlags = HideFlags.HideInHierarchy;
		DontDestroyOnLoad(go);
		instance = go.AddComponent<PluginRunner>();
	}

	/// <summary>Runs the action on the next frame, as an SDK callback arrives after the call returns.</summary>
	internal static void Later(Action action) { Ensure(); later.Add(action); }

	void Start() { TapjoyUnity.Tapjoy.Connect(); }

	void Update()
	{
		Action[] now = later.ToArray();
		later.Clear();
		foreach (Action a in now) a();
		DG.Tweening.DOTween.Step(Time.deltaTime);
	}

	// Gone with the world (a reset): drop what belonged to it.
	void OnDestroy()
	{
		later.Clear();
		DG.Tweening.DOTween.live.Clear();
		FuseSDK.Reset();
		TapjoyUnity.Tapjoy.Reset();
	}
}
