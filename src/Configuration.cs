/*
 * Holds named string lists read from JSON: models, bodyness, eyes and eye textures, plus per-race
 * heads, hairs, eyesbrown and beardsModels. LoadFromJSON fills the top-level arrays and builds
 * each RaceConfiguration through its ParseFromJSON. The IndexOf helpers turn a stored name into a
 * position in those arrays, or -1 when it is absent. ToJSON writes the same keys back out.
 */
using BC_Json;
using System;
using System.Collections.Generic;
using UnityEngine;

//--------------------------------------------------------------------------------
[Serializable]
public class RaceConfiguration : JsonParsable {
	[SerializeField]
	public string name;
	[SerializeField]
	public string[] heads;
	[SerializeField]
	public string[] hairs;
	[SerializeField]
	public string[] eyesbrown;
    [SerializeField]
    public string[] beardsModels;

	//--------------------------------------------------------------------------------
	public void ParseFromJSON(object json)
	{
		// The argument must be a JsonObject; anything else leaves obj null for the Parse calls
		// below.
		JsonObject obj = json as JsonObject;
		name = obj.ParseString("name");
		heads = obj.ParseStringArray("heads");
		hairs = obj.ParseStringArray("hairs");
		eyesbrown = obj.ParseStringArray("eyesbrown");
		beardsModels = obj.ParseStringArray("beardsModels");
	}

	//--------------------------------------------------------------------------------
	public int IndexOfHead(string value)
	{
		// Array.IndexOf compares strings by equality and returns -1 when value is absent; it
		// throws if the array is null.
		return Array.IndexOf(heads, value);
	}

	public int IndexOfHairs(string value)
	{
		return Array.IndexOf(hairs, value);
	}

	public int IndexOfEyesbrown(string value)
	{
		return Array.IndexOf(eyesbrown, value);
	}

    public int IndexOfBeard(string value)
    {
        return Array.IndexOf(beardsModels, value);
    }

	public object ToJSON()
	{
		// Uses the same key names ParseFromJSON reads, so the output can be parsed back into the
		// same shape.
		return new Dictionary<string, object>(5) {
			{"name", name},
			{"heads", heads},
			{"hairs", hairs},
			{"eyesbrown", eyesbrown},
            {"beardsModels", beardsModels},
        };
	}
}

//--------------------------------------------------------------------------------
[Serializable]
public class Configuration {
	[SerializeField]
	public string[] models;
	[SerializeField]
	public string[] eyes;
	[SerializeField]
	public string[] bodyness;
    [SerializeField]
    public string[] bodynessBinding;
    [SerializeField]
	public RaceConfiguration[] races;
	[SerializeField]
	public string[] eyesTextures;

	//--------------------------------------------------------------------------------
	public void LoadFromJSON(string jsonData)
	{
		JsonObject json = jsonData.ObjectFromJson();
		models = json.ParseStringArray("models");
		bodyness = json.ParseStringArray("bodyness");
        bodynessBinding = json.ParseStringArray("bodynessBinding");
        eyes = json.ParseStringArray("eyes");
		// Each element of the races array is parsed through RaceConfiguration.ParseFromJSON.
		races = json.ParseArrayFromJSON<RaceConfiguration>("races");
		eyesTextures = json.ParseStringArray("eyesTextures");
	}

	//--------------------------------------------------------------------------------
	public int IndexOfEyes(string value)
	{
		// Searches eyesTextures, not the eyes array.
		return Array.IndexOf(eyesTextures, value);
	}

	public int IndexOfModel(string value)
	{
		return Array.IndexOf(models, value);
	}

	public int IndexOfBodyness(string value)
	{
		return Array.IndexOf(bodyness, value);
	}

	/// Returns the index of the race with specified name or -1 if not found.
	public int IndexOfRace(string value)
	{
		// Linear scan by name. For races named a, b and value b, the loop stops at 1; a missing
		// name runs race up to races.Length, which returns -1.
		int race = 0;
		for (; race < races.Length && races[race].name != value; race++);
		return race < races.Length ? race : -1;
	}

	//--------------------------------------------------------------------------------
	public string ToJSON()
	{
		Dictionary<string, object> data = new Dictionary<string, object>(3);
		// Each race becomes its own dictionary first, so the serializer receives plain maps and
		// arrays.
		object[] temp = new object[races.Length];
		for (int i = 0; i < races.Length; i++) {
			temp[i] = races[i].ToJSON();
		}
		data.Add("models", models);
		data.Add("bodyness", bodyness);
		data.Add("bodynessBinding", bodynessBinding);
		data.Add("eyes", eyes);
		data.Add("races", temp);
		data.Add("eyesTextures", eyesTextures);
		return op.Serialize(data);
	}
}
