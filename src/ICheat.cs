#if UNITY_EDITOR || UNITY_STANDALONE_OSX || UNITY_STANDALONE_WIN || UNITY_STANDALONE_LINUX 
#define CHEAT 
#endif

using UnityEngine;

internal interface ICheat
{
	void DrawGUI();
	void Init();
}
