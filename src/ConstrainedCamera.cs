/*
 * After the base class computes the center of attention, the camera is optionally slid along the
 * startPoint to endPoint segment and optionally turned toward that center. Both moves are eased
 * unless resetPosition is set.
 */
using UnityEngine;

public class ConstrainedCamera : MultipleTargetCamera
{
	
	public bool fixedRotation ;
	public bool fixedTranslation = true ;
	
	public Vector3 startPoint = Vector3.zero ;
	public Vector3 endPoint = Vector3.zero ;	
	
	public float moveSpeed = 1.0f ;
	public float rotSpeed = 1.0f;
	
	public float maxAngleY = 70f ;
	public float maxAngleX = 70f;
	public float maxAngleZ = 10f;
	
	public float cameraHeight = 10f;
	
	
	protected override void ComputeFrame()
	{
		// compute center of attention
		base.ComputeFrame();
		
		// this is a line interpolation startPoint->endPoint
		Vector3 dir = endPoint - startPoint;
		float maxDist = dir.magnitude ;
		// startPoint and endPoint must differ, or maxDist is zero and this divides by zero.
		dir = dir * ( 1.0f / maxDist) ;
				
		if ( !fixedTranslation )
		{
			// compute translation
			Vector3 newPos=Vector3.zero;
			Vector3 cameraPos = ComputeCameraPos();
			// Projects the desired position onto the segment and clamps it: with start (0,0,0),
			// end (10,0,0) and camera (4,3,0), l is 4 and the target is (4,0,0), while l of 12
			// gives endPoint.
			float l = Vector3.Dot(cameraPos-startPoint, dir);
			if  (l > maxDist)
			{
				newPos = endPoint;
			}
			else if ( l < 0.0f )
			{
				newPos = startPoint ;
			}
			else
			{
				newPos =  startPoint + dir * l;									
			}
			
			if ( !resetPosition )
			   transform.localPosition = Vector3.Lerp(transform.localPosition, newPos, Time.deltaTime * moveSpeed  );
			else
				transform.localPosition = newPos;
			
		}
		
		if ( !fixedRotation )
		{
			Vector3 dest = CenterOfAttention - transform.localPosition ;
			Quaternion targetRot = Quaternion.LookRotation(dest, transform.up);
			if ( !resetPosition )
			   transform.localRotation = Quaternion.Lerp(transform.localRotation, targetRot, Time.deltaTime * rotSpeed);
			else
				transform.localRotation = targetRot ;
		}
		
		// resetPosition gives a single instant snap, and later frames ease again.
		resetPosition = false ;
	}
	
	
	
} // end class ConstrainedCamera
