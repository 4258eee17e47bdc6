using UnityEngine;

/// <summary>
/// Cyclic coordinate descent: from the last joint back to the root, each bone turns so the line
/// to the tip points at the target, repeated until the tip is within positionAccuracy.
/// </summary>
public class CCDSolver : IKSolver {

	public int maxIterations = 10;

	public override void Solve(Transform [] bones, Vector3 target)
	{
		Transform tip = bones[bones.Length-1];
		for (int it = 0; it < maxIterations && (tip.position - target).magnitude > positionAccuracy; ++it)
		{
			for (int i = bones.Length-2; i >= 0; --i)
			{
				Vector3 toTip = tip.position - bones[i].position, toTarget = target - bones[i].position;
				bones[i].rotation = Quaternion.AngleAxis(Vector3.Angle(toTip, toTarget), Vector3.Cross(toTip, toTarget)) * bones[i].rotation;
			}
		}
	}
}
