using UnityEngine;

/// <summary>
/// Look of a boxer, decoded from or encoded into its customization code (CustomConfigurationCode):
/// body model, bodyness and its body type, race, head parts, eye texture, scale, hair colours and
/// outfit.
/// </summary>
public class CharacterCustomConfiguration
{
	public string model;
	public string bodyness;
	public string bodytype;
	public string race;
	public string head;
	public string hairs;
	public string beard;
	public string eyesbrown;
	public string eyes;
	public Vector3 scale = Vector3.one;
	public Color hairColor = Color.white;
	public Color hairSpecular = Color.white;
	public VisualConfiguration visual;

	public bool HasTattoo {
		get { return visual.tattooArm != null || visual.tattooChest != null || visual.tattooBack != null; }
	}
}
