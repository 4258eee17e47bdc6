// Stand-in for UnityEngine.Events (UnityEvent, UnityAction) and the empty UnityEngine.SocialPlatforms.
namespace UnityEngine.Events
{
	public delegate void UnityAction();

	/// <summary>Its listeners come from the editor (here from the scene's code, AddListener); Invoke calls each.</summary>
	public class UnityEvent
	{
		UnityAction calls;

		public void AddListener(UnityAction call) { calls += call; }
		public void Invoke() { if (calls != null) calls(); }
	}
}

// A namespace exists in another assembly only through a type: this one is imported and never used.
namespace UnityEngine.SocialPlatforms { class Imported { } }
