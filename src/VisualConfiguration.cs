/// <summary>
/// Outfit of a boxer as shop item ids, e.g. "LIGHT_V_SHOE012"; a null tattoo means none.
/// </summary>
public struct VisualConfiguration
{
	public string pants;
	public string gloves;
	public string boots;
	public string tattooArm;
	public string tattooChest;
	public string tattooBack;
}
