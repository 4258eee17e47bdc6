using UnityEngine;

/// <summary>
/// Two-bone chain with one bending joint (shoulder, elbow, hand), solved in closed form: the elbow
/// is bent about the chain's own plane until the root-to-tip distance equals root-to-target (law
/// of cosines, clamped to the reachable range), then the root swings the tip onto the target.
/// </summary>
public class IK1JointAnalytic : IKSolver {

	public override void Solve(Transform [] bones, Vector3 target)
	{
		Transform root = bones[0], joint = bones[1], tip = bones[bones.Length-1];
		Vector3 upper = joint.position - root.position;
		Vector3 lower = tip.position - joint.position;
		float a = upper.magnitude, b = lower.magnitude;

		// Bend axis: the plane of the arm, or of arm and target when the arm is straight.
		Vector3 axis = Vector3.Cross(upper, lower);
		if (axis.sqrMagnitude < 1e-8f) axis = Vector3.Cross(upper, target - root.position);
		if (axis.sqrMagnitude < 1e-8f) axis = Vector3.Cross(upper, Vector3.up);

		float d = Mathf.Clamp((target - root.position).magnitude, Mathf.Abs(a - b) + positionAccuracy, a + b - positionAccuracy);
		// Wanted angle between the two bones: 0 straight, 180 folded.
		float bend = 180f - (float)System.Math.Acos(Mathf.Clamp((a*a + b*b - d*d) / (2f*a*b), -1f, 1f)) * Mathf.Rad2Deg;
		joint.rotation = Quaternion.AngleAxis(bend - Vector3.Angle(upper, lower), axis) * joint.rotation;

		Vector3 toTip = tip.position - root.position, toTarget = target - root.position;
		root.rotation = Quaternion.AngleAxis(Vector3.Angle(toTip, toTarget), Vector3.Cross(toTip, toTarget)) * root.rotation;
	}
}
