using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A bundle of boxer textures, loaded as one asset.
/// </summary>
public class TextureHolder : ScriptableObject {
	public List<Texture2D> textures;
}
