// Stand-in for the engine's immediate-mode GUI (GUILayout, GUI, GUIStyle) and Gizmos: nothing is
// drawn, buttons are never pressed, a selection grid keeps its selection.
namespace UnityEngine
{
	public static class GUILayout
	{
		public static void Label(string text) { }
		public static bool Button(string text) { return false; }
		public static void BeginHorizontal() { }
		public static void EndHorizontal() { }
		public static int SelectionGrid(int selected, string[] texts, int xCount) { return selected; }
	}

	public static class GUI
	{
		public static bool enabled { get; set; } = true;
	}

	public class GUIStyle { }

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static Matrix4x4 matrix { get; set; }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
	}
}
