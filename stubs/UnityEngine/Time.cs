// Stands in for UnityEngine.Time: the headless frame clock advanced by Headless.Step
// (Headless.FrameTime unscaled seconds per frame; deltaTime and time follow timeScale).
namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float timeScale { get; set; } = 1f;
	}
}
