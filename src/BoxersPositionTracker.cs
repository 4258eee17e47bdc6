/*
 * Each frame, recomputes a reference frame from the player and opponent local positions and moves
 * this object to their midpoint. The other scripts read that frame through the read-only Center,
 * Direction, Side and Distance properties.
 */
using UnityEngine;
/*
 * Class for keeping track of boxers' position in order to help camera control
 */


public class BoxersPositionTracker : MonoBehaviour {
    public Transform player;
    public Transform opponent;
    public bool playerIsReference = true;
    
    public Vector3 Center
    {
        get {
            return centerOfMass; }
    }

    public Vector3 Direction
    {
        get
        {
            return direction;
        }
    }

    public Vector3 Side
    {
        get
        {
            return side;
        }
    }

    public float Distance
    {
        get
        {
            return distance;
        }
    }

    Vector3 centerOfMass;
    float distance;
    Vector3 direction;
    Vector3 side;

    protected void ComputeReferenceFrame()
    {
        if(playerIsReference) {
            // Points from the reference boxer toward the other one.
            direction = opponent.localPosition - player.localPosition;
        } else {
            direction = player.localPosition - opponent.localPosition;   
        }
        distance = direction.magnitude;
        // Distance is stored before normalizing; if both boxers share a position, direction stays
        // zero.
        direction.Normalize();
        // Horizontal perpendicular of direction, for example direction (0,0,1) gives side
        // (-1,0,0).
        side = Vector3.Cross(direction, Vector3.up);
        Vector3 center = player.localPosition + opponent.localPosition;
        centerOfMass = center * 0.5f;

    }

    // Update is called once per frame
	void Update () {     
        ComputeReferenceFrame();
        // The midpoint is applied as a local position, in the same space as the boxer positions it
        // came from.
        transform.localPosition = centerOfMass;
	}
}
