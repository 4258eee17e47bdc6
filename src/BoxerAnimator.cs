/*
 * Drives a boxer's clips on Unity's legacy Animation component through a small layered state
 * graph. Each Layer keeps a map of named GraphState objects, a current state and at most one
 * pending Transition. UpdateGraph runs once per frame and, for each layer, either advances the
 * pending fade or updates the current state and lets it request its own exit. LateUpdate then runs
 * per-state late work such as root motion, aiming and IK correction. The states read shared fields
 * on this animator (movement axes, block flag, attack and hit descriptors) that the controller
 * sets, and they fade layer 1's weight up or down. Init must run first; UpdateGraph, LateUpdate,
 * Play and Stop return early while the layers are null.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Mixamo;

using Debug = UnityEngine.Debug;

public class BoxerAnimator {
    /// <summary>
    /// How TransitionTo treats a request that arrives while a fade is already running: NONE drops
    /// it with a warning, INTERRUPT redirects the running fade at once, QUEUE stores it until the
    /// running fade finishes.
    /// </summary>
    public enum InterruptMode {
        NONE,
        INTERRUPT,
        QUEUE,
    }

    /// <summary>
    /// Fades from source to dest. weight is dest's share and source gets 1 - weight. Each Layer
    /// reuses one instance, so at most one fade runs per layer.
    /// </summary>
    public class Transition {
        public GraphState    source;
        public GraphState    dest;
        public float         transitionTime;
        public float         weight;

        public Transition() {
        }

        /// <summary>
        /// Does not call Enter on dest. Update does that on the first step, while weight is still
        /// about zero.
        /// </summary>
        public void Start(GraphState s1, GraphState s2, float time, float w = 0) {
            transitionTime = time;
            source = s1;
            dest = s2;
            weight = w;
        }

        /// <summary>
        /// Exits neither state. Update has already exited source once weight reached 1, and the
        /// layer adopts dest as its current state just before this call.
        /// </summary>
        public void Finish(BoxerAnimator animator) {
            source = null;
            dest = null;
            weight = 0;
        }

        /// <summary>
        /// Exits only dest. While a fade runs, the layer's current state is still the source, so
        /// Play and Stop exit it themselves after this call.
        /// </summary>
        public void CancelDest(BoxerAnimator animator) {
            dest.Exit(animator);
            source = null;
            dest = null;
            weight = 0;
        }

        public void CancelSource(BoxerAnimator animator) {
            source.Exit(animator);
            source = null;
            weight = 0;
        }

        /// <summary>
        /// Used when the requested state is the current source, so the fade reverses. Example: A to
        /// B at weight 0.3, then A is requested. A is exited, source becomes B, dest becomes A at
        /// weight 0.7, and A is entered again, which rewinds an AnimState to its startTime.
        /// </summary>
        public void InterruptSource(BoxerAnimator animator, GraphState newDest, float time) {
            source.Exit(animator);
            // The old dest becomes the new source, so the weight is inverted and the fade runs
            // back from the pose that was already blending in.
            source = dest;
            dest = newDest;
            weight = 1 - weight;
            if (weight > 0.0001f) {
                dest.Enter(animator);
                dest.Blend(weight);
            }
            transitionTime = time;
        }

        /// <summary>
        /// Swaps in a new target and keeps the same weight. Example: A to B at 0.4, then C is
        /// requested. B exits, C is entered and blended at 0.4, and A keeps 0.6. Near zero weight C
        /// is left unentered, because Update enters it on its next step.
        /// </summary>
        public void InterruptDest(BoxerAnimator animator, GraphState newDest, float time) {
            dest.Exit(animator);
            dest = newDest;
            if (weight > 0.0001f) {
                dest.Enter(animator);
                dest.Blend(weight);
            }
            transitionTime = time;
        }

        /// <summary>
        /// Enters dest on the first step, steps weight with Util.CrossFadeUp, then gives both
        /// states complementary weights. CheckTransitions is never called during a fade, so neither
        /// state can chain a new request until the layer finishes it.
        /// </summary>
        public void Update(BoxerAnimator animator, Layer layer)
        {
            if (Mathf.Approximately(weight, 0)) {
                dest.Enter(animator);
            }
            weight = Util.CrossFadeUp(weight, transitionTime);
            dest.UpdateState(animator, weight, layer);
            source.UpdateState(animator, 1 - weight, layer);
            if (weight >= 1) source.Exit(animator);
        }

        /// <summary>
        /// A threshold below 1 lets IsAlmostInState treat a nearly finished fade as already
        /// arrived.
        /// </summary>
        public bool IsDone(float thr = 1f)
        {
            return (weight >= thr);
        }

        public bool InProgress
        {
            get { return (weight < 1f); }
        }

        public void DrawDebugInfo()
        {
            GUILayout.Label(weight.ToString("N3"));
            dest.DrawDebugInfo();
        }
    }

    // states
    public abstract class GraphState {
        /// <summary>
        /// UpdateState and CheckTransitions run only on a layer's current state when no fade is
        /// pending; during a fade only UpdateState is called, through Transition.Update.
        /// LateUpdateState always runs on the current state, which during a fade is still the
        /// source.
        /// </summary>
        public virtual void UpdateState(BoxerAnimator animator, float w, Layer layer) { Blend(w); }
        public virtual void CheckTransitions(BoxerAnimator animator, Layer layer) { }
        public virtual void LateUpdateState(BoxerAnimator animator, Layer layer) { }

        public abstract void Blend(float w);
        public abstract void Enter(BoxerAnimator animator);
        public abstract void Exit(BoxerAnimator animator);
        public abstract void DrawDebugInfo();
    }

    /// <summary>
    /// Placeholder state used as a layer's start state and as the target of TransitionTo(null). It
    /// is one static instance shared by every layer, which works because it holds no data.
    /// </summary>
    class EmptyState : GraphState {
        public override void Blend(float w) { }
        public override void Enter(BoxerAnimator animator) { }
        public override void Exit(BoxerAnimator animator) { }

        public override void DrawDebugInfo()
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label("Empty");
            GUILayout.EndHorizontal();
        }
    }

    /// <summary>
    /// Wraps one clip, and each method tolerates a null animState. exitTime is read by
    /// IsAnimFinished and by subclasses as the end point.
    /// </summary>
    class AnimState : GraphState {
        public AnimationState animState;
        public float startTime;
        public float exitTime;

        public AnimState() {
            animState = null;
            startTime = 0;
            exitTime = 0.85f;
        }

        public AnimState(BoxerAnimator animator, string animName, float startTime = 0, float exitTime = 0.85f) {
            this.animState = animator.anim[animName];
            this.startTime = startTime;
            this.exitTime = exitTime;
        }

        /// <summary>
        /// Weight starts at zero so the incoming fade or the next UpdateState raises it from
        /// nothing, and the clip is rewound to startTime.
        /// </summary>
        public override void Enter(BoxerAnimator animator) {
            if (animState != null) {
                animState.weight = 0;
                animState.enabled = true;
                animState.normalizedTime = startTime;
            }
        }

        public override void Exit(BoxerAnimator animator) {
            if (animState != null) {
                animState.weight = 0;
                animState.enabled = false; // fixes IK when animation ends
            }
        }

        public override void Blend(float w) {
            if (animState != null)
                animState.weight = w;
        }

        public override void DrawDebugInfo()
        {
            GUILayout.BeginHorizontal();
            if (animState != null) {
                GUILayout.Label(animState.name);
                GUILayout.Label(animState.enabled.ToString());
                GUILayout.Label(animState.weight.ToString("N3"));
                GUILayout.Label(animState.normalizedTime.ToString("N3"));
            }
            else
                GUILayout.Label("No Anim");
            GUILayout.EndHorizontal();
        }

        public override string ToString() {
            if (animState != null)
                return animState.name;
            return base.ToString();
        }
    }

    /// <summary>
    /// Splits the incoming weight between two clips. Example: blend 0.25 and w 0.8 give b2 0.2 and
    /// b1 0.6.
    /// </summary>
    class BlendTree : GraphState {
        public AnimState    b1;
        public AnimState    b2;
        public float        blend;

        public BlendTree() {

        }

        public override void Enter(BoxerAnimator animator) {
            b1.Enter(animator);
            b2.Enter(animator);
        }

        public override void Exit(BoxerAnimator animator) {
            b1.Exit(animator);
            b2.Exit(animator);
        }

        public override void Blend(float w) {
            b2.Blend(blend * w);
            b1.Blend((1 - blend) * w);
        }

        public override void DrawDebugInfo()
        {
            b1.DrawDebugInfo();
            b2.DrawDebugInfo();
        }
    }

    /// <summary>
    /// Five clips on two signed axes: index 0 for positive blend1, 1 for negative blend1, 2 for
    /// positive blend2, 3 for negative blend2, and 4 for the centre when both axes are within 0.01
    /// of zero. weights holds each clip's own fade level, independent of the state's weight w.
    /// </summary>
    class BlendTree2D : GraphState {
        public float            blend1;
        public float            blend2;
        public AnimState[]      animations = new AnimState[5];
        public float[]          weights = new float[5];

        public BlendTree2D() {

        }

        /// <summary>
        /// Assumes every slot in animations is filled. Fade levels restart at zero on every entry.
        /// </summary>
        public override void Enter(BoxerAnimator animator) {
            var anims = animations;
            for (int i = 0; i < anims.Length; ++i) {
                anims[i].Enter(animator);
            }
            for (int i = 0; i < weights.Length; ++i) {
                weights[i] = 0;
            }
        }

        public override void Exit(BoxerAnimator animator) {
            var anims = animations;
            for (int i = 0; i < anims.Length; ++i) {
                anims[i].Exit(animator);
            }
        }

        /// <summary>
        /// An active axis direction raises the clip's fade level with a fixed time of 0.15 and
        /// rewinds the clip only when its level is exactly zero. An inactive one lowers the level.
        /// In both branches the last call sets the clip to fade level times w.
        /// </summary>
        void UpdateAnimWeight(int index, float blend, float w) {
            if (blend > 0.001f) {
                if (weights[index] == 0) {
                    animations[index].animState.normalizedTime = 0;
                }
                weights[index] = Util.CrossFadeUp(weights[index], 0.15f);
                animations[index].Blend(Mathf.Clamp01(blend * w));
            } else {
                weights[index] = Util.CrossFadeDown(weights[index], 0.15f);
            }

            animations[index].Blend(weights[index] * w);
        }

        /// <summary>
        /// Each axis value is passed with both signs, so only one of its two clips sees a positive
        /// value. Example: blend1 = 0.5 raises clip 0 and lowers clip 1; blend1 = 0 lowers both,
        /// and with blend2 also near zero the centre clip rises.
        /// </summary>
        public override void Blend(float w) {
            UpdateAnimWeight(0, blend1, w);
            UpdateAnimWeight(1, -blend1, w);
            UpdateAnimWeight(2, blend2, w);
            UpdateAnimWeight(3, -blend2, w);
            if (Mathf.Abs(blend1) <= 0.01f && Mathf.Abs(blend2) <= 0.01f) {
                UpdateAnimWeight(4, 1, w);
            } else {
                UpdateAnimWeight(4, 0, w);
            }
        }

        public override void DrawDebugInfo()
        {
            GUILayout.Label(blend1.ToString("N3"));
            GUILayout.Label(blend2.ToString("N3"));
            foreach (var s in animations) {
                s.DrawDebugInfo();
            }
        }
    }

    class IdleState : AnimState {
        public IdleState(BoxerAnimator animator) : base(animator, "idle") {

        }

        /// <summary>
        /// Raises layer 1 by a single fade step on entry only. Moving state keeps raising it on
        /// every update.
        /// </summary>
        public override void Enter(BoxerAnimator animator) {
            base.Enter(animator);

            animator.CrossFadeUpLayerWeight(1, DEFAULT_TRANS_TIME);
            animator.checkForDefenseStart = false;
        }

        /// <summary>
        /// Applies root motion and aims body and head each frame that idle is the current state.
        /// </summary>
        public override void LateUpdateState(BoxerAnimator animator, Layer layer)
        {
            animator.UpdateRootMotion();
            animator.controller.AimAdversary();
            animator.controller.AimHead();
        }
    }

    class MovingState : BlendTree2D {
        /// <summary>
        /// The order of names fixes the axis mapping. With InitLayer0's list, positive movX plays
        /// step_r, negative plays step_l, positive movY plays step_f, negative plays step_b, and
        /// idle plays near the centre. That idle clip is the same AnimationState that IdleState
        /// drives.
        /// </summary>
        public MovingState(BoxerAnimator animator, params string[] anims) {
            animations = new AnimState[anims.Length];
            for (int i = 0; i < anims.Length; ++i) {
                animations[i] = new AnimState(animator, anims[i]);
            }
        }

        public override void Enter(BoxerAnimator animator) {
            base.Enter(animator);
            
            animator.controller.EnterMovingState();
            animator.checkForDefenseStart = false;
            animator.checkForHit = false;
            blend1 = animator.movX;
            blend2 = animator.movY;
        }

        public override void Exit(BoxerAnimator animator) {
            base.Exit(animator);
        }

        /// <summary>
        /// Reads movX and movY after RandomMovement so that this frame's values feed the blend.
        /// While any fade is running and its target is not move, neither the layer 1 fade nor
        /// attack and defense handling runs.
        /// </summary>
        public override void UpdateState(BoxerAnimator animator, float w, Layer layer) {
            animator.controller.RandomMovement();
            
            blend1 = animator.movX;
            blend2 = animator.movY;
            base.UpdateState(animator, w, layer);
            if (!layer.IsTransitioning) { // do not play attack if interrupt
                animator.CrossFadeUpLayerWeight(1, DEFAULT_TRANS_TIME);
                animator.controller.UpdateAttackDefense();
            } else if (layer.IsTransitionTo(this)) {
                // check if attack/defense are done!
                animator.controller.UpdateAttackDefense();
            }
        }

        /// <summary>
        /// Move never leaves on its own; every exit from it is requested from outside this state.
        /// </summary>
        public override void CheckTransitions(BoxerAnimator animator, Layer layer) {
        }

        /// <summary>
        /// Root motion and head aim run every frame, but the body turns toward the adversary only
        /// when no fade is running.
        /// </summary>
        public override void LateUpdateState(BoxerAnimator animator, Layer layer)
        {
            animator.UpdateRootMotion();
            if (!layer.IsTransitioning) {           // no control when transitioning
                animator.controller.AimAdversary();
            }
            animator.controller.AimHead();
        }
    }

    /// <summary>
    /// Plays the clip named by animator.attackAnim. That descriptor must be set before
    /// Transition.Update or InterruptDest calls Enter. notifyAttack arms a one-shot notice to the
    /// opponent.
    /// </summary>
    class AttackState : GraphState {
        AnimationState   animState;
        float            originalSpeed;
        bool             notifyAttack;

        public AttackState() {

        }

        /// <summary>
        /// Speed comes from the simulation's constants for this clip name, not from the descriptor.
        /// IK starts only when the controller's attack data is not marked as missed.
        /// </summary>
        public override void Enter(BoxerAnimator animator) {
            // pass this speed to the controller

            float animSpeed = animator.controller.sim.Logic.consts.GetAttackSpeed(animator.attackAnim.animName);

            animState = animator.anim[animator.attackAnim.animName];
            animState.speed = animSpeed;
            animState.enabled = true;
            animState.weight = 0;
            animState.normalizedTime = animator.attackAnim.startTime;
            // enable blending + IK

            animator.controller.GetComponent<BoxerFx>().OnPunchHitFx();

            if (!animator.controller.attackData.missed) {
                animator.controller.boxerIK.Start(animator.attackAnim);
            }
            notifyAttack = true;
		}

        public override void Exit(BoxerAnimator animator) {
            animState.weight = 0;
            animState.enabled = false;
            notifyAttack = false;
        }

        public override void Blend(float w) {
            animState.weight = w;
        }

        /// <summary>
        /// Everything past the fade-down runs only while checkForHit is set. OnAttack is called on
        /// every update from hitTime onward, not once.
        /// </summary>
        public override void UpdateState(BoxerAnimator animator, float w, Layer layer)
        {
            Blend(w);

            // sometimes we could get here if we are interrupting, but the attack
            // should finish, so make sure we start the fadeout if in progress
            if (!layer.IsTransitioning || layer.IsTransitionTo(this)) { 
                animator.CrossFadeDownLayerWeight(1, HAND_UP_TIME);
            }
            if (animator.checkForHit) {
                // Fires once per entry, on the first update where the clip passes attackStartTime.
                // It sets attackStarted and warns the opponent.
                if (notifyAttack && animState.normalizedTime >= animator.attackAnim.attackStartTime) {
                    notifyAttack = false;
                    animator.attackStarted = true;  
                    animator.controller.boxerOpponent.OnOpponentAttack();
                }

                if (animator.controller.boxerOpponent.HasDodged())
                {
                    animator.controller.boxerIK.enableIK = false;
                }

                if (animState.normalizedTime >= animator.attackAnim.hitTime) {
                    animator.controller.OnAttack();
                }
            }
        }

        /// <summary>
        /// Tells the controller before requesting move. This runs only with no fade pending, so the
        /// NONE-mode request always starts.
        /// </summary>
        public override void CheckTransitions(BoxerAnimator animator, Layer layer)
        {
            // update weight
            // A stopped clip has ended too: a Once clip stops at its end, and the hit reaction of the same name
            // (one state) switches it off when the boxer punches while it still reels.
            if (!animState.enabled || animState.normalizedTime >= animator.attackAnim.endTime) {
                animator.controller.OnAttackFinished();
                layer.TransitionTo("move", animator.attackAnim.fadeTime);
            }
        }

        /// <summary>
        /// Pose correction comes after the aim calls, so it works on the aimed pose.
        /// </summary>
        public override void LateUpdateState(BoxerAnimator animator, Layer layer)
        {
            animator.UpdateRootMotion();
            animator.controller.AimAdversary();
            animator.controller.AimHead();
            animator.controller.boxerIK.CorrectPose(animState, animator.attackAnim);
        }

        public override void DrawDebugInfo()
        {
            GUILayout.BeginHorizontal();
            if (animState != null) {
                GUILayout.Label(animState.name);
                GUILayout.Label(animState.enabled.ToString());
                GUILayout.Label(animState.weight.ToString("N3"));
                GUILayout.Label(animState.normalizedSpeed.ToString("N3"));
            }
            GUILayout.EndHorizontal();
        }
    }

    /// <summary>
    /// Same shape as AttackState, driven by animator.defenseAnim, with its playback rate set
    /// through normalizedSpeed.
    /// </summary>
    class DefenseState : GraphState {
        AnimationState animState;

        public DefenseState() {

        }

        public override void Enter(BoxerAnimator animator) {
            animState = animator.anim[animator.defenseAnim.animName];
            animState.enabled = true;
            animState.weight = 0;
            animState.normalizedTime = animator.defenseAnim.startTime;
            animState.normalizedSpeed = animator.defenseAnim.playSpeed;
            animator.controller.GetComponent<BoxerFx>().DefenseFx();
        }


        /// <summary>
        /// The null check covers a defense exited before it was ever entered, which InterruptDest
        /// does when it replaces a target while the weight is still near zero.
        /// </summary>
        public override void Exit(BoxerAnimator animator) {
            if (animState != null) {
                animState.weight = 0;
                animState.enabled = false;
            }
        }

        public override void Blend(float w) {
            animState.weight = w;
        }

        public override void UpdateState(BoxerAnimator animator, float w, Layer layer)
        {
            Blend(w);

            // sometimes we could get here if we are interrupting, but the attack
            // should finish, so make sure we start the fadeout if in progress
            if (!layer.IsTransitioning || layer.IsTransitionTo(this)) { 
                animator.CrossFadeDownLayerWeight(1, HAND_UP_TIME);
            }
        }

        /// <summary>
        /// Waits for both conditions. A clip that reaches endTime while the opponent is still
        /// attacking keeps running until the attack ends.
        /// </summary>
        public override void CheckTransitions(BoxerAnimator animator, Layer layer)
        {
            // update weight
            // do not loop in a dodge/defense if opponent still attacking!
            if (!animator.controller.boxerOpponent.IsAttacking() && animState.normalizedTime >= animator.defenseAnim.endTime) {
                animator.controller.OnDefenseFinished();
                layer.TransitionTo("move", animator.defenseAnim.fadeTime);
            }
        }

        /// <summary>
        /// Only the head is aimed here; the body does not turn toward the adversary during a
        /// defense.
        /// </summary>
        public override void LateUpdateState(BoxerAnimator animator, Layer layer)
        {
            animator.UpdateRootMotion();
            animator.controller.AimHead();
        }

        public override void DrawDebugInfo()
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label(animState.name);
            GUILayout.Label(animState.enabled.ToString());
            GUILayout.Label(animState.weight.ToString("N3"));
            GUILayout.Label(animState.normalizedSpeed.ToString("N3"));
            GUILayout.EndHorizontal();
        }
    }

    /// <summary>
    /// Layer 2 hit reaction. Its weight is scaled by animator.hitReactionControl, captured on
    /// entry. Example: a control of 0.5 and a state weight of 1 give the clip 0.5.
    /// </summary>
    class HitState : AnimState {
        float       blend;

        public HitState() {

        }

        /// <summary>
        /// Fields are filled from hitAnim before base.Enter, so the rewind uses this hit's start
        /// time.
        /// </summary>
        public override void Enter(BoxerAnimator animator) {
            startTime = animator.hitAnim.startTime;
            exitTime = animator.hitAnim.endTime;
            animState = animator.anim[animator.hitAnim.animName];
            blend = animator.hitReactionControl;
            base.Enter(animator);
        }

        public override void Exit(BoxerAnimator animator) {
            base.Exit(animator);
            animator.resetHeadPos = false;
            animator.controller.isHit = false;
        }

        /// <summary>
        /// base.UpdateState calls the Blend override below, so the reaction scale applies there
        /// too.
        /// </summary>
        public override void UpdateState(BoxerAnimator animator, float w, Layer layer)
        {
            if (!layer.IsTransitioning || layer.IsTransitionTo(this)) { 
                animator.CrossFadeDownLayerWeight(1, HAND_UP_TIME);
                animator.controller.FadeDownAimWeight(HAND_UP_TIME);
            }
            base.UpdateState(animator, w, layer);
        }

        public override void Blend(float w) {
            base.Blend(blend * w);
        }

        /// <summary>
        /// Targets the empty state, so layer 2 goes silent after the fade instead of holding the
        /// last frame.
        /// </summary>
        public override void CheckTransitions(BoxerAnimator animator, Layer layer) {
            // normalized time of animation
            float normalizedTime = animState.normalizedTime;
			
            // Check for transitioning away from the hit state
            if (normalizedTime >= exitTime) {
                animator.controller.isHit = false;
                animator.controller.OnDefenseFinished();
                layer.TransitionTo(null, animator.hitAnim.fadeTime);
            }
        }

        public override void LateUpdateState(BoxerAnimator animator, Layer layer)
        {
            animator.UpdateRootMotion();
        }
    }

    /// <summary>
    /// Dodge clip chosen by defenseAnim. Unlike DefenseState it sets the rate with speed, and it
    /// reuses AnimState's null-tolerant Enter and Exit.
    /// </summary>
    class DodgeState : AnimState {

        public DodgeState() {

        }

        public override void Enter(BoxerAnimator animator) {
            animState = animator.anim[animator.defenseAnim.animName];
            animState.speed = animator.defenseAnim.playSpeed;
            startTime = animator.defenseAnim.startTime;
            exitTime = animator.defenseAnim.endTime;

            base.Enter(animator);
        }

        /// <summary>
        /// Skips base.UpdateState and blends directly, then fades layer 1 down as the other
        /// reaction states do.
        /// </summary>
        public override void UpdateState(BoxerAnimator animator, float w, Layer layer)
        {
            Blend(w);
            
            if (!layer.IsTransitioning || layer.IsTransitionTo(this))  { 
                animator.CrossFadeDownLayerWeight(1, HAND_UP_TIME);
            }
        }

        public override void CheckTransitions(BoxerAnimator animator, Layer layer) {
            // update weight
            // Same as defense, do not finish if animator still attacking
            if (!animator.controller.boxerOpponent.IsAttacking() && animState.normalizedTime >= animator.defenseAnim.endTime) {
                animator.controller.OnDefenseFinished();
                layer.TransitionTo("move", animator.defenseAnim.fadeTime);
            }
        }

        public override void LateUpdateState(BoxerAnimator animator, Layer layer)
        {
            animator.UpdateRootMotion();
            animator.controller.AimHead();
        }
    }

    /// <summary>
    /// Crossfades from the hit clip (b1) to the KO clip (b2) on its own, without any state change.
    /// The blend rises from 0 to 1 using time 0.45.
    /// </summary>
    class HitKoState : BlendTree {
        public HitKoState() {
            b1 = new AnimState();
            b2 = new AnimState();
        }

        /// <summary>
        /// Both clip slots are rebound on every entry, so the hit and KO descriptors must be set
        /// before the fade into this state starts. blend restarts at 0, showing only the hit clip.
        /// </summary>
        public override void Enter(BoxerAnimator animator) {
            b1.animState = animator.anim[animator.hitAnim.animName];
            b1.startTime = animator.hitAnim.startTime;
            b1.exitTime = animator.hitAnim.endTime;
            b2.animState = animator.anim[animator.koAnim.animName];
            b2.startTime = animator.koAnim.startTime;
            b2.exitTime = animator.koAnim.endTime;
            blend = 0;
            base.Enter(animator);
        }

        /// <summary>
        /// The KO is reported to the simulation once per entry, on the update where blend first
        /// reaches 1. knockout then follows the KO clip's progress past its end time on each
        /// update. There is no CheckTransitions, so recovery has to be requested from outside.
        /// </summary>
        public override void UpdateState(BoxerAnimator animator, float w, Layer layer)
        {
            float oldBlend = blend;
            blend = Util.CrossFadeUp(blend, 0.45f);
            base.UpdateState(animator, w, layer);
            if (!layer.IsTransitioning || layer.IsTransitionTo(this)) { 
                animator.CrossFadeDownLayerWeight(1, HAND_UP_TIME);
                animator.controller.FadeDownAimWeight(HAND_UP_TIME);
            }
            if (oldBlend < 1 && blend >= 1) {
                animator.controller.sim.OnBoxerKO(animator.controller.boxerOpponent);
            }
            animator.knockout = (b2.animState.normalizedTime >= animator.koAnim.endTime);
        }

        public override void Exit(BoxerAnimator animator) {
            base.Exit(animator);
            animator.resetHeadPos = false;
        }
    }

    /// <summary>
    /// Stretches the recovery clip so that its end point arrives after animator.recoveryTime.
    /// </summary>
    class KoRecoveryState : AnimState {
        public KoRecoveryState() {

        }

        public override void Enter(BoxerAnimator animator) {
            animState = animator.anim[animator.recoveryAnim.animName];
            startTime = animator.recoveryAnim.startTime;
            exitTime = animator.recoveryAnim.endTime;

            // A time of zero or less keeps normal speed and avoids dividing by zero. Example: clip
            // length 4, endTime 0.9 and recoveryTime 6 give speed 0.6, so reaching 90% (3.6 of
            // clip time) takes 6.
            if (animator.recoveryTime <= 0) {
                animState.speed = 1;
            } else {
                animState.speed = animState.length * animator.recoveryAnim.endTime / animator.recoveryTime;
            }

            animator.controller.isHit = false;

            base.Enter(animator);
        }

        /// <summary>
        /// Leaving recovery restores fighting state: the controller is notified, the head reset is
        /// re-armed, knockout is cleared and root motion is flagged as on its first frame.
        /// </summary>
        public override void Exit(BoxerAnimator animator) {
            base.Exit(animator);
            animator.controller.OnKoRecovered();
            animator.resetHeadPos = true;
            animator.knockout = false;
            animator.ResetRootMotion();
        }

        public override void CheckTransitions(BoxerAnimator animator, Layer layer)
        {
            // normalized time of animation
            float normalizedTime = animState.normalizedTime;

            if (normalizedTime >= animator.recoveryAnim.endTime) {
                // transitioning away from the hit state
                layer.TransitionTo("idle", animator.recoveryAnim.fadeTime);
            }
        }
    }

    /// <summary>
    /// Plays a clip from a random start point taken anew on each entry, chosen between minTime and
    /// maxTime.
    /// </summary>
    class RandomStartState : AnimState {
        Vector2     range;

        public RandomStartState(BoxerAnimator animator, string anim, float minTime, float maxTime) : base(animator, anim, 0, 0.85f) {
            range.x = minTime;
            range.y = maxTime;
        }

        public override void Enter(BoxerAnimator animator) {
            // UnityEngine.Random.value lies in [0, 1]. Example: range (0, 0.6) and value 0.5 start
            // the intro at 0.3.
            startTime = Mathf.Lerp(range.x, range.y, UnityEngine.Random.value);
            base.Enter(animator);
        }


    }

    /// <summary>
    /// The layer 1 shoulder guard. It stays the current state for good and follows animator.block
    /// with its own fade level, blockWeight.
    /// </summary>
    class BlockHand : AnimState {
        float         blockWeight;

        public BlockHand(BoxerAnimator animator, string name, float start, float end) : base(animator, name, start, end) {
            blockWeight = 0;
            // make sure we are not playing the animation
            animState.enabled = false;
            animState.normalizedTime = 0; // start from original pose, not at the start frame, that creates offset at start
        }

        /// <summary>
        /// w here is layer 1's weight, so the other states' layer fades scale the guard. Example:
        /// blockWeight 1 and layer weight 0.5 give 0.5. When block is false and the clip is already
        /// off, nothing is touched.
        /// </summary>
        public override void UpdateState(BoxerAnimator animator, float w, Layer layer)
        {
            if (animator.block) {
                // if not playing, explicitly set it to play here so we don't start a frame late in next transition
                if (!animState.enabled) {
                    animState.enabled = true;
                    animState.normalizedTime = startTime;
                }
                blockWeight = Util.CrossFadeUp(blockWeight, HAND_UP_TIME);
                Blend(blockWeight * w);
            } else if (animState.enabled) {
                // transitioning out
                blockWeight = Util.CrossFadeDown(blockWeight, HAND_UP_TIME);
                Blend(blockWeight * w);
                // The clip is switched off below 0.01, so the next raise rewinds it to startTime.
                if (blockWeight <= 0.01f) {
                    animState.enabled = false;
                }
            }
        }
    }

    // we could have multiple layers acting in the transition system for not
    // interfering with other layers when playing partial states (like block)
    // there could be more layers for emotions and other stuff
    public class Layer {
        /// <summary>
        /// One slot holds a queued request. A later QUEUE request overwrites an earlier one that
        /// has not fired yet.
        /// </summary>
        class QueuedTransition {
            public string state;
            public float  time;
            public QueuedTransition() {                
            }
            public void Reset() {
                state = null;
                time = 0;
            }
        }

        // data

        public readonly int    index;
        /// <summary>
        /// The one Transition this layer reuses. pendingTransition is either null or this same
        /// object.
        /// </summary>
        public Transition                 transition;
        public GraphState                 currentState;
        public Transition                 pendingTransition;
        public Dictionary<string, GraphState>   statesMap;
        /// <summary>
        /// Passed each frame as w to the current state's UpdateState. It does not scale a running
        /// fade.
        /// </summary>
        public float                      weight;
        BoxerAnimator           animator;
        static EmptyState       nullState = new EmptyState();
        QueuedTransition        transitionQueue = new QueuedTransition();

        public Layer(BoxerAnimator anim, Dictionary<string, GraphState> sm, int layer) {
            statesMap = sm;
            animator = anim;
            index = layer;
            currentState = nullState;
            pendingTransition = null;
            transition = new Transition();
            weight = 1;
        }

        /// <summary>
        /// A finished fade is adopted on the frame after it reaches weight 1, and no state update
        /// runs on that frame. The queued request fires only after the new current state is in
        /// place, so it starts from that state.
        /// </summary>
        public void Update(float weight) {
            if (pendingTransition != null) {
                if (pendingTransition.IsDone(1)) {
                    currentState = transition.dest;
                    pendingTransition.Finish(animator);
                    pendingTransition = null;
                    if (transitionQueue.state != null) {
                        TransitionTo(transitionQueue.state, transitionQueue.time);
                        transitionQueue.Reset();
                    }
                } else {
                    pendingTransition.Update(animator, this);
                }
            } else {
                currentState.UpdateState(animator, weight, this);
                currentState.CheckTransitions(animator, this);
            }
        }

        /// <summary>
        /// During a fade this runs the source's late work, because currentState changes only when
        /// the fade is adopted.
        /// </summary>
        public void LateUpdate() {
            currentState.LateUpdateState(animator, this);
        }

        // If we are transitioning another state MUST be allowed
        // to interrupt or the transition WON'T happen - it's by design
        // of this system!

        public void TransitionTo(string state, float time, InterruptMode mode = InterruptMode.NONE) {
            GraphState dest;
            if (state != null) {
                dest = statesMap[state];
            } else {
                dest = nullState;
            }
            // there is a transition going on
            if (pendingTransition != null) {
                if (pendingTransition.dest == dest) {
                    return;
                }
                // and we are not allowed to interrupt
                if (mode == InterruptMode.NONE) {
                    Debug.LogWarningFormat("TRANSITION NOT ALLOWED: {0} -> {1} WANT {2}", pendingTransition.source, pendingTransition.dest, dest);
                } else if (mode == InterruptMode.QUEUE) {
                    transitionQueue.state = state;
                    transitionQueue.time = time;
                }
                // manage transition to next state, unless we already are transitioning at it!
                else if (pendingTransition.source == dest) {
                    pendingTransition.InterruptSource(animator, dest, time);
                } else {
                    pendingTransition.InterruptDest(animator, dest, time);
                }
            } else if (currentState != dest) {
                transition.Start(currentState, dest, time);
                pendingTransition = transition;
            } 
        }

        /// <summary>
        /// Switches at once with no fade. A pending fade's target is exited, the queue is cleared,
        /// and the old state is exited before the new one is entered. Playing the current state
        /// again does not rewind it.
        /// </summary>
        public void Play(string stateName) {
            GraphState state = statesMap[stateName];
            // cancel transitions
            if (pendingTransition != null) {
                pendingTransition.CancelDest(animator);
                pendingTransition = null;
            }

            transitionQueue.Reset();

            // start state, call enter
            if (currentState != state) {
                if (currentState != null) {
                    currentState.Exit(animator);
                }
                currentState = state;
                currentState.Enter(animator);
            }
        }

        /// <summary>
        /// Leaves the layer on the shared empty state after exiting whatever was current.
        /// </summary>
        public void Stop() {
            if (pendingTransition != null) {
                pendingTransition.CancelDest(animator);
                pendingTransition = null;
            }

            transitionQueue.Reset();

            if (currentState != null) {
                currentState.Exit(animator);
            }
            currentState = nullState;
        }

        /// <summary>
        /// During a fade the current state is still the source, so this reports the source, not the
        /// target.
        /// </summary>
        public bool IsState(string name) {
            GraphState state = statesMap[name];
            return state == currentState;
        }

        /// <summary>
        /// Example: a threshold of 0.8 returns true once the fade into the named state passes
        /// weight 0.8. A fade toward another state returns false even if the named state is the
        /// source.
        /// </summary>
        public bool IsAlmostInState(string name, float transitionThreshold = 1f) {
            GraphState state = statesMap[name];
            if (pendingTransition == null) {
                return state == currentState;
            }
            return (pendingTransition.dest == state && pendingTransition.IsDone(transitionThreshold));
        }

        public bool IsTransitioning
        {
            get { return (pendingTransition != null); }
        }

        public bool IsTransitionTo(GraphState dest) {
            return (pendingTransition != null && pendingTransition.dest == dest);
        }

        public void DrawDebugInfo()
        {
            GUILayout.Label("CURRENT STATE");
            if (currentState == null) {
                GUILayout.Label("None");
            } else {
                currentState.DrawDebugInfo();
            }
            GUILayout.Label("TRANSITION");
            if (pendingTransition != null) {
                pendingTransition.DrawDebugInfo();
            }
        }
    }
    
    /// <summary>
    /// Fade times handed to the Util cross-fade helpers. HAND_UP_TIME is used for guard and layer 1
    /// fades.
    /// </summary>
    public const float DEFAULT_TRANS_TIME = 0.25f;
    public const float HAND_UP_TIME = 0.1f;

    /// <summary>
    /// Signed movement axes that MovingState reads on every update as its blend values.
    /// </summary>
    public float movX;
    public float movY;
    public bool checkForDefenseStart;
    public bool resetHeadPos;
    /// <summary>
    /// Gates AttackState's hit timing. MovingState clears it on entry.
    /// </summary>
    public bool checkForHit;
    public bool knockout;
    public bool block;
    public bool attacking;
    public bool attackStarted;
    public float hitReactionControl;
    /// <summary>
    /// recoveryTime stretches the KO recovery clip; KoRecoveryState treats zero or less as normal
    /// speed.
    /// </summary>
    public float recoveryTime;// how long until the boxer is allowed to fight again after a KO
    public float blendFactor1;
    public float blendFactor2;
    
    /// <summary>
    /// Descriptors that AttackState, DefenseState and DodgeState read on Enter and afterwards, so
    /// they must be set before the matching fade starts.
    /// </summary>
    public AttackAttributes attackAnim;
    public DefenseAnim defenseAnim;
    
    // goto states
    public BoxerAnim hitAnim;
    public BoxerAnim koAnim;
    public BoxerAnim recoveryAnim;
    
    public RootMotionComputer rootMotion;
    public BoxerGameController controller;
    /// <summary>
    /// Also read directly by the nested states to look up clips by name.
    /// </summary>
    UnityEngine.Animation anim;
    List<Layer> layers;

    /// <summary>
    /// Clips must be set up before the layers are built, because state constructors look them up by
    /// name. The layers are created in index order, since every lookup uses list position.
    /// </summary>
    public void Init(BoxerGameController boxer) {
        controller = boxer;
        rootMotion = boxer.GetComponent<RootMotionComputer>();
        anim = rootMotion.anim;

        boxer.animConfig.SetupAnimations(anim);

        rootMotion.Initialize();
        
        // init layers
        layers = new List<Layer>(3);
        InitLayer0();
        InitLayer1();
        InitLayer2();
    }

    void InitLayer0() {
        var states = new Dictionary<string, GraphState>();
        
        states.Add("idle", new IdleState(this));
        // The order of these clip names fixes MovingState's axis mapping.
        states.Add("move", new MovingState(this, "step_r",
                                                            "step_l", 
                                                            "step_f",
                                                            "step_b",
                                                            "idle"));
        states.Add("attack", new AttackState());
        states.Add("defense", new DefenseState());
        states.Add("dodge", new DodgeState());
        states.Add("hit_ko", new HitKoState()); 
        states.Add("recovery", new KoRecoveryState());

        // next two are play states so they can have a random start frame
        states.Add("warmup", new RandomStartState(this, "warmup", DEFAULT_TRANS_TIME, 0.35f));
        states.Add("intro", new RandomStartState(this, "intro", 0, 0.6f));
        states.Add("winner", new AnimState(this, "winner", 0, 0.85f));
        states.Add("loser", new AnimState(this, "loser", 0, 0.85f));

        layers.Add(new Layer(this, states, 0));
    }

    /// <summary>
    /// Assumes layer 0 is already in the list, because Play is reached through layers[1]. The
    /// mixing transforms, recursive, limit the guard clip to the two shoulders and their children,
    /// so the legs and body still follow layer 0.
    /// </summary>
    void InitLayer1() {
        var states = new Dictionary<string, GraphState>();
        var defenseBlock = controller.animConfig.GetDefense("block");
        var blockHand = new BlockHand(this, "block", defenseBlock.startTime, defenseBlock.endTime);
        blockHand.animState.AddMixingTransform(controller.leftShoulder, true);
        blockHand.animState.AddMixingTransform(controller.rightShoulder, true);
        states.Add("block", blockHand);

        layers.Add(new Layer(this, states, 1));
        layers[1].Play("block");
    }

    /// <summary>
    /// The hit layer starts on the empty state and only plays after a fade to "hit" is requested.
    /// </summary>
    void InitLayer2() {
        var states = new Dictionary<string, GraphState>();
        states.Add("hit", new HitState());
        layers.Add(new Layer(this, states, 2));
    }

    // functions
    Layer GetLayer(int layer) {
        return layers[layer];
    }

    bool isTransitioning(int layer) {
        return layers[layer].pendingTransition != null;
    }

    public bool IsState(int layer, string state) {
        return layers[layer].IsState(state);
    }

    public bool IsOrTransitionToState(int layer, string state, float threshold = 1f) {
        return layers[layer].IsAlmostInState(state, threshold);
    }

    /// <summary>
    /// False during any fade, and for states that are not AnimState, such as attack, defense, move
    /// and hit_ko. Hit, dodge and recovery states derive from AnimState and are checked against
    /// their exitTime.
    /// </summary>
    public bool IsAnimFinished(int layer) {
        if (layers[layer].IsTransitioning) {
            return false;
        }
        var anim = layers[layer].currentState as AnimState;
        if (anim != null) {
            return anim.animState.normalizedTime >= anim.exitTime;
        }
        return false;
    }

    // hack to know current state
    public GraphState GetCurrentState() {
        return layers[0].currentState;
    }

    /// <summary>
    /// An AnimState target reports its clip name; other targets use the default type-name text.
    /// </summary>
    public string GetPendingTransition() {
        if (layers[0].pendingTransition != null) {
            return layers[0].pendingTransition.dest.ToString();
        }
        return "None";
    }

    public void SetHandBlocked(bool value) {
        block = value;
    }

    // LAYER 0 IS BASE LAYER WHERE ALL CONTROLS GO THROUGH
    // OTHER LAYERS COULD JUST BE FOR MIXING, FOR EXAMPLE SCREENING

    public void UpdateGraph() {
        // Layers update in list order, each with its own weight, so layer 0's state changes land
        // before layers 1 and 2 update in the same frame.
        if (layers == null) {
            return;
        }
        foreach (var l in layers) {
            l.Update(l.weight);
        }
        
    }

    public void LateUpdate() {
        if (layers == null) {
            return;
        }
        foreach (var l in layers) { 
            l.LateUpdate();
        }
    }

    public void Play(string state, int layer = 0) {
        if (layers == null) {
            return;
        }
        layers[layer].Play(state);
    }

    public void Stop(int layer = 0) {
        if (layers == null) {
            return;
        }
        layers[layer].Stop();
    }

    /// <summary>
    /// Unlike Play and Stop, this has no null check and assumes Init has run.
    /// </summary>
    public void DoTransition(string state, float startTime = DEFAULT_TRANS_TIME, InterruptMode mode = InterruptMode.NONE, int layer = 0) {
        layers[layer].TransitionTo(state, startTime, mode);
    }

    /// <summary>
    /// INTERRUPT lets an attack redirect a fade already running on layer 0 instead of being dropped
    /// with a warning.
    /// </summary>
    public void AttackTransition(float transTime=DEFAULT_TRANS_TIME) {
        Layer layer = layers[0];

        layer.TransitionTo("attack", transTime, InterruptMode.INTERRUPT);
    }

    /// <summary>
    /// Leaves block, attackStarted and recoveryTime as they were.
    /// </summary>
    public void ResetVars() {
        movX = 0;
        movY = 0;
        checkForDefenseStart = false;
        resetHeadPos = true;
        checkForHit = false;
        knockout = false;
        attacking = false;
        hitReactionControl = 0;
    }

    public void ResetRootMotion() {
        rootMotion.isFirstFrame = true;
    }

    /// <summary>
    /// Converts the root delta from the boxer's local space to world space with TransformDirection.
    /// CharacterController.Move then applies it with collision.
    /// </summary>
    public void UpdateRootMotion()
    {
        rootMotion.ComputeRootMotion();
        Vector3 fw = controller.transform.TransformDirection(rootMotion.deltaPosition);
        controller.GetComponent<CharacterController>().Move(fw);
    }

    public void MoveBack(float speed) {
        // Moves backward along the boxer's facing, scaled by the frame time so that speed is per
        // second.
        controller.GetComponent<CharacterController>().Move(-speed * Time.deltaTime * controller.transform.forward);
    }


    public void DebugTransitions()
    {
        layers[0].DrawDebugInfo();
    }

    public void SetLayerWeight(int l, float w) {
        layers[l].weight = w;
    }

    /// <summary>
    /// One fade step per call, so callers that want a full fade call it every frame, as MovingState
    /// does.
    /// </summary>
    public void CrossFadeUpLayerWeight(int l, float time) {
        layers[l].weight = Util.CrossFadeUp(layers[l].weight, time);
    }

    public void CrossFadeDownLayerWeight(int l, float time, float value=0) {
        layers[l].weight = Util.CrossFadeDown(layers[l].weight, time, value);
    }
}
