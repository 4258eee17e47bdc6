using UnityEngine;
using System;
using Mixamo;

public class BoxerController : MonoBehaviour
{
    /*****************************************\
     *          INSPECTOR PROPERTIES         *
    \*****************************************/

    #region INSPECTOR PROPERTIES
    public GameObject boxerOpponent;
    public BoxerAttackConfig animConfig;
    public GameObject eventListener;

    public bool blockInDefense;
    public float maxHeadHitRadius;
    public float maxBodyHitRadius;
    public CapsuleCollider headCollider;
    public CapsuleCollider bodyCollider;

    public float punchingAnimCrossFadeStart = 0.85f;
    public float knockBackFadeIn = 1.0f;
    public float knockFrontFadeIn = 1.0f;
    public float moveTime = 1.0f;
    public float offsetDir = 0.2f;
    public float minHitReactionWeight = 0.3f;

    public float rotSpeed = 6.0f;
    public float posDamp = 0.65f;

    public float blockLeftOutTime = 0.75f;
    public float blockRightOutTime = 0.75f;
    public float idleTrasitionThr = 0.75f;

    public float defTimeJab = 0.1f;
    public float defTimeCross = 0.3f;
    public float defTimeCrossBob = 0.3f;
    public float defTimeUppercutLead = 0.4f;
    public float defTimeUppercutBack = 0.4f;
    public float defTimeUppercutLeadBob = 0.4f;
    public float defTimeUppercutBackBob = 0.4f;
    public float defTimeUppercutLeadBody = 0.4f;
    public float defTimeUppercutBackBody = 0.4f;
    public float defTimeHookLead = 0.4f;
    public float defTimeHookBack = 0.4f;
    public float defTimeHookLeadBody = 0.4f;
    public float defTimeHookBackBody = 0.4f;

    public float defSpeed1 = 1.0f;
    public float defSpeed2 = 1.0f;
    public float defSpeed3 = 1.0f;
    public float defSpeed4 = 1.0f;


    //variables needed to control movement
    float distanceToKeep = 12.0f;
    #endregion

    /*****************************************\
     *              ATTRIBUTES               *
    \*****************************************/

    #region ATTRIBUTES
    //object to be punched information
    float defSpeed;

    //boxer information
    BoxerPunching boxerPunching;
    RootMotionComputer boxerComputer;

    //variables needed to control movement
    int movX = 0;
    int movY = 0;
    public float headSpeed = 10.0f;

    string koAnim = null;
    string koAnimRecovery = null;
    string defenseAnim = null;
    float moveTimeFront = 0.0f;
    float moveTimeSide = 0.0f;
    bool resetPosition = true;

    float hitReactionControl = 0.0f;

    //animation flag
    float stateWeight = 1.0f;

    //variables needed to control the attack
    PunchEvent currentPunch = null;

    //position controllers
    Vector3 curPos;
    Vector3 posVel;

    //head information
    float headHitRadius;
    float bodyHitRadius;

    float prevAnimTime = 0.0f;
    float hitboxCollisionTimer = 0.0f;

    int hitPoints = 0;
    Fighter fighterModel = null;
    int hitPointsMax = 0;
    bool initialized = false;
    bool damageApplied = false;

    Transform headTarget;
    public float headD = 0.1f;
    public float headRotClamp = 70.0f;
    Transform headNode;
    Vector3 smoothPos;
    bool resetHeadPos = true;

    /// <summary>
    /// Gets the current health of this BoxerController.
    /// </summary>
    /// <value>The current health of this BoxerController.</value>
    public int HitPoints { get { return hitPoints; } }

    /// <summary>
    /// Gets the current health of this BoxerController on a
    /// 0..1 scale.
    /// </summary>
    /// <value>The current health of this BoxerController on a 0..1 scale.</value>
    public float HitPointsPercent { get { return (float)hitPoints / (float)hitPointsMax; } }

    //animation behaviors
    public enum BoxerAnimState
    {
        ANIM_STATE_NONE,
        ANIM_STATE_MOVING,
        ANIM_STATE_IDLE,
        ANIM_STATE_PUNCHING,
        ANIM_STATE_DEFENDING,
        ANIM_STATE_HIT,
        ANIM_STATE_HIT_AND_KO,
        ANIM_STATE_KNOCKOUT,
        ANIM_STATE_KO_RECOVERY,
    }

    BoxerAnimState currentState = BoxerAnimState.ANIM_STATE_NONE;
    BoxerAnimState transitionState = BoxerAnimState.ANIM_STATE_NONE;

    float nextStateWeight = 0.0f;
    float transitionTime = 0.0f;
    bool isTransitioning = false;
    float hitKoBlend = 0.0f;
    float defTimer = 0.0f;
    float blockOutTime = 0.0f;

    BoxerState boxerState = BoxerState.IDLE;

    float actionTime = 0.0f;

    BoxerAnim hitReaction;
    float idleWeight, leftWeight, rightWeight, fwdWeight, backWeight;

    /// <summary>
    /// Gets a value indicating whether this BoxerController
    /// is in a knockout state.
    /// </summary>
    /// <value><c>true</c> if this BoxerController is in a
    /// knockout state; otherwise, <c>false</c>.</value>
    public bool IsKnockout { get { return currentState == BoxerAnimState.ANIM_STATE_KNOCKOUT; } }

