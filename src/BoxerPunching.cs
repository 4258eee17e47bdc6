/*
 * Adds procedural arm IK on top of punch animations. Initialize caches the hips, the Animation
 * component and the opponent's head and spine targets, and builds a table of attack attributes
 * keyed by animation name. Punch picks the attributes, the three-bone arm chain for the punching
 * side, its glove collider and the aim point, and arms IK. LateUpdateFunction, called from outside
 * each frame, blends the solver's result into the animated pose over a normalized-time window.
 * Glove hitbox enter and exit calls redirect the aim to a point just short of the touched guard;
 * ResetAnimIK clears the punch state afterwards.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoxerPunching : MonoBehaviour {

    public bool enableIK;

    /// <summary>
    /// When true, CorrectPose recomputes the aim point every frame so it follows the moving target;
    /// contact with a guard clears it.
    /// </summary>
    private bool fixTargetPosition;

    private Transform[] leftChain, rightChain;

    private GameObject gloveEndPoint;

    private IKSolver ikSolver;

    // Map of punching types
    private Dictionary<string, AttackAttributes> punchesMap;

    //currentPunch attributes
    private AttackAttributes currentPunch;
    /// <summary>
    /// Filled by Punch in shoulder-to-hand order: the arm bone, its first child, then that child's
    /// first child; the solver receives it in this order.
    /// </summary>
    private Transform[] currentChain;
    private Transform target;

    // Root object in the hierarchy (hips)
    private Transform rootHips;

    // Animation component
    private Animation rootAnim;

    // Other references
    private Transform headTarget;
    private Transform bodyTarget;

    //Path procedutal variables
    private Vector3 targetPosition;
    private Transform guardTarget;
    private Transform gloveCollider;

    // Handling collisions
    private bool collision;
    /// <summary>
    /// collision holds only while the glove overlaps a guard; hasCollided stays set until the next
    /// Punch resets it.
    /// </summary>
    private bool hasCollided;

    public AttackAttributes CurrentPunch
    {
        get
        {
            return currentPunch;
        }
    }

    public string PunchType
    {
        get
        {
            return currentPunch.animName;
        }
    }

    public float AnimTime
    {
        get
        {
            // These animation properties index rootAnim by currentPunch.animName, so they are only
            // usable between Punch and ResetAnimIK.
            return rootAnim[currentPunch.animName].time;
        }
    }

    public float AnimLength
    {
        get
        {
            return rootAnim[currentPunch.animName].length;
        }
    }
        
    public float AnimSpeed
    {
        get
        {
            return rootAnim[currentPunch.animName].normalizedSpeed;
        }
    }

    public float CurrentAnimTime
    {
        get
        {
            return rootAnim[currentPunch.animName].normalizedTime;
        }
    }

    public void Initialize(Transform rootObject, Transform rootOpponent, List<AttackAttributes> attributes)
    {
        rootHips = rootObject.FindChild("Hips");
        rootAnim = rootObject.GetComponent<Animation>();

        ikSolver = new IK1JointAnalytic();

        // Dictionary.Add throws on a duplicate animName, so every attribute entry needs a distinct
        // animation name.
        punchesMap = new Dictionary<string, AttackAttributes>(attributes.Count);

        foreach(AttackAttributes a in attributes)
        {
            punchesMap.Add(a.animName, a);
        }

        hasCollided = false;
        collision = false;

        // Head target
        headTarget = rootOpponent.FindChild("BASE_Pugile/Hips/Spine/Spine1/Spine2/Neck/Head");

        bodyTarget = rootOpponent.FindChild("BASE_Pugile/Hips/Spine/Spine1/Spine2");

        if(headTarget == null)
        {
            DbgUtil.Error("Cannot find head target");
        }
        else if(bodyTarget == null)
        {
            DbgUtil.Error("Cannot find body target");
        }

        currentChain = new Transform[3];

		currentPunch = null;
        gloveCollider = null;
    }

    public void Punch(string punchType, float fadeTime = 0.5f)
    {

        // An unknown punchType is swallowed here, leaving currentPunch at whatever it held before
        // this call.
        try
        {
            currentPunch = punchesMap[punchType];
        }
        catch (System.Exception) { }

        if (currentPunch.leftSide)
        {
            currentChain[0] = rootHips.FindChild("Spine/Spine1/Spine2/LeftShoulder/LeftArm");
            currentChain[1] = currentChain[0].GetChild(0);
            currentChain[2] = currentChain[1].GetChild(0);
        }
        else
        {
            currentChain[0] = rootHips.FindChild("Spine/Spine1/Spine2/RightShoulder/RightArm");
            currentChain[1] = currentChain[0].GetChild(0);
            currentChain[2] = currentChain[1].GetChild(0);
        }

        // The glove is the first child of the last chain bone. Its collider and the
        // GloveCollider's punchActive flag are switched on for the duration of the punch.
        gloveCollider = currentChain[2].GetChild(0);

        // Select the correct target
        if(currentPunch.headTarget)
        {
            target = headTarget;
        }
        else
        {
            target = bodyTarget;
        }
        // Reset the collider
        collision = false;
        hasCollided = false;

        // Calc target position
        enableIK = true;
        gloveCollider.collider.enabled = true;
        gloveCollider.GetComponentInChildren<GloveCollider>().punchActive = true;

        // Computed once per punch; later frames only refresh it on guard contact or when
        // fixTargetPosition is set.
        targetPosition = GetTargetPosition();

    }

    public void OnGloveHitboxEnter(Collider other)
    {
        collision = true;
        hasCollided = true;
        fixTargetPosition = false;
        guardTarget = other.transform;
    }

    public void OnGloveHitboxExit(Collider other)
    {
        if (gloveCollider != null)
        {
            // Exit only drops punchActive and the guard reference; the collider itself stays
            // enabled until ResetAnimIK.
            gloveCollider.GetComponentInChildren<GloveCollider>().punchActive = false;
            collision = false;
            guardTarget = null;
        }
    }

    public void ResetAnimIK()
    {
        if(gloveCollider != null)
        {
            gloveCollider.collider.enabled = false;
        }
        
        gloveCollider = null;
        guardTarget = null;
        currentPunch = null;
        currentChain[0] = currentChain[1] = currentChain[2] = null;
        collision = false;
    }


    public void LateUpdateFunction()
    {
        if (currentPunch == null || !enableIK) return;

        CorrectPose();

        // Once the clip passes 80% of its normalized time, IK stays off until the next Punch
        // re-enables it.
        if(CurrentAnimTime >= 0.8f)
        {
            enableIK = false;
        }
    }

    // Position wher the glove should wrap
    private Vector3 GetTargetPosition()
    {
        if (target != null)
        {
            // The attribute offset is in the target bone's local space, so the aim point moves and
            // turns with the opponent.
            return target.TransformPoint(currentPunch.offset);
        }

        return Vector3.zero;
    }

    // Position where the glove should wrap in a collision with opponent guard
    private Vector3 CollisionWithGloves()
    {
        // The aim point is the guard centre pulled back hitRadiusMod along the glove-to-guard
        // direction. The glove's offset from the last bone is then subtracted, so the solved last
        // bone leaves the glove there. Example: guard at (0,0,1), glove at the origin,
        // hitRadiusMod 0.2 gives a glove goal of (0,0,0.8).
        Vector3 angle = guardTarget.position - gloveCollider.transform.position;
        angle.Normalize();

        Vector3 target = guardTarget.position - angle*currentPunch.hitRadiusMod;

        Vector3 endVect = gloveCollider.transform.position - currentChain[2].position;
    
        Vector3 vect = target - endVect;

        return vect;

    }

    void CorrectPose()
    {
        AnimationState state = rootAnim[currentPunch.animName];
        float factor = 0;

        // A zero-weight state leaves factor at 0, so a faded-out punch clip gets no correction.
        if(state.weight > 0)
        {
            if(collision)
            {
                targetPosition = CollisionWithGloves();
            }
            else if(fixTargetPosition)
            {
                targetPosition = GetTargetPosition();
            }

            factor = IkFactor(state.normalizedTime);
        }

        // Tiny factors skip the solver entirely and leave the animated pose untouched.
        if (factor > 0.001)
        {

            IKCorrection(targetPosition, factor);

        }
    }

    /// <summary>
    /// Trapezoid weight over normalized time: 0 before ikStartIN, a ramp clamped to 1 by ikEndIN,
    /// then a linear fall from 1 at ikStartOUT to 0 at ikEndOUT. Example with IN 0.1–0.3 and OUT
    /// 0.5–0.7: t 0.2 gives 0.5, t 0.4 gives 1, t 0.6 gives 0.5, and t 0.75 gives 0.
    /// </summary>
    private float IkFactor(float t)
    {
        float startIk = currentPunch.ikStartIN;
        float endIk = currentPunch.ikEndIN;

        float startIkD = currentPunch.ikStartOUT;
        float endIkD = currentPunch.ikEndOUT;

        if (t < startIk || t > endIkD)
        {
            return 0;
        }
        if (t <= startIkD)
        {
            float ratio = Mathf.Clamp01((t - startIk) / (endIk - startIk));

            return ratio;
        }
        else
        {
            float ratio = (endIkD - t) / (endIkD - startIkD);

            return ratio;
        }
    }

    void IKCorrection(Vector3 targetPos, float ratio)
    {
        // The animated local rotations are saved, then fully solved. Slerping back by ratio means
        // 1 gives the pure IK pose and 0 the pure animation.
        Quaternion[] startRotation = new Quaternion[currentChain.Length];

        for(int i=0; i< currentChain.Length; i++)
        {
            startRotation[i] = currentChain[i].localRotation;
        }

        ikSolver.Solve(currentChain, targetPos);

        for(int i=0; i<currentChain.Length; i++)
        {
            currentChain[i].localRotation = Quaternion.Slerp(startRotation[i], currentChain[i].localRotation, ratio); 
        }

    }

}
