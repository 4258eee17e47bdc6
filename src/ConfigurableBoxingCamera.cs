/*
 * Frames two fighters for a TV-style view, using parameters of the config selected by configInUse.
 * Each LateUpdate places the camera to the side of the fighters' midpoint, offset along their axis
 * and raised. It also aims it at another point along that axis. The camera eases toward that pose,
 * but snaps to it once after ResetPosition or a config change. Shake selects one of three DOTween
 * shake presets by level.
 */
using UnityEngine;
using DG.Tweening;

public class ConfigurableBoxingCamera : TVCamera {

    public HIDCameraConfig config;
    public Transform mainTarget, sparring;
	public int configInUse;
	public float cameraTransVel;
    public float cameraRotationVel;
	private bool resetPosition;

    public float extraDist = 3.0f;

	public void Start () 
	{
		resetPosition = false;
		targetCamera = GetComponentInChildren<Camera>();
	}

	public override void ResetPosition()
	{
		resetPosition = true;
	}

	public override void ActivateCamera()
	{
		enabled = true;
		targetCamera.enabled = true;
	}

	public override void DisableCamera()
	{
		enabled = false;
		targetCamera.enabled = false;
	}

	public void SetConfig(int cfg)
	{
		// Only a change to a different config forces a snap; re-selecting the current one keeps
		// any pending reset as it was.
		resetPosition |= (cfg != configInUse);
		configInUse = cfg;
	}

    public void Shake(int level)
    {
        // Levels at or below the weak threshold produce no shake. Higher levels pick the weak,
        // normal or strong preset by comparing against the next tier's threshold.
        if(level <= config.weakShake.threshold)
        {
            return;
        }

        if(level < config.normalShake.threshold)
        {
            camera.DOShakePosition(config.weakShake.shakeDuration, config.weakShake.shakeStrength, config.weakShake.shakeVibrato, 70);
        }
        else if(level < config.strongShake.threshold)
        {
            camera.DOShakePosition(config.normalShake.shakeDuration, config.normalShake.shakeStrength, config.normalShake.shakeVibrato, 70);
        }
        else
        {
            camera.DOShakePosition(config.strongShake.shakeDuration, config.strongShake.shakeStrength, config.strongShake.shakeVibrato, 70);
        }
    }

	public void LateUpdate () {

        HIDCameraConfig.Params cameraParams = config.GetCamera(configInUse);

        Vector3 center = (sparring.position + mainTarget.position)*0.5f;

        Vector3 axis = mainTarget.position-sparring.position;

        // If both fighters stand on the same spot the axis has no direction, so the side offset
        // and sliders collapse to zero.
        float mag = axis.magnitude;

        axis.Normalize();
        
        // Horizontal direction perpendicular to the fighter axis; the camera is set minDist along
        // its negative side.
        Vector3 cross =  Vector3.Cross(Vector3.up, axis);

        // Sliders scale with half the fighter distance, so 1 reaches a fighter. Example: fighters
        // 4 apart with centerSlider 0.5 shift the camera 1 unit toward mainTarget.
        float slider = cameraParams.centerSlider * mag*0.5f;
        float targetSlider = cameraParams.targetSlider * mag*0.5f;

        float minDist = cameraParams.minDist;
        float minHeigh = cameraParams.minHeight;

        camera.fieldOfView = cameraParams.fov;

        Vector3 v = center - cross*minDist;

        v.y += minHeigh;

        v += axis*slider;

        Vector3 target = center + axis*targetSlider;

        target.y += minHeigh + cameraParams.targetHeighOffset;

        target = target - v;

        target.Normalize();

        if(!resetPosition)
        {
	 		// Lerp uses speed times frame time as its factor, so smoothing depends on frame rate,
	 		// and a factor of 1 or more snaps in one frame.
	 		transform.position = Vector3.Lerp(transform.position, v, cameraTransVel*Time.deltaTime);
	
			Quaternion targetRotation = Quaternion.LookRotation(target);
			transform.rotation = Quaternion.Slerp ( transform.rotation, targetRotation, cameraRotationVel * Time.deltaTime);
        }
        else
        {
        	transform.position = v;
        	transform.rotation = Quaternion.LookRotation(target);
			resetPosition = false;
        }
	}	

}
