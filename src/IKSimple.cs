/*
 * Solves a bone chain by searching one blend value t that opens or closes every interior joint
 * together until the root-to-tip distance matches the root-to-target distance. Each joint's bend
 * axis and current angle are recorded first, and each trial sets joint rotations from those.
 * Afterwards the root is swung about the cross of the tip and target directions so the tip points
 * at the target.
 */
using UnityEngine;

public class IKSimple : IKSolver {

	public int maxIterations = 100;
	
    public override void Solve(Transform [] bones, Vector3 target)
	{
		Transform endEffector = bones[bones.Length-1];

		//locked axis calculation
		Vector3 [] axis = new Vector3[bones.Length-2];
		float [] limit = new float[bones.Length-2];
		Quaternion [] startRot = new Quaternion[bones.Length-2];
		for (int i=0; i<bones.Length-2; ++i)
		{
			// The cross of consecutive segments is the bend-plane normal; it is moved into
			// bones[i]'s frame because it is applied to bones[i+1].localRotation, which lives in
			// that frame.
			axis[i] = Vector3.Cross(	bones[i+1].position - bones[i].position, 
				bones[i+2].position - bones[i+1].position);
			axis[i] = Quaternion.Inverse(bones[i].rotation) * axis[i];
			axis[i] = axis[i].normalized;
			// Current inner angle at joint i+1; 180 means the joint is straight.
			limit[i] = Vector3.Angle (	bones[i+1].position - bones[i].position, 
				bones[i+1].position - bones[i+2].position);
			startRot[i] = bones[i+1].localRotation;
		}

		//length calculation
		float [] length = new float[bones.Length-1];
		float totalLength = 0;
		for (int i=0; i<bones.Length-1; ++i)
		{
			length[i] = (bones[i+1].position - bones[i].position).magnitude;
			totalLength += length[i];
		}

		//now in a loop we try to approach to the goal position.
		positionAccuracy = totalLength * 0.001f;
		float distance = (endEffector.position - bones[0].position).magnitude;
		float distance0 = (target - bones[0].position).magnitude;
		float low, high;
		bool firstIteration = false;
		bool lastIteration = false;
		// A target beyond the tip means the chain must open, so bisection on t starts at once;
		// otherwise the closing formula bends each joint by 30 degrees per unit of t beyond its
		// current angle.
		if (distance0 > distance)
		{
			firstIteration = true;
			high = 1f;
			low = 0f;
		}else{
			lastIteration = true;
			high = 1f;
			low = 0f;
		}
		int iterations = 0;
		while (Mathf.Abs(distance - distance0) > positionAccuracy
			   && iterations < maxIterations)
		{
			++iterations;

			//interpolation is normalized biserction in [low, high]
			float t;
			// Before the target distance is bracketed t takes the upper bound; afterwards it is
			// the midpoint.
			if (!firstIteration)
				t = high;
			else
				t = (low + high)/2;

			//STEP 1...
			for (int i=0; i<bones.Length-2; ++i)
			{
				float desiredAngle;
				if (!lastIteration)
				{
					desiredAngle = Mathf.Lerp (180, limit[i], t);
				}
				else
				{
					desiredAngle = limit[i] * (1 - t) + (limit[i]- 30) * t;
				}
				float delta = limit[i] - desiredAngle;
				Quaternion resultRotation = Quaternion.AngleAxis (delta, axis[i]) * startRot[i];
				
				bones[i+1].localRotation = resultRotation;
				
			}

			distance = (endEffector.position - bones[0].position).magnitude;

			if (distance0 > distance)
			{
				firstIteration = true;
			}
			// In opening mode t=1 is the current bend and t=0 fully straight, so a tip short of
			// the target lowers high and an overshoot raises low.
			if (firstIteration)
			{
				if (distance0 > distance){
					high = t;
				}else{
					low = t;
				}
				// high near 0 means the joints are almost straight, so the target lies beyond
				// reach and the search stops.
				if (high < 0.01f) break;
			}
			else
			{
				// Closing phase steps t to 2, 3 and so on, 30 more degrees per joint each time,
				// until the tip falls inside the target distance and bisection takes over.
				low = high;
				++high;
			}			
		}

		//STEP 3...
		bones[0].rotation = Quaternion.AngleAxis(
			Vector3.Angle(endEffector.position - bones[0].position, target - bones[0].position),
			Vector3.Cross(	endEffector.position - bones[0].position, 
				target - bones[0].position) ) 
			* bones[0].rotation;		
	}	
}
