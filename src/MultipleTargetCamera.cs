using UnityEngine;
/*
 * This class takes as input a BoxersPositionTracker
 * and centers the camera at the middle with a slight adjustment
 * in order to show well the specified target.
 * 
 * Customizable offset over Boxers front and side (x axis of boxers frame -> cross(forward, up)
 */
public class MultipleTargetCamera : TVCamera {

    public BoxersPositionTracker target;
    public bool playerIsReference = true;

    protected bool resetPosition;
    #region Ofssets and Weights
    public float cameraAimOffsetZ = 0.0f; // target aim within [player, opponent]
    public float playerWeight = 1.0f;
    public float opponentWeight = 1.0f;
    public Vector2 cameraAimOffsetXY = Vector2.zero;
    #endregion
    #region Zoom
    public bool zoom;
    public float zoomSpeed = 1.0f;
    public float zoomThreshold = 30.0f; // fov angle for which the camera zooms
    public float zoomTargetHeight = 10.0f;
    public float minFov = 8.0f;
    public float maxFov = 45.0f;
    #endregion
    private Vector3 centerOfAttention;


    public Vector3 CenterOfAttention
    {
        get { return centerOfAttention; }
    }

	// Use this for initialization
	void Start () {
        if (!targetCamera)
        {
            targetCamera = GetComponentInChildren<Camera>();
        }
	}

    public override void ActivateCamera()
    {
        targetCamera.enabled = true;
    }

    public override void DisableCamera()
    {
        targetCamera.enabled = false;
    }

    public override void ResetPosition()
    {
        resetPosition = true;
        ComputeFrame();
    }

    protected virtual void ComputeFrame()
    {
        ComputeCenterOfAttention();
    }
    // Computes the camera center of attention based on boxers position and custom offset
    protected void ComputeCenterOfAttention()
    {
        // Setting this flag to false negates the forward and side offsets, while the vertical
        // offset keeps its sign.
        if(playerIsReference)
        {
            centerOfAttention = target.transform.position + Vector3.up * cameraAimOffsetXY.y;
            // cameraAimOffsetZ is a fraction of the boxer distance. 0 aims at the midpoint, 0.5
            // aims at the boxer Direction points to, and -0.5 aims at the other boxer.
            centerOfAttention += target.Direction * target.Distance * cameraAimOffsetZ;
            centerOfAttention += target.Side * cameraAimOffsetXY.x;
        }
        else
        {
            centerOfAttention = target.transform.position + Vector3.up * cameraAimOffsetXY.y;
            centerOfAttention -= target.Direction * target.Distance * cameraAimOffsetZ;
            centerOfAttention -= target.Side * cameraAimOffsetXY.x;
        }
    }

    protected Vector3 ComputeCameraPos()
    {
        // Shifts the point from the midpoint along Direction toward the boxer with the larger
        // weight. Weights 1 and 3 at distance 4 give 2 * 2/4 = 1 unit. Equal weights give 0.
        float tScale = (target.Distance * 0.5f) * (opponentWeight - playerWeight) / (playerWeight + opponentWeight);

        return target.Center + target.Direction * tScale;
    }

    protected void Zoom()
    {
        // Picks the field of view that fits zoomTargetHeight at the camera's distance from the
        // midpoint, then clamps it to [minFov, maxFov].
        float boundingDistance = (transform.position - target.Center).magnitude;
        float fov = FovForDistanceAndHeight(boundingDistance, zoomTargetHeight);
        fov = Mathf.Clamp(fov, minFov, maxFov);
        // Lerping by zoomSpeed*deltaTime eases the field of view each frame instead of jumping.
        targetCamera.fieldOfView = Mathf.Lerp(targetCamera.fieldOfView, fov, zoomSpeed * Time.deltaTime);
    }

    public float FrustumHeightAtDistance(float distance)
    {
        // A field of view of 45 at distance 10 gives 2*10*tan(22.5°), about 8.28.
        return (2.0f * distance * Mathf.Tan(targetCamera.fieldOfView * 0.5f * Mathf.Deg2Rad));
    }

    public float FovForDistanceAndHeight(float distance, float height)
    {
        // This is the inverse of FrustumHeightAtDistance. Height 10 at distance 10 gives
        // 2*atan(0.5), about 53.1 degrees, and distance 0 gives 180.
        return 2f * Mathf.Atan(height * 0.5f / distance) * Mathf.Rad2Deg;
    }

    #region MonoBehaviour
    void LateUpdate()
    {
        if(targetCamera != null && targetCamera.enabled)
        {
            ComputeFrame();
            if (zoom)
            {
                Zoom();
            }
        }

    }
    #endregion
}
