// Stand-in for UnityEngine.Events (UnityEvent, UnityAction) and the empty UnityEngine.SocialPlatforms.
using System;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	[Serializable]
	public class UnityEvent
	{
		UnityAction calls;
		public void AddListener(UnityAction call) { calls += call; }
		public void RemoveListener(UnityAction call) { calls -= call; }
		public void Invoke() { if (calls != null) calls(); }
	}
}

namespace UnityEngine.SocialPlatforms { }