    /// <summary>
    /// Gets a value indicating whether this BoxerController
    /// is in an idle state.
    /// </summary>
    /// <value><c>true</c> if this BoxerController is in an
    /// idle state; otherwise, <c>false</c>.</value>
    public bool IsIdle
    {
        get
        {
            if (currentState == BoxerAnimState.ANIM_STATE_IDLE)
            {
                return true;
            }
            else if (isTransitioning && transitionState == BoxerAnimState.ANIM_STATE_IDLE && nextStateWeight >= idleTrasitionThr)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Gets the current animation state.
    /// </summary>
    /// <value>The current animation state.</value>
    public BoxerAnimState AnimState { get { return currentState; } }

    /// <summary>
    /// Gets this BoxerController's hip bone transform.
    /// </summary>
    /// <value>This BoxerController's hip bone transform.</value>
    public Transform Hips { get { return boxerComputer.pelvis; } }
    #endregion

    /*****************************************\
     *           CONTROLLER BEHAVIOR         *
    \*****************************************/

    #region CONTROLLER_BEHAVIOR
    /// <summary>
    /// Called just in the first time. Initializes the object
    /// according to the current fighter model.
    /// </summary>
    void InitOnce()
    {
        // Runs its setup only once per component. A repeated Initialize would otherwise add a
        // second set of collision signalers, and every hit would be reported twice.
        if (initialized) return;

        headHitRadius = headCollider.radius;

        bodyHitRadius = bodyCollider.radius;

        //signal calls for colliders
        CollisionSignaler sigHead = headCollider.gameObject.AddComponent<CollisionSignaler>();
        CollisionSignaler sigBody = bodyCollider.gameObject.AddComponent<CollisionSignaler>();
        sigHead.receiver = gameObject;
        sigHead.onEnter = "OnHeadHit";
        sigBody.receiver = gameObject;
        sigBody.onEnter = "OnBodyHit";
        if(fighterModel != null)
        {
            //alter the boxer appearence and characteristics
            GetComponent<CharacterCustomization>().BuildCustomization(fighterModel.Weight,
                fighterModel.customization, true);
        }

        //obtain refrences
        boxerComputer = GetComponent<RootMotionComputer>();
        boxerPunching = GetComponent<BoxerPunching>();

        //configure the punching object
        boxerPunching.Initialize(boxerComputer.anim.transform, boxerOpponent.transform, animConfig.attackAttributes);
        // The punching setup and the animation config must run before the root motion computer is
        // initialized, so its clips already exist.
        animConfig.SetupAnimations(boxerComputer.anim);

        //configure the animations from the example
        boxerComputer.Initialize();

        // Both head bones are found by a fixed rig path. If the path is missing, headTarget is
        // null and the head look is skipped, but headNode would then be null as well.
        headTarget = boxerOpponent.transform.FindChild("BASE_Pugile/Hips/Spine/Spine1/Spine2/Neck/Head");
        headNode = transform.FindChild("BASE_Pugile/Hips/Spine/Spine1/Spine2/Neck/Head");

        initialized = true;
    }

    /// <summary>
    /// Resets the different boxer states.
    /// </summary>
    void ResetState()
    {
        movX = 0;
        movY = 0;

        //remove different movement and animations
        koAnim = null;
        koAnimRecovery = null;
        defenseAnim = null;
        moveTimeFront = 0.0f;
        moveTimeSide = 0.0f;
        hitReactionControl = 0.0f;
        currentPunch = null;
        prevAnimTime = 0.0f;
        hitboxCollisionTimer = 0.0f;

        //restart the boxer states
        currentState = BoxerAnimState.ANIM_STATE_NONE;
        transitionState = BoxerAnimState.ANIM_STATE_NONE;

        //variables for the attack behavior
        resetPosition = true;
        // Repeats several resets above; this changes nothing.
        movY = movX = 0;
        moveTimeFront = 0.0f;
        moveTimeSide = 0.0f;
        koAnim = null;
        damageApplied = false;

        //animation parameters
        stateWeight = 1.0f;
        nextStateWeight = 0.0f;
        transitionTime = 0.0f;
        hitKoBlend = 0.0f;
        isTransitioning = false;
        defTimer = 0.0f;
        blockOutTime = 0.0f;
        actionTime = 0.0f;
        resetHeadPos = true;

        if (boxerComputer != null)
        {
            boxerComputer.anim.Stop();
        }
    }

    /// <summary>
    /// Initializes the hit points from the fighter model, or
    /// with default values when there is none.
    /// </summary>
    void InitFatigueAndHp()
    {
        if (fighterModel != null)
        {
            // Hit points come from the fighter model when there is one, otherwise both current and
            // maximum default to 100.
            hitPoints = fighterModel.hp.current;
            hitPointsMax = fighterModel.hp.max;
        }
        else
        {
            hitPoints = 100;
            hitPointsMax = 100;
        }
    }

    /// <summary>
    /// Initializes a BoxerController with a fighter model.
    /// </summary>
    /// <param name="fighter">Fighter model to customize this
    /// BoxerController.</param>
    public void Initialize(Fighter fighter)
    {
        //alter the boxer appearence and characteristics
        fighterModel = fighter;
        
        InitOnce();

        InitFatigueAndHp();

        //restart the boxer states
        ResetState();
    }

    /// <summary>
    /// Sets the boxer behavior to idle state.
    /// </summary>
    public void SetIdle()
    {
        //stop any animation action
        boxerComputer.anim.Stop();

        //set the weights of the animations
        boxerComputer.anim["idle"].normalizedTime = UnityEngine.Random.value;
        boxerComputer.anim["idle"].enabled = true;

        //play the animation
        boxerComputer.anim.Play();

        //make sure the animation exits the first frame
        boxerComputer.isFirstFrame = true;
        resetHeadPos = true;

        //make the transition
        TransitionTo(BoxerAnimState.ANIM_STATE_IDLE, 0.0f);

        //change the boxer sate
        ChangeBoxerState(BoxerState.IDLE);
    }

    /// <summary>
    /// Simulates a warmup action before the fight starts.
    /// </summary>
    /// <param name="startPosition">Transform at which to simulate the
    /// the warmup action.</param>
    public void Warmup(Transform startPosition)
    {
        transform.localPosition = startPosition.localPosition;
        transform.localRotation = startPosition.localRotation;
        boxerComputer.anim.Play("warmup", PlayMode.StopAll);
        // The start point is randomized within 15–35% of the warmup clip (and 0–80% of the intro)
        // so the two fighters play out of step.
        float start = Mathf.Lerp(0.15f, 0.35f, UnityEngine.Random.value);
        boxerComputer.anim["warmup"].normalizedTime = start;
        this.currentState = BoxerAnimState.ANIM_STATE_NONE;
    }

    /// <summary>
    /// Simulates a ring entrance action before the fight starts.
    /// </summary>
    /// <param name="startPosition">Transform at which to simulate the
    /// the ring entrance action.</param>
    public void RingEntrance(Transform startPosition)
    {
        transform.localPosition = startPosition.localPosition;
        transform.localRotation = startPosition.localRotation;

        boxerComputer.anim.Play("intro", PlayMode.StopAll);
        float start = Mathf.Lerp(0.0f, 0.8f, UnityEngine.Random.value);
        boxerComputer.anim["intro"].normalizedTime = start;
        this.currentState = BoxerAnimState.ANIM_STATE_NONE;
    }

    /// <summary>
    /// Sets the winning animation for this BoxerController.
    /// </summary>
    public void SetWinningAnimation()
    {
        boxerComputer.anim.Stop();
        boxerComputer.anim.Play("winner");
        ChangeBoxerState(BoxerState.IDLE);
        ResetAnimState();
    }

    /// <summary>
    /// Sets the losing animation for this BoxerController.
    /// </summary>
    public void SetLoserAnimation()
    {
        boxerComputer.anim.Stop();
        boxerComputer.anim.Play("loser");
        ChangeBoxerState(BoxerState.IDLE);
        ResetAnimState();
    }

    /// <summary>
    /// Updates the current health of this BoxerController. 
    /// </summary>
    public void UpdateHitPoints()
    {
        if (fighterModel != null)
        {
            hitPoints = fighterModel.hp.current;
        }
    }

    /// <summary>
    /// Chages the XY axis weight to collect the wished movement.
    /// </summary>
    /// <param name="x">X axis value (if the object should move
    /// left or right.</param>
    /// <param name="y">Y axis value (if the object should move
    /// forward or backwards.</param>
    public void Move(int x, int y)
    {
        movX = x;
        movY = y;
        TransitionTo(BoxerAnimState.ANIM_STATE_MOVING, 0.25f);
    }

    /// <summary>
    /// Sets the behavior of the boxer to attack.
    /// </summary>
    /// <param name="ev">Definition of the attack event.</param>
    public void Attack(PunchEvent ev)
    {
        //configure the punch and its parameters
        currentPunch = ev;
        boxerPunching.Punch(currentPunch.attack.type, 0.5f);

        //change the boxer state to attack
        ChangeBoxerState(BoxerState.ATTACK);

        //notify the opponent he's supposed to defend or hit
        boxerOpponent.SendMessage("OpponentStartPunching", currentPunch);
    }

    /// <summary>
    /// Prepares the punching action for the boxer.
    /// </summary>
    /// <param name="punchEvent">Attack animation to perform.</param>
    /// <param name="boxerDistance">Distance at which the boxer will stand
    /// after executing the attack.</param>
    public void SetAttackBehavior(PunchEvent punchEvent, float boxerDistance)
    {
        //store the attack animation
        distanceToKeep = boxerDistance;
        currentPunch = punchEvent;

        //restart movement variables
        moveTimeFront = 0.0f;
        moveTimeSide = 0.0f;
        hitboxCollisionTimer = 0.0f;
        resetPosition = true;

        //disable the hit boxes
        headCollider.enabled = false;
        bodyCollider.enabled = false;

        //restart variables
        damageApplied = false;
        actionTime = 0.0f;

        //enable the boxe glaver colliders
        if (!headCollider.gameObject.activeSelf)
        {
            headCollider.gameObject.SetActive(true);
        }
        if (!bodyCollider.gameObject.activeSelf)
        {
            bodyCollider.gameObject.SetActive(true);
        }

        //change the boxer state to move
        ChangeBoxerState(BoxerState.PREPARE_ATTACK_PHASE);

        //perform the transition to movement state
        TransitionTo(BoxerAnimState.ANIM_STATE_MOVING, 0.0f);
    }

    /// <summary>
    /// Sets the ready to defend behavior for the boxer. It needs to face the adversary
    /// and start approaching according to the correct distance.
    /// </summary>
    /// <param name="punchEvent">Definition of the attack to defend from.</param>
    /// <param name="boxerDistance">Distance at which the boxer will stand
    /// after defending the attack.</param>
    public void SetDefenseBehavior(PunchEvent punchEvent, float boxerDistance)
    {
        distanceToKeep = boxerDistance;
        currentPunch = punchEvent;
        actionTime = 0.0f;

        moveTimeFront = 0.0f;
        moveTimeSide = 0.0f;
        hitboxCollisionTimer = 0.0f;
        resetPosition = true;

        damageApplied = false;

        // Only the hitbox matching the punch's target stays active: body for "_body" types, head
        // otherwise. This stops a head punch from registering on the body collider.
        bool torso = !currentPunch.attack.type.EndsWith("_body");
        headCollider.enabled = torso;
        bodyCollider.enabled = !torso;

        //enable the boxe glaver colliders
        if (!headCollider.gameObject.activeSelf)
        {
            headCollider.gameObject.SetActive(true);
        }
        if (!bodyCollider.gameObject.activeSelf)
        {
            bodyCollider.gameObject.SetActive(true);
        }

        //change the behavior of the boxer
        ChangeBoxerState(BoxerState.PREPARE_DEFENSE_PHASE);

        //perform the transition to movement
        TransitionTo(BoxerAnimState.ANIM_STATE_MOVING, 0.0f);
    }

    /// <summary>
    /// Starts the boxer's Knock Out recovery behavior.
    /// </summary>
    /// <param name="recoveryTime">How long it will take for the boxer to get up.</param>
    public void KnockOutRecovery(float recoveryTime)
    {
        // The object is moved to the animated root first, because KO clips are played without root
        // motion. Without this, the boxer would stand up where the fall began.
        this.gameObject.transform.position = boxerComputer.rootNode.position;
        // If the allowed time is at least 1.25 times the normal get-up clip, the "_slow" variant
        // is used instead. The speed is then fitted so the clip lasts exactly recoveryTime. For
        // example, a 2 s clip given 4 s plays at speed 0.5. recoveryTime must be greater than
        // zero, and koAnimRecovery must already be set by ChooseKoAnim.
        if (recoveryTime >= boxerComputer.anim[koAnimRecovery].length * 1.25f)
        {
            koAnimRecovery += "_slow";
        }
        float speed = boxerComputer.anim[koAnimRecovery].length / recoveryTime;
        boxerComputer.anim[koAnimRecovery].speed = speed;
        TransitionTo(BoxerAnimState.ANIM_STATE_KO_RECOVERY, 0.0f);
    }

    /// <summary>
    /// Sets the behavior of the boxer to KO.
    /// </summary>
    public void KnockedOut()
    {
        currentState = BoxerAnimState.ANIM_STATE_KNOCKOUT;
    }

    /// <summary>
    /// Waits the countdown.
    /// </summary>
    public void WaitCountdown()
    {
        SetIdle();
    }

    /// <summary>
    /// Executes all necessary to start the round.
    /// </summary>
    public void RoundStart()
    {
        SetIdle();
        UpdateHitPoints();
    }

    /// <summary>
    /// Executes all necessary to end the round.
    /// </summary>
    public void RoundEnd()
    {
        SetIdle();
        UpdateHitPoints();
    }

    /// <summary>
    /// Sets the boxer's local position and facing angle.
    /// </summary>
    /// <param name="pos">Target local position.</param>
    /// <param name="angle">Target angle around the vertical axis.</param>
    public void SetPosition(Vector3 pos, float angle)
    {
        transform.localPosition = pos;
        transform.localRotation = Quaternion.Euler(0.0f, angle, 0.0f);
    }

    /// <summary>
    /// Sets the boxer's position and rotation.
    /// </summary>
    /// <param name="xform">Target transform.</param>
    public void SetPosition(Transform xform)
    {
        transform.position = xform.position;
        transform.rotation = xform.rotation;
    }
    #endregion

    /*****************************************\
     *          AMIMATIONS  AND STATES       *
    \*****************************************/

    #region ANIMATIONS_AND_STATES
    /// <summary>
    /// Update this instance.
    /// </summary>
    void Update()
    {
        UpdateState();
        UpdateAnimations();
    }

    /// <summary>
    /// Changes the state of the boxer.
    /// </summary>
    /// <param name="state">New state for the boxer.</param>
    void ChangeBoxerState(BoxerState state)
    {
        if (state == BoxerState.ATTACK)
        {
            prevAnimTime = 0.0f;
            TransitionTo(BoxerAnimState.ANIM_STATE_PUNCHING, 0.25f);
        }

        //change the boxer state
        boxerState = state;
    }

    /// <summary>
    /// Updates the boxer's behaviors.
    /// </summary>
    void UpdateState()
    {
        // Both approach phases wait for the same startAttackTime from the event, so attacker and
        // defender stop shuffling on the same frame.
        if (boxerState == BoxerState.PREPARE_ATTACK_PHASE)
        {
            //update the time
            actionTime += Time.deltaTime;

            //check if the event time has been reached to start atacking the opponent
            if (actionTime >= currentPunch.startAttackTime)
            {
                //stop moving
                movX = 0;
                movY = 0;

                //start the punch animation
                boxerPunching.Punch(currentPunch.attack.type, 0.5f);

                //notify the event handler
                if (eventListener != null)
                {
                    eventListener.SendMessage("OnBoxerAttack", gameObject, SendMessageOptions.DontRequireReceiver);
                }

                //change the boxer behavior
                ChangeBoxerState(BoxerState.ATTACK);

                //start the effect
                GetComponent<BoxerFx>().OnPunchHitFx();

                //notify the opponent he's supposed to defend or hit
                boxerOpponent.SendMessage("OpponentStartPunching", currentPunch);
            }
        }
        else if (boxerState == BoxerState.PREPARE_DEFENSE_PHASE)
        {
            //update the time
            actionTime += Time.deltaTime;

            //check if the event time has been reached to start atacking the opponent
            if (actionTime >= currentPunch.startAttackTime)
            {
                //stop movement
                movX = 0;
                movY = 0;

                //change the boxer behavior to defend
                ChangeBoxerState(BoxerState.DEFENSE);
            }
        }
    }

    /// <summary>
    /// This function is called to notify this BoxerController
    /// that his opponent is punching.
    /// </summary>
    /// <param name="ev">Definition of the attack information
    /// from the adversary.</param>
    void OpponentStartPunching(PunchEvent ev)
    {
        // Called through SendMessage from the attacking opponent. A dodge starts at once. A block
        // waits defTimer seconds through Invoke, so it lines up with the punch's arrival.
        currentPunch = ev;
        prevAnimTime = 0.0f;
        hitboxCollisionTimer = 0.0f;

        //updates the animation
        if (ev.defense.dodge.dodged)
        {
            ChooseDodge(ev.attack.type);
            StartDefending();

            //notify the event handler
            if (eventListener != null)
            {
                eventListener.SendMessage("OnBoxerDodge", gameObject, SendMessageOptions.DontRequireReceiver);
            }
        }
        else
        {
            ChooseDefenseType(ev.attack.type);
            Invoke("StartDefending", defTimer);

            //notify the event handler
            if (eventListener != null)
            {
                eventListener.SendMessage("OnBoxerDefense", gameObject, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// Chooses the type of the dodge.
    /// </summary>
    /// <param name="punchType">Type of the attack as a string.</param>
    void ChooseDodge(string punchType)
    {
        //correctly setup parameters
        blockInDefense = false;
        defTimer = 0.0f;
        blockOutTime = 0.75f;

        //disable the hit boxes
        bodyCollider.enabled = false;
        headCollider.enabled = false;

        //choose the correct defense animation according to the animation
        defSpeed = 1;
        // The side of a dodge follows the attacking hand: lead punches are dodged to the right and
        // back punches to the left, whatever the height. Both hitboxes are disabled so a dodged
        // punch cannot register.
        if (punchType.EndsWith("_body"))
        {
            if (punchType.StartsWith("lead"))
            {
                defenseAnim = "dodge_right"; //& lead_hook_body
            }
            else
            {
                defenseAnim = "dodge_left"; //& back_hook_body
            }
        }
        else
        {
            if (punchType.StartsWith("lead"))
            {
                defenseAnim = "dodge_right"; //& jab && cross & lead_hook & lead_uppercut
            }
            else
            {
                defenseAnim = "dodge_left"; //& back_hook && back_uppercut
            }
        }
    }

    /// <summary>
    /// Chooses the type of the defense based on the attack type.
    /// </summary>
    /// <param name="punchType">Type of the attack as a string.</param>
    void ChooseDefenseType(string punchType)
    {
        if (punchType.EndsWith("_body"))
        {
            if (punchType.StartsWith("lead_hook"))
            {
                defenseAnim = "block_low";
                defTimer = defTimeHookLeadBody;
            }
            else if (punchType.StartsWith("back_hook"))
            {
                defenseAnim = "block_low";
                defTimer = defTimeHookBackBody;
            }
            else if (punchType.StartsWith("lead_up"))
            {
                defenseAnim = "block_low";
                defTimer = defTimeUppercutLeadBody;
            }
            else
            {
                defenseAnim = "block_low";
                defTimer = defTimeUppercutBackBody;
            }

            //correctly setup parameters
            blockInDefense = true;

            //correctly setup parameters
            defSpeed = defSpeed2;

            bodyCollider.enabled = true;
            headCollider.enabled = false;
        }
        else
        {
            //correctly setup parameters
            blockInDefense = false;
            blockOutTime = 0.75f;

            //disable the hit boxes
            bodyCollider.enabled = false;
            headCollider.enabled = true;

            //default delay between animation
            defTimer = 0.0f;

            //choose the correct defense animation according to the animation
            bool dodge = UnityEngine.Random.value < 0.3f;
            // Head punch types are matched exactly. A type that is not listed keeps the
            // defenseAnim and speed left from the previous exchange.
            if (punchType == "jab")
            {
                if (dodge)
                {
                    defenseAnim = "block_bob_right";
                    defTimer = defTimeJab;
                    defSpeed = defSpeed3;
                }
                else
                {
                    defenseAnim = "block_high";
                    defSpeed = defSpeed1;
                    blockInDefense = true;
                }
            }
            else if (punchType == "cross")
            {
                if (dodge)
                {
                    defenseAnim = "block_bob_right";
                    defTimer = defTimeCrossBob;
                    defSpeed = defSpeed3;
                    blockOutTime = blockRightOutTime;
                }
                else
                {
                    defenseAnim = "block_high";
                    defSpeed = defSpeed1;
                    defTimer = defTimeCross;
                    blockInDefense = true;
                }
            }
            else if (punchType == "lead_uppercut")
            {
                if (dodge)
                {
                    defenseAnim = "block_bob_left";
                    defTimer = defTimeUppercutLeadBob;
                    blockOutTime = blockLeftOutTime;
                    defSpeed = defSpeed4;
                }
                else
                {
                    defenseAnim = "block_low";
                    defTimer = defTimeUppercutLead;
                    blockInDefense = true;
                }
            }
            else if (punchType == "back_uppercut")
            {
                if (dodge)
                {
                    defenseAnim = "block_bob_left";
                    defTimer = defTimeUppercutBackBob;
                    blockOutTime = blockLeftOutTime;
                    defSpeed = defSpeed4;
                }
                else
                {
                    defenseAnim = "block_high";
                    defSpeed = defSpeed1;
                    defTimer = defTimeUppercutBack;
                    blockInDefense = true;
                }
            }
            else if (punchType == "lead_hook")
            {
                if (dodge)
                {
                    defenseAnim = "block_bob_right";
                    defTimer = defTimeHookLead;
                    defSpeed = defSpeed3;
                }
                else
                {
                    defenseAnim = "block_high";
                    defSpeed = defSpeed1;
                    blockInDefense = true;
                }
            }
            else if (punchType == "back_hook")
            {
                if (dodge)
                {
                    defenseAnim = "block_bob_right";
                    defTimer = defTimeHookBack;
                    defSpeed = defSpeed3;
                }
                else
                {
                    defenseAnim = "block_high";
                    defSpeed = defSpeed1;
                    blockInDefense = true;
                }
            }
        }
    }

    /// <summary>
    /// Makes the transition from movement to the defense animation
    /// as soon as the defense has started.
    /// </summary>
    void StartDefending()
    {
        // The defense starts only from the moving state. If the delayed call arrives after the
        // boxer has already left movement, for example because it was hit, no defense plays.
        if (currentState == BoxerAnimState.ANIM_STATE_MOVING)
        {
            //override the state
            TransitionTo(BoxerAnimState.ANIM_STATE_DEFENDING, 0.1f);

            //notify the boxer to initiate the fx of defense
            GetComponent<BoxerFx>().DefenseFx();
        }
    }

    /// <summary>
    /// Randoms the movement.
    /// </summary>
    /// <param name="distance">Current distance to the opponent.</param>
    void RandomMovement(float distance)
    {
        //update the time
        moveTimeSide -= Time.deltaTime;
        moveTimeFront -= Time.deltaTime;

        //choose a new side movement
        if (moveTimeSide <= 0.0f)
        {
            movX = UnityEngine.Random.value > 0.5f ? 1 : -1;
            moveTimeSide = 1.0f;
        }

        //choose the direction
        if (moveTimeFront <= 0.0f)
        {
            if (distance > distanceToKeep)
            {
                moveTimeFront = 0.1f;
                movY = 1;
            }
            else if (distance < distanceToKeep)
            {
                movY = -1;
                moveTimeFront = 0.1f;
            }
            else
            {
                moveTimeFront = 0.0f;
                movY = 0;
            }
        }
    }

    //funtion to init an animation state
    void EnterAnimState(BoxerAnimState animState)
    {
        if (animState == BoxerAnimState.ANIM_STATE_IDLE)
        {
            boxerComputer.anim["idle"].weight = 0;
            boxerComputer.anim["idle"].enabled = true;
        }

        if (animState == BoxerAnimState.ANIM_STATE_MOVING)
        {
            boxerComputer.anim["idle"].weight = 1.0f;
            boxerComputer.anim["step_left"].weight = 0.0f;
            boxerComputer.anim["step_right"].weight = 0.0f;
            boxerComputer.anim["step_fwd"].weight = 0.0f;
            boxerComputer.anim["step_back"].weight = 0.0f;

            boxerComputer.anim["step_left"].enabled = true;
            boxerComputer.anim["step_right"].enabled = true;
            boxerComputer.anim["step_fwd"].enabled = true;
            boxerComputer.anim["step_back"].enabled = true;

            leftWeight = rightWeight = fwdWeight = backWeight = 0.0f;
            idleWeight = 1.0f;

            // Moving does not reset the root motion first-frame flag the way idle does, so root
            // tracking continues without a jump.
            boxerComputer.isFirstFrame = false;
            resetHeadPos = true;
        }
        else if (animState == BoxerAnimState.ANIM_STATE_HIT_AND_KO)
        {
            if (eventListener != null)
            {
                eventListener.SendMessage("OnBoxerKO", SendMessageOptions.DontRequireReceiver);
            }

            boxerComputer.anim["idle"].weight = 0;
            boxerComputer.anim["idle"].enabled = false;
            // The hit reaction starts at its configured start time. The KO clip starts at 0.65 s
            // with zero weight and is blended in by UpdateHitKoAnimState.
            boxerComputer.anim[hitReaction.animName].weight = 0;
            boxerComputer.anim[hitReaction.animName].normalizedTime = hitReaction.startTime;
            boxerComputer.anim[hitReaction.animName].enabled = true;
            boxerComputer.anim[koAnim].weight = 0;
            boxerComputer.anim[koAnim].time = 0.65f;
            boxerComputer.anim[koAnim].enabled = true;
            hitKoBlend = 0.0f;
            resetHeadPos = true;
        }
        else if (animState == BoxerAnimState.ANIM_STATE_HIT)
        {
            boxerComputer.anim["idle"].weight = 0;
            boxerComputer.anim["idle"].enabled = false;
            boxerComputer.anim[hitReaction.animName].weight = 0;
            boxerComputer.anim[hitReaction.animName].normalizedTime = hitReaction.startTime;
            boxerComputer.anim[hitReaction.animName].enabled = true;
            resetHeadPos = false;
        }
        else if (animState == BoxerAnimState.ANIM_STATE_DEFENDING)
        {
            boxerComputer.anim[defenseAnim].weight = 0;
            boxerComputer.anim[defenseAnim].normalizedTime = 0.0f;
            boxerComputer.anim[defenseAnim].enabled = true;
            boxerComputer.anim[defenseAnim].normalizedSpeed = defSpeed;
        }
        else if (animState == BoxerAnimState.ANIM_STATE_PUNCHING)
        {

            boxerComputer.anim[boxerPunching.PunchType].normalizedTime = 0.0f;
            boxerComputer.anim[boxerPunching.PunchType].weight = 0.0f;
            boxerComputer.anim[boxerPunching.PunchType].enabled = true;
        }
        else if (animState == BoxerAnimState.ANIM_STATE_KNOCKOUT)
        {
            boxerComputer.anim["idle"].weight = 0;
            boxerComputer.anim["idle"].enabled = false;
            boxerComputer.anim[koAnim].weight = 1.0f;
            boxerComputer.anim[koAnim].enabled = true;
            resetHeadPos = true;
        }
        else if (animState == BoxerAnimState.ANIM_STATE_KO_RECOVERY)
        {
            boxerComputer.anim["idle"].weight = 0;
            boxerComputer.anim["idle"].enabled = false;
            boxerComputer.anim[koAnim].weight = 0.0f;
            boxerComputer.anim[koAnim].enabled = false;
            boxerComputer.anim[koAnimRecovery].weight = 1.0f;
            boxerComputer.anim[koAnimRecovery].enabled = true;
            boxerComputer.anim[koAnimRecovery].normalizedTime = 0.0f;
            resetHeadPos = true;
        }
    }

    //funtion to exit an animation state
    void ExitAnimState(BoxerAnimState animState)
    {
        if (animState == BoxerAnimState.ANIM_STATE_MOVING)
        {
            boxerComputer.anim["step_left"].weight = 0.0f;
            boxerComputer.anim["step_right"].weight = 0.0f;
            boxerComputer.anim["step_fwd"].weight = 0.0f;
            boxerComputer.anim["step_back"].weight = 0.0f;
            boxerComputer.anim["step_left"].enabled = false;
            boxerComputer.anim["step_right"].enabled = false;
            boxerComputer.anim["step_fwd"].enabled = false;
            boxerComputer.anim["step_back"].enabled = false;
        }
        else if (animState == BoxerAnimState.ANIM_STATE_PUNCHING)
        {
            boxerComputer.anim[boxerPunching.PunchType].weight = 0.0f;
            boxerComputer.anim[boxerPunching.PunchType].enabled = false;
            boxerPunching.ResetAnimIK();

            boxerComputer.isFirstFrame = false;
        }
        else if (animState == BoxerAnimState.ANIM_STATE_DEFENDING)
        {
        }
        else if (animState == BoxerAnimState.ANIM_STATE_HIT)
        {
            boxerComputer.anim[hitReaction.animName].weight = 0;
            boxerComputer.anim[hitReaction.animName].enabled = false;
            // Leaving a hit also turns off the defense pose that was blended under the flinch. The
            // first-frame flag keeps root motion from jumping when upright states resume.
            boxerComputer.anim[defenseAnim].weight = 0;
            boxerComputer.anim[defenseAnim].enabled = false;
            boxerComputer.isFirstFrame = true;
        }
        else if (animState == BoxerAnimState.ANIM_STATE_HIT_AND_KO)
        {
            boxerComputer.anim[hitReaction.animName].weight = 0;
            boxerComputer.anim[hitReaction.animName].enabled = false;
            boxerComputer.anim[defenseAnim].weight = 0;
            boxerComputer.anim[defenseAnim].enabled = false;
            boxerComputer.isFirstFrame = true;
        }
        else if (animState == BoxerAnimState.ANIM_STATE_KO_RECOVERY)
        {
            boxerComputer.anim[koAnimRecovery].weight = 0;
            boxerComputer.anim[koAnimRecovery].enabled = false;
            boxerComputer.anim[koAnim].weight = 0.0f;
            boxerComputer.anim[koAnim].enabled = false;
            // The KO clip names are cleared only after getting up, so KnockOutRecovery must be
            // called before this state is left.
            koAnim = null;
            koAnimRecovery = null;

            boxerComputer.isFirstFrame = true;

            resetHeadPos = true;
        }
    }

    void ResetAnimState()
    {
        // Clears the state machine without exiting the old state, so win and lose clips play with
        // no upright-state logic or root motion running.
        currentState = BoxerAnimState.ANIM_STATE_NONE;
        transitionState = BoxerAnimState.ANIM_STATE_NONE;
        isTransitioning = false;
        transitionTime = 0.0f;
    }

    /// <summary>
    /// Starts a cross-fade only when the target is neither the current nor the pending state, so
    /// repeated calls for the same state are ignored. A second call for a different state while a
    /// fade runs replaces the pending state without exiting the old pending one, and EnterAnimState
    /// runs once, at the start of the fade.
    /// </summary>
    void TransitionTo(BoxerAnimState animState, float fadeTime)
    {
        if (transitionState != animState && currentState != animState)
        {
            isTransitioning = true;
            transitionTime = fadeTime;
            transitionState = animState;
            EnterAnimState(transitionState);
        }
    }

    //function to update the animations
    void UpdateAnimations()
    {
        // Blends two states at once: the current state fades out while the pending state fades in
        // over transitionTime seconds. A fade time of zero jumps straight to full weight on the
        // same frame.
        if (isTransitioning)
        {
            if (transitionTime > 0.0f)
            {
                stateWeight = Util.CrossFadeDown(stateWeight, transitionTime);
                nextStateWeight = Util.CrossFadeUp(nextStateWeight, transitionTime);

                UpdateAnimState(currentState, stateWeight);
                UpdateAnimState(transitionState, nextStateWeight);
            }
            else
            {
                stateWeight = 0.0f;
                nextStateWeight = 1.0f;
            }

            //exit current animation state
            if (nextStateWeight == 1.0f)
            {
                UpdateAnimState(currentState, stateWeight);

                ExitAnimState(currentState);

                currentState = transitionState;
                isTransitioning = false;
                transitionTime = 0;
                nextStateWeight = 0.0f;
                stateWeight = 1.0f;
            }
        }
        else
        {

            // State-specific exit checks run only when no fade is in progress, so a state cannot
            // request its next transition halfway through its own fade-in.
            UpdateAnimState(currentState, stateWeight);

            //manage any necessary transition
            ManageTransition(currentState);
        }
    }

    void UpdateIdleState(float stateWeight)
    {
        // Idle restarts from its first frame whenever it comes back from zero weight.
        if (boxerComputer.anim["idle"].weight == 0.0f)
        {
            boxerComputer.anim["idle"].normalizedTime = 0.0f;
        }
        boxerComputer.anim["idle"].weight = stateWeight;
    }

    /// <summary>
    /// Each axis cross-fades one step clip in and its opposite out over 0.15 s. Idle fades in only
    /// when there is no input on either axis. Every weight is scaled by the state weight so the
    /// whole locomotion blend fades as one.
    /// </summary>
    void UpdateMoveAnimState(float stateWeight)
    {
        if (movX > 0)
        {
            // A step clip that has fully faded out restarts from frame zero, so each new step
            // begins at the start of its stride.
            if (boxerComputer.anim["step_left"].weight == 0)
            {
                boxerComputer.anim["step_left"].normalizedTime = 0.0f;
            }
            Util.CrossFade(ref leftWeight, ref rightWeight, 0.15f);
        }
        else if (movX < 0)
        {
            if (boxerComputer.anim["step_right"].weight == 0)
            {
                boxerComputer.anim["step_right"].normalizedTime = 0.0f;
            }
            Util.CrossFade(ref rightWeight, ref leftWeight, 0.15f);
        }
        else
        {
            leftWeight = Util.CrossFadeDown(leftWeight, 0.15f);
            rightWeight = Util.CrossFadeDown(rightWeight, 0.15f);
        }
        if (movY > 0)
        {
            if (boxerComputer.anim["step_fwd"].weight == 0)
            {
                boxerComputer.anim["step_fwd"].normalizedTime = 0.0f;
            }
            Util.CrossFade(ref fwdWeight, ref backWeight, 0.15f);
        }
        else if (movY < 0)
        {
            if (boxerComputer.anim["step_back"].weight == 0)
            {
                boxerComputer.anim["step_back"].normalizedTime = 0.0f;
            }
            Util.CrossFade(ref backWeight, ref fwdWeight, 0.15f);
        }
        else
        {
            fwdWeight = Util.CrossFadeDown(fwdWeight, 0.15f);
            backWeight = Util.CrossFadeDown(backWeight, 0.15f);
        }
        if (movX == 0 && movY == 0)
        {
            idleWeight = Util.CrossFadeUp(idleWeight, 0.15f);
        }
        else
        {
            idleWeight = Util.CrossFadeDown(idleWeight, 0.15f);
        }
        boxerComputer.anim["idle"].weight = stateWeight * idleWeight;
        boxerComputer.anim["step_left"].weight = stateWeight * leftWeight;
        boxerComputer.anim["step_right"].weight = stateWeight * rightWeight;
        boxerComputer.anim["step_fwd"].weight = stateWeight * fwdWeight;
        boxerComputer.anim["step_back"].weight = stateWeight * backWeight;
    }

    /// <summary>
    /// The guard or body hitbox grows with the blend weight, from its size at start-up toward its
    /// maximum. A full block covers more area than an unblended pose. Only the collider enabled for
    /// this punch grows.
    /// </summary>
    void UpdateDefendingAnimState(float weight)
    {
        boxerComputer.anim[defenseAnim].weight = weight;
        if (headCollider.enabled)
        {
            float r = Mathf.Lerp(headHitRadius, maxHeadHitRadius, weight);
            headCollider.radius = r;
        }
        else
        {
            float r = Mathf.Lerp(bodyHitRadius, maxBodyHitRadius, weight);
            bodyCollider.radius = r;
        }
    }

    void ManageTransition(BoxerAnimState animState)
    {
        if (animState == BoxerAnimState.ANIM_STATE_DEFENDING)
        {
            if (!blockInDefense)
            {
                // Bobs and dodges leave on their own at a fixed normalized time of the defense
                // clip (blockOutTime, for example 0.75 of the clip).
                if (boxerComputer.anim[defenseAnim].normalizedTime >= blockOutTime)
                {
                    TransitionTo(BoxerAnimState.ANIM_STATE_IDLE, 0.2f);
                }
            }
            else
            {
                BoxerController boxer = boxerOpponent.GetComponent<BoxerController>();
                // A held block ends only when the opponent is idle, or is still punching but
                // already fading into idle. This makes the guard drop in step with the attacker's
                // recovery instead of at a fixed time.
                if (boxer.currentState == BoxerAnimState.ANIM_STATE_IDLE || (boxer.currentState == BoxerAnimState.ANIM_STATE_PUNCHING && boxer.isTransitioning && boxer.transitionState == BoxerAnimState.ANIM_STATE_IDLE))
                {
                    TransitionTo(BoxerAnimState.ANIM_STATE_IDLE, 0.25f);
                }
            }
        }
        else if (animState == BoxerAnimState.ANIM_STATE_PUNCHING)
        {

            // The punch ends when its clip time wraps backwards (the clip looped or restarted) or
            // passes punchingAnimCrossFadeStart. prevAnimTime is refreshed every frame in
            // UpdateAnimState, which is what makes the wrap check work.
            if (boxerPunching.CurrentAnimTime < prevAnimTime || boxerPunching.CurrentAnimTime >= punchingAnimCrossFadeStart)
            {
                TransitionTo(BoxerAnimState.ANIM_STATE_IDLE, 0.5f);
            }
        }
        else if (animState == BoxerAnimState.ANIM_STATE_HIT)
        {

            // The hit ends at the reaction's endTime, so each reaction uses only the
            // startTime..endTime slice of its clip.
            float normAnimTime = boxerComputer.anim[hitReaction.animName].normalizedTime;

            if (normAnimTime >= hitReaction.endTime)
            {
                TransitionTo(BoxerAnimState.ANIM_STATE_IDLE, 0.25f);
            }
        }
        else if (animState == BoxerAnimState.ANIM_STATE_HIT_AND_KO)
        {
            // The KO fall hands over to the static knockout state after 75% of the KO clip. The
            // clip was started at 0.65 s in EnterAnimState.
            if (boxerComputer.anim[koAnim].normalizedTime > 0.75f)
            {
                TransitionTo(BoxerAnimState.ANIM_STATE_KNOCKOUT, 0.15f);
            }
        }
        else if (animState == BoxerAnimState.ANIM_STATE_KO_RECOVERY)
        {
            // Getting up counts as recovered at 70% of the recovery clip. The recovered event is
            // sent only when TransitionTo actually starts the fade, but this check can repeat each
            // frame until then.
            if (boxerComputer.anim[koAnimRecovery].normalizedTime > 0.7f)
            {
                TransitionTo(BoxerAnimState.ANIM_STATE_IDLE, 0.25f);

                //notify the event handler
                if (eventListener != null)
                {
                    eventListener.SendMessage("OnBoxerKORecovered", SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

    void UpdateHitAnimState(float stateWeight)
    {
        hitboxCollisionTimer -= Time.deltaTime;
        // The flinch clip and the defense pose share the weight: a flinch strength of 0.65 leaves
        // 0.35 for the defense animation. This needs defenseAnim to hold a clip even when the
        // boxer was caught without choosing a guard.
        boxerComputer.anim[hitReaction.animName].weight = hitReactionControl * stateWeight;
        float recoverWeight = Mathf.Clamp01(1.0f - hitReactionControl);
        boxerComputer.anim[defenseAnim].weight = recoverWeight * stateWeight;
    }

    void UpdateHitKoAnimState(float stateWeight)
    {
        hitboxCollisionTimer -= Time.deltaTime;
        // Fades from the flinch clip into the KO clip over about 0.45 s, and drops the defense
        // pose entirely.
        hitKoBlend = Util.CrossFadeUp(hitKoBlend, 0.45f);
        boxerComputer.anim[hitReaction.animName].weight = (1.0f - hitKoBlend) * stateWeight;
        boxerComputer.anim[koAnim].weight = hitKoBlend * stateWeight;
        boxerComputer.anim[defenseAnim].weight = 0.0f;
    }

    void UpdateAnimState(BoxerAnimState animState, float stateWeight)
    {
        if (animState == BoxerAnimState.ANIM_STATE_IDLE)
        {
            UpdateIdleState(stateWeight);
        }
        else if (animState == BoxerAnimState.ANIM_STATE_MOVING)
        {
            UpdateMoveAnimState(stateWeight);
        }
        else if (animState == BoxerAnimState.ANIM_STATE_DEFENDING)
        {
            UpdateDefendingAnimState(stateWeight);
        }
        else if (animState == BoxerAnimState.ANIM_STATE_PUNCHING)
        {
            boxerComputer.anim[boxerPunching.PunchType].weight = stateWeight;
            prevAnimTime = boxerPunching.CurrentAnimTime;
            // Once the punch passes its ikEndIN time, damage is applied to the opponent directly,
            // even if its hitbox trigger never fired. The opponent's damageApplied flag makes sure
            // the hit lands only once per exchange. A punch marked dodged never does damage.
            if (prevAnimTime >= boxerPunching.CurrentPunch.ikEndIN)
            {
                if (!currentPunch.defense.dodge.dodged)
                {
                    //check if the target has already received the damage
                    BoxerController boxer = boxerOpponent.GetComponent<BoxerController>();
                    if (!boxer.damageApplied)
                    {
                        boxer.HitReaction();
                    }
                }
            }
        }
        else if (animState == BoxerAnimState.ANIM_STATE_HIT)
        {
            UpdateHitAnimState(stateWeight);
        }
        else if (animState == BoxerAnimState.ANIM_STATE_HIT_AND_KO)
        {
            UpdateHitKoAnimState(stateWeight);
        }
        else if (animState == BoxerAnimState.ANIM_STATE_KO_RECOVERY)
        {
            boxerComputer.anim[koAnimRecovery].weight = stateWeight;

        }
    }

    /// <summary>
    /// Runs after the Animation component has posed the skeleton this frame, so root motion, punch
    /// IK and the head override all work on the sampled pose. Nothing happens until InitOnce has
    /// run.
    /// </summary>
    void LateUpdate()
    {
        if (initialized)
        {
            if (boxerComputer.anim.isPlaying)
            {
                //root motion function - Boxer FSM
                switch (currentState)
                {
                    case BoxerAnimState.ANIM_STATE_MOVING:
                    case BoxerAnimState.ANIM_STATE_IDLE:
                    case BoxerAnimState.ANIM_STATE_PUNCHING:
                    case BoxerAnimState.ANIM_STATE_DEFENDING:
                        boxerComputer.ComputeRootMotion();
                        // The delta is in local space and is turned into world space before
                        // CharacterController.Move, so the ring collision limits still apply.
                        Vector3 movDir = transform.TransformDirection(GetComponent<RootMotionComputer>().deltaPosition);
                        GetComponent<CharacterController>().Move(movDir);
                        break;
                }
            }

            //control boxers position for idle and attack
            if (currentState == BoxerAnimState.ANIM_STATE_PUNCHING)
            {
                boxerPunching.LateUpdateFunction();
            }


            /*
             * control boxers direction
            */
            if (currentState == BoxerAnimState.ANIM_STATE_MOVING)
            {
                AimAdversary();
            }

            if (currentState == BoxerAnimState.ANIM_STATE_IDLE
                || currentState == BoxerAnimState.ANIM_STATE_MOVING
                || currentState == BoxerAnimState.ANIM_STATE_PUNCHING
                || currentState == BoxerAnimState.ANIM_STATE_DEFENDING)
            {
                if (headTarget != null)
                {
                    // After a reset the smoothed target jumps straight to the opponent's head so
                    // the first frame does not sweep across the ring. After that it is lerped at
                    // headSpeed per second; at 10 and 60 fps it closes about a sixth of the gap
                    // each frame.
                    if (resetHeadPos)
                    {
                        smoothPos = headTarget.position;
                        resetHeadPos = false;
                    }
                    else
                    {
                        smoothPos = Vector3.Lerp(smoothPos, headTarget.position, headSpeed * Time.deltaTime);
                    }
                    Vector3 lookDir = smoothPos - headNode.position;
                    // headD lowers the aim point, so the head looks slightly below the opponent's
                    // head bone.
                    lookDir.y -= headD;
                    lookDir.Normalize();

                    // When the target falls behind the torso (dot below 0.005), only the sideways
                    // part of the direction is kept. This stops the head from turning to face
                    // backwards; the result is a pure left or right look.
                    if (Vector3.Dot(lookDir, transform.forward) < 0.005f)
                    {
                        float s = Vector3.Dot(lookDir, transform.right);
                        lookDir = transform.right * s;
                    }
                    headNode.rotation = Quaternion.LookRotation(lookDir, headNode.up);
                    // The yaw is clamped in local space, relative to the neck. Unity returns euler
                    // angles in 0..360, so values above 180 are shifted to -180..180 before
                    // clamping and shifted back. With headRotClamp 70, a yaw of 300 becomes -60
                    // and stays 300, while 250 becomes -110, is clamped to -70 and ends as 290.
                    Quaternion lr = headNode.localRotation;
                    Vector3 euler = lr.eulerAngles;
                    if (euler.y > 180.0f)
                    {
                        euler.y -= 360.0f;
                        euler.y = Mathf.Clamp(euler.y, -headRotClamp, headRotClamp);
                        euler.y += 360.0f;
                    }
                    else if (euler.y < -180.0f)
                    {
                        euler.y += 360.0f;
                        euler.y = Mathf.Clamp(euler.y, -headRotClamp, headRotClamp);
                        euler.y -= 360.0f;
                    }
                    else
                    {
                        euler.y = Mathf.Clamp(euler.y, -headRotClamp, headRotClamp);
                    }
                    lr.eulerAngles = euler;
                    headNode.localRotation = lr;
                }
            }
        }
    }
    #endregion

    /*****************************************\
     *               COLLIDERS               *
    \*****************************************/

    #region HIT_BOX_COLLIDERS
    //function to receive the collision information from the trigger boxex
    public void OnHeadHit()
    {
        if (hitboxCollisionTimer <= 0.0f && !damageApplied)
        {
            HitReaction();
        }
    }

    //respond to body hits
    public void OnBodyHit()
    {
        if (hitboxCollisionTimer <= 0.0f && !damageApplied)
        {
            HitReaction();
        }
    }

    public void OnGloveHitboxEnter(Collider other)
    {
        GetComponent<BoxerFx>().PlayGloveHit(2.0f);
    }

    //respond to hit
    void HitReaction()
    {
        //make sure a hit is only play once
        if (damageApplied || currentPunch == null)
        {
            return;
        }

        //check if the punch has registered
        BoxerPunching boxerPunch = boxerOpponent.GetComponent<BoxerPunching>();
        if (boxerPunch.CurrentPunch == null)
        {
            return;
        }

        //notify the event handler
        if (eventListener != null)
        {
            eventListener.SendMessage("OnBoxerHit", gameObject, SendMessageOptions.DontRequireReceiver);
        }

        //set timeout
        hitboxCollisionTimer = 0.25f;

        //set flag
        damageApplied = true;

        //play different hit stages depending of the attack damage
        PlayHitReaction();

        //refresh the hit particles
        GetComponent<BoxerFx>().PlayGloveHit(2.0f);

        //enter a different animation if the boxers go KO
        if (!currentPunch.koHit)
        {
            TransitionTo(BoxerAnimState.ANIM_STATE_HIT, 0.1f);
        }
        else
        {
            ChooseKoAnim(boxerPunch.PunchType);
            GetComponent<BoxerFx>().OnKoHitFx();
            TransitionTo(BoxerAnimState.ANIM_STATE_HIT_AND_KO, 0.1f);
        }
    }

    /// <summary>
    /// Hit points are re-read from the fighter data here, so any damage must already be written to
    /// the model before the hit lands.
    /// </summary>
    void PlayHitReaction()
    {
        //select the correct animation
        UpdateHitPoints();
        // A jab always flinches at full strength. Other punches scale with damage: damage/20 moves
        // from minHitReactionWeight up to 1, and Lerp clamps at 1. For example, damage 10 with
        // minimum 0.3 gives 0.65, and anything of 20 or more gives 1.
        if (currentPunch.attack.type == "jab")
        {
            hitReactionControl = 1.0f;
        }
        else if (currentPunch.defense.damage > 0)
        {
            //calculate the hit flinch animation factor according to the damage
            float hitDistance = currentPunch.defense.damage / 20.0f;
            hitReactionControl = Mathf.Lerp(minHitReactionWeight, 1.0f, hitDistance);
        }
        else
        {
            hitReactionControl = minHitReactionWeight;
        }

        //start the effect for when a hit ocurres
        GetComponent<BoxerFx>().OnHitReactionFx();

        hitReaction = animConfig.GetReaction(currentPunch.attack.type);
    }

    /// <summary>
    /// The boxer falls away from the punch: forward onto the stomach for body shots, backwards for
    /// head shots. The fall spot is tested 12 units ahead or behind against a square of ±22 in
    /// local x and z. If it lands outside, the opposite fall is used so the boxer stays within that
    /// area.
    /// </summary>
    void ChooseKoAnim(string punchType)
    {
        Vector3 pos = transform.localPosition;
        Vector3 dir = transform.forward;
        Vector4 lim = new Vector4(-22.0f, -22.0f, 22.0f, 22.0f);

        if (punchType.EndsWith("body"))
        {
            koAnim = "ko_stomach";
            koAnimRecovery = "getup_stomach";
            Vector3 test = pos + dir * 12.0f;
            bool outside = test.x > lim.z || test.x < lim.x || test.z < lim.y || test.z > lim.w;
            if (outside)
            {
                koAnim = "ko_back";
                koAnimRecovery = "getup_back";
            }
        }
        else
        {
            koAnim = "ko_back";
            koAnimRecovery = "getup_back";
            Vector3 test = pos - dir * 12.0f;
            bool outside = test.x > lim.z || test.x < lim.x || test.z < lim.y || test.z > lim.w;
            if (outside)
            {
                koAnim = "ko_stomach";
                koAnimRecovery = "getup_stomach";
            }
        }
    }

    void AimAdversary()
    {
        //based on the boxer's state
        Vector3 targetPos;
        if (currentState == BoxerAnimState.ANIM_STATE_DEFENDING)
        {
            targetPos = boxerOpponent.transform.localPosition;
        }
        else
        {
            // Except while defending, the aim point is shifted offsetDir along the opponent's
            // right, so the boxer stands slightly off the centre line.
            targetPos = boxerOpponent.transform.localPosition + boxerOpponent.transform.right * offsetDir;
        }

        //recompute the solution
        if (resetPosition)
        {
            curPos = targetPos;
        }
        else
        {
            curPos = Vector3.SmoothDamp(curPos, targetPos, ref posVel, posDamp);
        }

        //get the direction to look at
        Vector3 dir = curPos - transform.localPosition;
        dir.y = 0.0f;

        //get the angle to rotate to
        Vector3 objectivePos = dir.normalized;

        //fix the rotation axis
        Quaternion goalRot = Quaternion.LookRotation(objectivePos, Vector3.up);

        //update the behavior
        if (resetPosition)
        {
            transform.localRotation = goalRot;
        }
        else
        {
            //rotate slowly in time
            transform.localRotation = Quaternion.Slerp(transform.localRotation, goalRot, Time.deltaTime * rotSpeed);
        }

        resetPosition = false;

        // The random shuffling runs only during the approach phases before an attack or a defense.
        if (boxerState == BoxerState.PREPARE_ATTACK_PHASE || boxerState == BoxerState.PREPARE_DEFENSE_PHASE)
        {
            //deal with the random movement needed to have more elegant movement while attacking
            RandomMovement(dir.magnitude);
        }
    }
    #endregion

    /*****************************************\
     *                AI & UTILS             *
    \*****************************************/

    #region AI_AND_UTILS
    enum BoxerState
    {
        IDLE,
        PREPARE_ATTACK_PHASE,
        PREPARE_DEFENSE_PHASE,
        ATTACK,
        DEFENSE
    }
    #endregion
}
