using UnityEngine;

/// <summary>
/// Marker that can carry data for whoever handles its hit.
/// </summary>
public class Targets : NewMarker {
	
	public object targetInfo; // Info sent up when the target is hit.

}
