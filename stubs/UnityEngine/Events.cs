// Stand-in for UnityEngine.Events (UnityEvent) and the empty UnityEngine.SocialPlatforms.
namespace UnityEngine.Events
{
	/// <summary>Its listeners come from the editor: headless it has none.</summary>
	public class UnityEvent
	{
		public void Invoke() { }
	}
}

// A namespace exists in another assembly only through a type: this one is imported and never used.
namespace UnityEngine.SocialPlatforms { internal static class Namespace { } }
