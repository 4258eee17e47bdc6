// Stand-in for the engine enums the game names (only the values it references, plus the default of a
// property that holds one).
namespace UnityEngine
{
	public enum RuntimePlatform { LinuxPlayer, Android, IPhonePlayer }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum KeyCode
	{
		A, B, C, D, F, G, H, S, V, X, Z, UpArrow, DownArrow, LeftArrow, RightArrow
	}
	public enum WrapMode { Default, Once, Loop, ClampForever = 8 }
	public enum AnimationBlendMode { Blend }
	public enum PlayMode { StopSameLayer, StopAll }
	public enum CameraClearFlags { Skybox, SolidColor }
	public enum TextureFormat { ARGB32 }
	public enum RenderTextureFormat { ARGB32 }
	public enum RenderTextureReadWrite { Default }
	public enum FilterMode { Point, Bilinear }
	public enum TextureWrapMode { Repeat, Clamp }
	public enum ForceMode { Impulse }
	public enum AudioDataLoadState { Loaded }
	public enum TextAlignment { Left }
}
