/*
 * Value struct bundling two normalized times, two weights, four positions and one rotation, with
 * no behavior of its own.
 */
using UnityEngine;

public struct AnimInfo
{
	public float currentNormalizedTime;
	public float previousNormalizedTime;
	public float currentWeight;
	public float contributingWeight;
	public Vector3 currentPosition;
	public Vector3 previousPosition;
	public Vector3 startPosition;
	public Vector3 endPosition;
	public Quaternion totalRotation;
};
