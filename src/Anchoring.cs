using UnityEngine;

/// <summary>
/// Custom anchor implementation to allow for anchoring to the very edges of the
/// visible space and not a relative amount past the edge.
/// We also use this to get our anchor points scaled appropriately if a resolution change occurs.
/// </summary>
[System.Serializable]
public struct Anchoring
{
	/// <summary>
	/// Edge anchor points: left, right, top and bottom.
	/// </summary>
	public Vector3 l;
	public Vector3 r;
	public Vector3 t;
	public Vector3 b;
};
