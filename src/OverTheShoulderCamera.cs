using UnityEngine;

/*
 * Provides an over the shoulder camera for the named target,
 * smoothDamps the camera position towards the target's shoulder.
 */
public class OverTheShoulderCamera : TVCamera
{
    public Transform target; // The boxer to follow
    public string shoulderPath; // The path to the shoulder object ("Spine1/Spine2/Spine3/Right_shoulder")
    #region Staring offsets
    public Vector3 cameraOffset = Vector3.zero; // Where the camera should be as was looking from the target
    public Vector3 cameraCloseOffset = Vector3.zero; // The closest possible position of the camera
    #endregion
    #region Control params
    public float moveSpeed = 1.0f;
    public float rotSpeed = 1.0f;
    public float farToCloseSpeed = 3.0f; // The speed used to interpolate the camera distance

    public float smoothDampSpeed = 1.0f; // Control the speed of the camera to be always looking behind the back of the boxer
    #endregion

    private Transform shoulder;
    private float zSpeed;
    private float ySpeed;
    private float maxCameraDist = 3.0f;
    Vector3 smoothPosition = Vector3.zero;

    #region Initial setup
    // Use this for initialization
	void Start () {
        if(!targetCamera)
        {
            targetCamera = GetComponentInChildren<Camera>();
        }
        // Seeds smoothPosition at the target so the first frame does not damp in from the world
        // origin.
        ResetPosition();
	}
    public override void ResetPosition()
    {
        if (shoulder == null)
        {
            // Looked up once and cached. shoulderPath continues the fixed rig path below Spine2
            // under target.
            shoulder = target.FindChild("BASE_Pugile/Hips/Spine/Spine1/Spine2/" + shoulderPath);
        }
        smoothPosition = target.position;
        smoothPosition.y = shoulder.position.y;
        zSpeed = 0.0f;
        ySpeed = 0.0f;
        maxCameraDist = 3.0f;
    }
    public override void ActivateCamera()
    {
        targetCamera.enabled = true;
    }

    public override void DisableCamera()
    {
        targetCamera.enabled = false;
    }
    #endregion
    #region Update method
    void LateUpdate()
    {
        if(targetCamera != null && targetCamera.enabled)
        {
            // X follows the target directly; only Z and Y are damped.
            smoothPosition.x = target.position.x;
            // The smoothTime is deltaTime*smoothDampSpeed, so it shrinks as the frame rate rises.
            // zSpeed and ySpeed carry the damping velocity between frames and are zeroed on reset.
            smoothPosition.z = Mathf.SmoothDamp(smoothPosition.z, target.position.z, ref zSpeed, Time.deltaTime * smoothDampSpeed);
            smoothPosition.y = Mathf.SmoothDamp(smoothPosition.y, shoulder.position.y, ref ySpeed, Time.deltaTime * smoothDampSpeed);
    
            // Adjust camera position (below the shoulder) based on character movements
            Vector3 closeCameraPos = smoothPosition + target.forward * cameraCloseOffset.z + target.right * cameraCloseOffset.x + Vector3.up * cameraCloseOffset.y;
            // Both offsets use the target's forward and right but world up for the vertical part.
            Vector3 farCameraPos = smoothPosition + target.forward * cameraOffset.z + target.right * cameraOffset.x + Vector3.up * cameraOffset.y;
            // Adjust the position of the camera auto
            Vector3 vecDist = closeCameraPos - farCameraPos;
            float curDist =  vecDist.magnitude;
            // maxCameraDist starts at 3 and eases toward the close-to-far span.
            maxCameraDist = Mathf.Lerp(maxCameraDist, curDist, Time.deltaTime * farToCloseSpeed);
            // maxCameraDist/curDist is the fraction of the way from the far point to the close
            // point. A span of 2 with maxCameraDist 1 puts the camera halfway, and once it catches
            // up the camera sits at the close offset.
            transform.position = curDist > 0.0f ? farCameraPos + vecDist * maxCameraDist / curDist : farCameraPos;
            // The camera faces where the target faces rather than looking at the target.
            transform.localRotation = Quaternion.LookRotation(target.transform.forward);
        }
    }
    #endregion


}
