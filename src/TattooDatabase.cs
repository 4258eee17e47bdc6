using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tattoo decals by texture id: the texture and where it lands on the body texture (scale and
/// offset of the decal's UVs). An unknown or null id gives no texture and a unit decal.
/// </summary>
public class TattooDatabase : ScriptableObject
{
	[Serializable]
	public class TattooData
	{
		public string id;
		public Texture2D texture;
		public Vector2 scale = Vector2.one;
		public Vector2 offset = Vector2.zero;
	}

	public List<TattooData> tattoos = new List<TattooData>();

	static readonly TattooData none = new TattooData();

	public TattooData GetByID(string id)
	{
		return tattoos.Find(t => t.id == id) ?? none;
	}

	public Texture2D GetTattoo(string id)
	{
		return GetByID(id).texture;
	}
}
