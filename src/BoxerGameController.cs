using UnityEngine;
using BoxingRules;
using Mixamo;

/// <summary>
/// A boxer of the fight scene: it holds the fighter's rules data, drives the BoxerAnimator graph
/// and answers its state callbacks. One exchange runs at a time. The attack is rolled by
/// BattleLogic when it starts, the defender picks its guard when the punch is announced
/// (OnOpponentAttack), and BoxingSimulation.OnBoxerHit resolves the hit at the punch's hit time.
/// The AI attacks on the rules' AI timing; the human attacks and guards while the HUD's strategy
/// buttons are held. Needs RootMotionComputer, CharacterController, BoxerFx and
/// CharacterCustomization on the same object and the rig under BASE_Pugile.
/// </summary>
public class BoxerGameController : MonoBehaviour {
    const string HEAD = "BASE_Pugile/Hips/Spine/Spine1/Spine2/Neck/Head";
    const string BODY = "BASE_Pugile/Hips/Spine/Spine1/Spine2";

    public BoxerGameController boxerOpponent;
    public BoxerAttackConfig animConfig;
    public Transform bodyNode;
    public Transform leftShoulder;
    public Transform rightShoulder;

    public float rotSpeed = 6f;
    public float distanceToKeep = 12f;
    public float headSpeed = 10f;
    public float minHitReactionWeight = 0.3f;

    // held strategy buttons of the HUD (HUDStrategyBar)
    public bool attack, defense, superAttack, superDefense;
    public bool isHit;

    [System.NonSerialized] public BoxingSimulation sim;
    public BoxerAnimator animator = new BoxerAnimator();
    public BoxerIK boxerIK = new BoxerIK();
    public Fighter fighterModel;

    bool initialized, attacking, guardSet;
    int hitPoints;
    float attackTime, moveTime, aimWeight;
    string getupAnim;
    Transform head;
    Vector3 headPos;

    public AttackData attackData { get { return fighterModel.attackData; } }
    public DefenseData defenseData { get { return fighterModel.defenseData; } }
    public int HitPoints { get { return hitPoints; } }
    public float HitPointsPercent { get { return (float)hitPoints / fighterModel.hp.max; } }
    public bool IsKnockout { get { return animator.knockout; } }

    /// <summary>
    /// The look and the animation graph are built once; later calls only take the new fighter.
    /// </summary>
    public void Initialize(Fighter fighter) {
        fighterModel = fighter;
        if (!initialized) {
            initialized = true;
            GetComponent<CharacterCustomization>().BuildCustomization(fighter.Weight, fighter.customization, true);
            animator.Init(this);
            head = transform.Find(HEAD);
            boxerIK.Initialize(leftShoulder, rightShoulder, boxerOpponent.transform.Find(HEAD), boxerOpponent.transform.Find(BODY));
        }
        animator.ResetVars();
        attacking = false;
        UpdateHitPoints();
    }

    void Update() {
        animator.UpdateGraph();
    }

    void LateUpdate() {
        animator.LateUpdate();
    }

    #region Simulation commands
    public void SetIdle() { PlayOnly("idle"); }
    public void SetWinningAnimation() { PlayOnly("winner"); }
    public void SetLoserAnimation() { PlayOnly("loser"); }

    public void Warmup(Transform start) {
        SetPosition(start);
        PlayOnly("warmup");
    }

    public void RingEntrance(Transform start) {
        SetPosition(start);
        PlayOnly("intro");
    }

    public void RoundStart() {
        SetIdle();
        UpdateHitPoints();
    }

    public void RoundEnd() {
        SetIdle();
        UpdateHitPoints();
    }

    public void SetPosition(Transform xform) {
        transform.position = xform.position;
        transform.rotation = xform.rotation;
    }

    public void UpdateHitPoints() {
        hitPoints = fighterModel.hp.current;
    }

    public void DoMove() {
        animator.DoTransition("move", BoxerAnimator.DEFAULT_TRANS_TIME, BoxerAnimator.InterruptMode.INTERRUPT);
    }

    /// <summary>
    /// Gets up from the knockdown in recoveryTime seconds, on the side it fell.
    /// </summary>
    public void DoRecovery(float recoveryTime) {
        animator.recoveryTime = recoveryTime;
        animator.recoveryAnim = animConfig.GetReaction(getupAnim);
        animator.DoTransition("recovery", BoxerAnimator.DEFAULT_TRANS_TIME, BoxerAnimator.InterruptMode.INTERRUPT);
    }

    /// <summary>
    /// True from the start of a punch until it lands.
    /// </summary>
    public bool IsAttacking() { return attacking && !attackData.hitComputed; }

    public bool IsReady() { return !attacking && !isHit; }

    public bool HasDodged() { return defenseData.dodge.dodged; }

