/*
 * Bends one arm of a boxer toward the opponent's head or body during a punch. Initialize stores
 * the shoulders and both targets once. Start then picks the three-bone chain under the attacking
 * shoulder, arms the glove collider and aims. CorrectPose runs each frame to re-solve toward the
 * moving target with a time-based weight, and Reset clears the chain and disarms the glove.
 */
using UnityEngine;

public class BoxerIK 
{
	public bool enableIK;
	
	#region Attributes
	// Bones
	private Transform leftShoulder;
	private Transform rightShoulder;
	
	// IK Solver
	private IKSolver ikSolver;
	/// <summary>
	/// Holds the three bones below the attacking shoulder; Start fills it and Reset nulls it, so
	/// CorrectPose must only run between them.
	/// </summary>
	private Transform[] currentChain;
	
	private Transform target;
	private Transform headTarget;
	private Transform bodyTarget;
	private Vector3 targetPosition;
	
	private Transform gloveCollider;
	#endregion
	
	public void Initialize(Transform shoulderL, Transform shoulderR, Transform opponentHead, Transform opponentBody)
	{
		ikSolver = new IK1JointAnalytic();
		
		leftShoulder = shoulderL;
		rightShoulder = shoulderR;
		enableIK = false;
		headTarget = opponentHead;
		bodyTarget = opponentBody;
		
		currentChain = new Transform[3];
		gloveCollider = null;
	}
	
	#region Inherited
	public void Start(AttackAttributes attack)
	{
		if (attack.leftSide) {
			// Each bone is the first child of the one before, starting from the shoulder's first
			// child.
			currentChain[0] = leftShoulder.GetChild(0);
			currentChain[1] = currentChain[0].GetChild(0);
			currentChain[2] = currentChain[1].GetChild(0);			
		}
		else {
			currentChain[0] = rightShoulder.GetChild(0);
			currentChain[1] = currentChain[0].GetChild(0);
			currentChain[2] = currentChain[1].GetChild(0);			
		}
		
		// The glove is the first child of the last chain bone; its Collider and the GloveCollider
		// punch flag are switched on only for this attack.
		gloveCollider = currentChain[2].GetChild(0);
		gloveCollider.GetComponent<Collider>().enabled = true;
		gloveCollider.GetComponentInChildren<GloveCollider>().punchActive = true;
		
		if (attack.headTarget) {
			target = headTarget;			
		}
		else {
			target = bodyTarget;			
		}
		
		targetPosition = GetTargetPosition(attack);
		
		enableIK = true;
	}

	public void Reset()
	{
		if (gloveCollider != null)
			gloveCollider.GetComponent<Collider>().enabled = false;
		gloveCollider = null;
		
		enableIK = false;
		currentChain[0] = currentChain[1] = currentChain[2] = null;
	}

	public void CorrectPose(AnimationState animState, AttackAttributes attack)
	{
		// Skips correction while the clip is barely blended in (weight under 0.1), leaving
		// enableIK as it was.
		if (animState.weight < 0.1f) {
			return;
		}
		
		// Past the attack's end time IK stays off until the next Start.
		if (animState.normalizedTime >= attack.endTime) {
			enableIK = false;
			return;
		}
		
		if (enableIK) {
			// The target is re-read every frame so the punch tracks an opponent who moves.
			targetPosition = GetTargetPosition(attack);
			IKCorrection(targetPosition, attack, animState.normalizedTime);
		}
	}
	#endregion
	
	private Vector3 GetTargetPosition(AttackAttributes attack)
	{
		if (target != null) {
			// offset is in the target's local space, so it rotates and scales with the head or
			// body.
			return target.TransformPoint(attack.offset);
		}
		else {
			return Vector3.zero;
		}
	}
	
	private float IkFactor(float t, AttackAttributes attack)
	{
		float startIN  = attack.ikStartIN;
		float  endIN   = attack.ikEndIN;
		float startOUT = attack.ikStartOUT;
		float  endOUT  = attack.ikEndOUT;
		
		// Weight ramps 0 to 1 over ikStartIN..ikEndIN, holds, then falls back over
		// ikStartOUT..ikEndOUT; with 0.1, 0.3, 0.6, 0.8, t=0.2 gives 0.5, t=0.45 gives 1, t=0.7
		// gives 0.5 and t=0.9 gives 0.
		if (t < startIN  ||  t > endOUT)  
			return 0.0f;
		
		if (t <= startOUT)
		{
			float ikFactor = Mathf.Clamp01( (t - startIN) / (endIN - startIN) );
			return ikFactor;
		}
		
		float result = (endOUT - t) / (endOUT - startOUT);
		return result;
	}
	
	private void IKCorrection(Vector3 targetPos, AttackAttributes attack, float time)
	{
		float t = IkFactor(time, attack);

		//when factor changes from 0 to 1 store the initial rotations
		if (t < 0.001)
			return;
		// The animated pose is captured before solving so the solved pose can be blended back by
		// t: 1 keeps the full solution, smaller values stay nearer the animation.
		Quaternion [] initRotations = new Quaternion[currentChain.Length];
		for (int i=0; i<currentChain.Length; ++i)
		{
			initRotations[i] = currentChain[i].localRotation;
		}
		
		ikSolver.Solve(currentChain, targetPos);
		
		//interpolate from initRotations according to t
		for (int i=0; i<3; ++i)
		{
			currentChain[i].localRotation = Quaternion.Slerp(initRotations[i], currentChain[i].localRotation, t);
		}
	}
}
