/*
 * Offsets local x and y around a rest point with Perlin noise, scaled by the amplitude and by a
 * damping curve over the duration.
 */
using UnityEngine;

public class CameraShake:MonoBehaviour {
	
	public float mAmplitude;
	public float mDuration;

	private bool mShaking = false;
	private float elapsed = 0f;
	private float mRandomStart = 0f;
	
	private Vector3 cameraPos;
	public AnimationCurve dampCurve;
	public float frequency;
	public void Shake() {
		
		StartShaking();
	}
	
	public void Shake(float amp, float duration) {
		mDuration = duration;
		mAmplitude = amp;
		StartShaking();
	}
	
	
	/// <summary>
	/// The rest point is captured only when not already shaking, so a retrigger mid-shake restarts
	/// the timer and the noise offset but keeps the original rest point.
	/// </summary>
	void StartShaking() {
		if( !mShaking ){
			cameraPos = transform.localPosition;
		}
		mShaking = true;
		elapsed = 0f;
		mRandomStart = Random.Range(-1000f, 1000f);
	}
	
	public void StopShaking()
	{
		mShaking = false;
	} 
	
	void Update() {
		if( mShaking ){
			
			
			elapsed += Time.deltaTime;
			
			
			float percentComplete = elapsed / mDuration;
			
			// The noise coordinate sweeps frequency units from the random start while
			// percentComplete runs from 0 to 1.
			float alpha = Mathf.Lerp(mRandomStart, mRandomStart + frequency, percentComplete);
			
			float damper = dampCurve.Evaluate(percentComplete);
			Debug.Log(damper);
			
			// map noise to [-1, 1]
			Vector2 cameraShake;
			cameraShake.x = Mathf.PerlinNoise(alpha, 0f) * 2.0f - 1.0f;
			cameraShake.y = Mathf.PerlinNoise(0f, alpha) * 2.0f - 1.0f;
			
			// apply 2d multipliers
			cameraShake *= mAmplitude * damper;
			
			
			Vector3 obj_pos= transform.localPosition;
			obj_pos.x = cameraPos.x + cameraShake.x;
			obj_pos.y = cameraPos.y + cameraShake.y;
			
			transform.localPosition = obj_pos;

			// ended?
			mShaking = elapsed < mDuration;
			
			// Once elapsed reaches mDuration, the object returns exactly to its rest point.
			if( !mShaking ){
				transform.localPosition = cameraPos;
				
			}
		}
	}
	
	
}