    public void HitReaction(string punchType, int damage, bool koHit) {
        UpdateHitPoints();
        BoxerFx fx = GetComponent<BoxerFx>();
        fx.OnHitReactionFx();
        animator.hitAnim = animConfig.GetReaction(punchType);
        // A jab always flinches fully; other punches scale with the damage, fully from 20.
        animator.hitReactionControl = punchType == "jab" ? 1f : Mathf.Lerp(minHitReactionWeight, 1f, damage / 20f);
        if (koHit) {
            // Body punches ("_b") fold the boxer onto the stomach, head punches throw it back.
            string fall = punchType.EndsWith("_b") ? "stomach" : "back";
            animator.koAnim = animConfig.GetReaction("ko_" + fall);
            getupAnim = "getup_" + fall;
            fx.OnKoHitFx();
            animator.Stop(2);
            animator.DoTransition("hit_ko", 0.1f, BoxerAnimator.InterruptMode.INTERRUPT);
        } else {
            isHit = true;
            animator.DoTransition("hit", 0.1f, BoxerAnimator.InterruptMode.INTERRUPT, 2);
        }
    }
    #endregion

    #region Animator callbacks
    public void AimAdversary() {
        Vector3 dir = boxerOpponent.transform.position - transform.position;
        dir.y = 0f;
        if (dir.sqrMagnitude > 1e-4f) {
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(dir), Time.deltaTime * rotSpeed);
        }
    }

    /// <summary>
    /// Turns the head toward the opponent's head, eased by the aim weight that hit reactions fade
    /// down; a target behind the torso is not followed.
    /// </summary>
    public void AimHead() {
        if (head == null || boxerOpponent.head == null) return;
        Vector3 target = boxerOpponent.head.position;
        headPos = animator.resetHeadPos ? target : Vector3.Lerp(headPos, target, headSpeed * Time.deltaTime);
        animator.resetHeadPos = false;
        aimWeight = Util.CrossFadeUp(aimWeight, BoxerAnimator.DEFAULT_TRANS_TIME);
        Vector3 look = headPos - head.position;
        if (Vector3.Dot(look, transform.forward) > 0f) {
            head.rotation = Quaternion.Slerp(head.rotation, Quaternion.LookRotation(look, head.up), aimWeight);
        }
    }

    public void FadeDownAimWeight(float time) {
        aimWeight = Util.CrossFadeDown(aimWeight, time);
    }

    public void EnterMovingState() {
        moveTime = 0f;
        if (!fighterModel.IsHuman) ScheduleAttack();
    }

    /// <summary>
    /// Side steps change every second; forward and back keep the distance to the opponent.
    /// </summary>
    public void RandomMovement() {
        moveTime -= Time.deltaTime;
        if (moveTime <= 0f) {
            moveTime = 1f;
            animator.movX = Random.value > 0.5f ? 1f : -1f;
        }
        float d = (boxerOpponent.transform.position - transform.position).magnitude;
        animator.movY = d > distanceToKeep ? 1f : (d < distanceToKeep * 0.8f ? -1f : 0f);
    }

    /// <summary>
    /// Runs every frame of the moving state. No punch starts while either boxer is punching, nor
    /// outside a running round.
    /// </summary>
    public void UpdateAttackDefense() {
        BattleLogic logic = sim.Logic;
        bool human = fighterModel.IsHuman;
        if (human) animator.block = defense || superDefense;
        if (attacking || boxerOpponent.attacking || !logic.roundStarted || logic.simPaused
            || logic.fighterKO != null || logic.CheckRoundCompleted()) {
            return;
        }
        if (human ? (attack || superAttack) : ((attackTime -= Time.deltaTime) <= 0f && (!InTutorial() || sim.boxingTutorial.aiAttack))) {
            StartAttack();
        }
    }

    /// <summary>
    /// The opponent's punch is announced: the guard is chosen and its move played. Called once per
    /// punch (again from OnAttack if the announcement was skipped).
    /// </summary>
    public void OnOpponentAttack() {
        if (guardSet) return;
        guardSet = true;
        BattleLogic logic = sim.Logic;
        Fighter f = fighterModel;
        if (f.IsHuman) {
            f.defense = superDefense && logic.IsStrategyAvailable(f, Strategy.Defense1) ? Strategy.Defense1
                : (defense || superDefense ? Strategy.Defense2 : Strategy.None);
        } else if (f.missDefProb >= 100 || logic.D100() <= f.missDefProb) {
            f.defense = Strategy.None;
        } else {
            logic.SelectRandomAIDefense(f, boxerOpponent.fighterModel);
        }
        if (f.defense == Strategy.None) return;
        logic.StartNewDefense(defenseData, f);
        string punch = boxerOpponent.attackData.type;
        bool dodged = defenseData.dodge.dodged;
        animator.defenseAnim = dodged ? animConfig.ChooseDodge(punch) : animConfig.ChooseDefenseType(punch);
        animator.block = !dodged;
        if (animator.defenseAnim != null) {
            animator.DoTransition(dodged ? "dodge" : "defense", 0.1f, BoxerAnimator.InterruptMode.INTERRUPT);
        }
        if (dodged) sim.OnBoxerDodge(f);
    }

    /// <summary>
    /// Called every frame from the punch's hit time; the hit is resolved on the first call, then
    /// both sides recover as in the simulated rounds. The tutorial's action flags are set here.
    /// </summary>
    public void OnAttack() {
        if (attackData.hitComputed) return;
        attackData.hitComputed = true;
        boxerOpponent.OnOpponentAttack();
        sim.OnBoxerHit(this, boxerOpponent);

        BattleLogic logic = sim.Logic;
        Fighter f = fighterModel, o = boxerOpponent.fighterModel;
        logic.RestoreKo(f);
        logic.RestoreEnergyInAttack(f);
        if (!logic.koHit) {
            logic.RestoreKo(o);
            logic.RestoreEnergyInDefense(o);
        }
        UpdateHitPoints();
        boxerOpponent.UpdateHitPoints();

        CombatActions done = sim.combatActions;
        if (f.IsHuman) {
            if (f.attack == Strategy.Attack1) done.superAttackCompleted = true;
            else done.attackCompleted = true;
        } else if (o.IsHuman) {
            if (o.defense == Strategy.None) done.defenseMissed = true;
            else if (o.defense == Strategy.Defense1) done.superDefenseCompleted = true;
            else done.defenseCompleted = true;
        }
    }

    public void OnAttackFinished() {
        StopAttack();
    }

    public void OnDefenseFinished() {
        if (!fighterModel.IsHuman) animator.block = false;
    }

    /// <summary>
    /// Up again after a knockdown: the recovery HP rolled with the hit is restored now.
    /// </summary>
    public void OnKoRecovered() {
        if (sim.Logic.fighterKO != fighterModel) return;
        sim.Logic.HpRecoveryAfterKO(fighterModel, defenseData.koRecovery.hpRestored);
        UpdateHitPoints();
        sim.OnBoxerKORecovered(fighterModel, defenseData.koRecovery);
    }
    #endregion

    void StartAttack() {
        BattleLogic logic = sim.Logic;
        Fighter f = fighterModel;
        if (f.IsHuman) {
            f.attack = superAttack && logic.IsStrategyAvailable(f, Strategy.Attack1) ? Strategy.Attack1 : Strategy.Attack2;
        } else {
            logic.SelectRandomAIAttack(f, boxerOpponent.fighterModel);
            if (InTutorial()) sim.boxingTutorial.aiAttack = false;
        }
        attackData.Reset();
        boxerOpponent.defenseData.Reset();
        boxerOpponent.guardSet = false;
        logic.StartNewAttack(attackData, f);

        attacking = animator.attacking = animator.checkForHit = true;
        animator.attackStarted = false;
        animator.block = false;
        animator.attackAnim = animConfig.GetAttack(attackData.type);
        animator.AttackTransition();
    }

    /// <summary>
    /// Delay before the AI's next punch, as in the simulated rounds: an instant attack when it has
    /// punched less than the opponent, a short wait inside a sequence, or a new sequence after the
    /// boxers move. In the combat tutorial the AI waits aiAttackTime for its turn.
    /// </summary>
    void ScheduleAttack() {
        if (InTutorial()) {
            attackTime = sim.boxingTutorial.aiAttackTime;
            return;
        }
        BattleLogic logic = sim.Logic;
        Fighter f = fighterModel, o = boxerOpponent.fighterModel;
        AIParams ai = logic.strategyAI.GetAIParams(f.level);
        int instant = ai.InstantProb(f.numAttacks, o.numAttacks);
        if (instant > 100 || logic.D100() < instant) {
            f.numInstantAttacks++;
            attackTime = 0f;
        } else if (f.attackInSequence > 0) {
            f.attackInSequence--;
            attackTime = logic.SequenceAttackTime(f);
        } else {
            f.attackInSequence = logic.Rng.Range(ai.AI_MIN_ATT_SEQ, ai.AI_MAX_ATT_SEQ);
            attackTime = logic.MoveBoxers(f, o);
        }
    }

    bool InTutorial() {
        return sim.boxingTutorial != null && sim.boxingTutorial.GetCurrentStep() > 0;
    }

    void StopAttack() {
        attacking = animator.attacking = animator.checkForHit = false;
        boxerIK.Reset();
    }

    void PlayOnly(string state) {
        StopAttack();
        animator.block = false;
        animator.Stop(2);
        animator.Play(state);
    }
}
