/*
 * Holds a boxer's animation data as a Unity ScriptableObject: attack, defense, reaction and
 * general clip entries, each found by its animation name. SetupAnimations registers the clips of
 * all four lists on a legacy Animation component with their layer, blend and wrap settings, then
 * stops playback, so it has to run before any of these names is played. The name lookups return
 * null when nothing matches. ChooseDodge and ChooseDefenseType turn a punch name into a defense
 * entry, and the second adds a random chance of a bob.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AttackAttributes
{
    public AnimationClip clip;
    public string animName;

    public float hitRadiusMod = 1.5f;

    public float ikStartIN;
    public float ikEndIN;
    public float ikStartOUT;
    public float ikEndOUT;

    public Vector3 offset;

    public float endTime = 0.9f;
    public float hitTime = 0.75f;
    public float fadeTime = 0.25f;
    public float attackSpeed = 1f;
    public float attackStartTime = 0.1f;

    public float startTime;
    
    public bool leftSide;
	public bool headTarget;
	public int layer;

    /// <summary>
    /// Gives an IK weight for time t that rises from 0 at ikStartIN to 1 at ikEndIN, holds at 1
    /// until ikStartOUT, then falls to 0 at ikEndOUT. Example with IN 0.1–0.3 and OUT 0.6–0.8:
    /// t=0.2 gives 0.5, t=0.45 gives 1, t=0.7 gives 0.5 and t=0.9 gives 0.
    /// </summary>
    public float IkFactor(float t)
    {
        float tin = ikStartIN;
        float tiout = ikEndIN;
        float toin = ikStartOUT;
        float toutOut = ikEndOUT;

        if (t < tin || t > toutOut)
        {
            return 0;
        }

        if (t <= toin)
        {
            // The clamp caps the rising ramp at 1, which keeps the weight flat from ikEndIN
            // through ikStartOUT.
            float tn = Mathf.Clamp01((t - tin) / (tiout - tin));
            return tn;
        }
        else
        {
            // Not clamped; it stays at or above 0 only because the earlier check has already
            // returned 0 for t past ikEndOUT.
            float tn = (toutOut - t) / (toutOut - toin);
            return tn;
        }

    }


}

[System.Serializable]
public class BoxerAnim
{
    public AnimationClip clip;

    public string animName;

    public int layer;
    public AnimationBlendMode blendMode;

    public float startTime = 0.15f;
    public float fadeTime = 0.015f;
    public float endTime = 0.85f;
    public WrapMode clampMode = WrapMode.Once;
    /// <summary>
    /// Sets only the name and the three timings from the current row's columns; clip, layer, blend
    /// mode and wrap mode keep their previous values.
    /// </summary>
    public void FromCSV(CSVImporter csv)
    {
        animName = csv.GetString("anim");
        startTime = csv.GetFloat("start");
        endTime = csv.GetFloat("end");
        fadeTime = csv.GetFloat("fade");
    }
}


[System.Serializable]
public class DefenseAnim
{
    public AnimationClip clip;
    public string animName;
    public int layer;
    public AnimationBlendMode blendMode;
    public float startTime;
    public bool blockInDefense;
    public WrapMode clampMode = WrapMode.Once;

    public float fadeTime = 0.1f;
    public float endTime = 0.9f;
    public float playSpeed = 1f;
}

public class BoxerAttackConfig : ScriptableObject
{
    [SerializeField]
    List<AttackAttributes> listAttacks = new List<AttackAttributes>();

    [SerializeField]
    private List<DefenseAnim> listDefenses = new List<DefenseAnim>();

    [SerializeField]
    private List<BoxerAnim> listReactions = new List<BoxerAnim>();

    [SerializeField]
    private List<BoxerAnim> listAnimations = new List<BoxerAnim>();

    public void SetupAnimations(Animation target)
    {
        foreach(var a in listAnimations)
        {
            // The state is fetched by name straight after AddClip. The wrap mode is then set on
            // both the state and its clip.
            target.AddClip(a.clip,a.animName);
            var anim = target[a.animName];

            anim.layer = a.layer;
            anim.blendMode = a.blendMode;
            anim.wrapMode = a.clampMode;
            anim.clip.wrapMode = a.clampMode;

        }

        foreach (var a in listAttacks)
        {
            target.AddClip(a.clip, a.animName);
            var anim = target[a.animName];

            anim.layer = a.layer;
            // Attack entries carry no blend or wrap fields, so every attack is set to blend and
            // play once.
            anim.blendMode = AnimationBlendMode.Blend;
            anim.wrapMode = WrapMode.Once;
            anim.clip.wrapMode = WrapMode.Once;
        }

        foreach(var d in listDefenses)
        {
            target.AddClip(d.clip, d.animName);
            var anim = target[d.animName];
            anim.layer = d.layer;
            anim.blendMode = d.blendMode;
            anim.wrapMode = d.clampMode;
            anim.clip.wrapMode = d.clampMode;
        }

        foreach(var r in listReactions)
        {
            target.AddClip(r.clip, r.animName);
            var anim = target[r.animName];
            anim.layer = r.layer;
            anim.blendMode = r.blendMode;
            anim.wrapMode = r.clampMode;
            anim.clip.wrapMode = r.clampMode;
        }


        // Stops all states so that registering clips leaves nothing playing.
        target.Stop();

    }

	public DefenseAnim GetDefense(string defense)
	{
		// List.Find returns the first entry whose name matches, or null if none does, and callers
		// get that null unchanged.
		return	listDefenses.Find(obj => obj.animName == defense);
	}

	public AttackAttributes GetAttack(string attack)
    {
		return	listAttacks.Find(obj => obj.animName == attack);
    }

	public BoxerAnim GetReaction(string anim)
	{
		return	listReactions.Find(obj => obj.animName == anim);
	}

    public List<AttackAttributes> attackAttributes { get { return listAttacks; } }

    /// <summary>
    /// Body punches ending in "_b" and unlisted punches dodge left when the name starts with "l"
    /// and right otherwise. A jab dodges left and a cross dodges right. For example, "l_hook" gives
    /// dodge_left and "r_upper" gives dodge_right.
    /// </summary>
    public DefenseAnim ChooseDodge(string punchType)
    {
        if (punchType.EndsWith("_b"))
        {
            if (punchType.StartsWith("l"))
                return GetDefense("dodge_left");
            else
                return GetDefense("dodge_right");
        }
        else
        {
            if (punchType == "jab")
                return GetDefense("dodge_left");
            else if (punchType == "cross")
                return GetDefense("dodge_right");
            else
            {
                if (punchType.StartsWith("l") == true)
                {
                    return GetDefense("dodge_left");
                }
                else
                {
                    return GetDefense("dodge_right");
                }
            }

        }
    }

    public DefenseAnim ChooseDefenseType(string punchType)
    {
        DefenseAnim newDefense = null;

        // Any body punch ending in "_b" is answered with the low block and never with a bob.
        if (punchType.EndsWith("_b"))
        {
			newDefense = GetDefense("block_low");
            return newDefense;
        }

        // Random.value lies between 0 and 1, so about three in ten calls choose the bob variant
        // over the plain block.
        bool bobber = Random.value < 0.3f;

        if (punchType == "jab")
        {
            if(bobber) newDefense = GetDefense("block_bob_right");
            else newDefense = GetDefense("block_high");
        }
        else if (punchType == "cross")
        {
            if (bobber) newDefense = GetDefense("block_bob_right");
            else newDefense = GetDefense("block_high");
        }
        else if (punchType == "l_upper")
        {
            if (bobber) newDefense = GetDefense("block_bob_left");
            else newDefense = GetDefense("block_low");
        }
        else if (punchType == "r_upper")
        {
            if (bobber) newDefense = GetDefense("block_bob_left");
            else newDefense = GetDefense("block_high");
        }
        else if (punchType == "l_hook")
        {
            if (bobber) newDefense = GetDefense("block_bob_right");
            else newDefense = GetDefense("block_high");
        }
        else if (punchType == "r_hook")
        {
            if (bobber) newDefense = GetDefense("block_bob_right");
            else newDefense = GetDefense("block_high");
        }

        // Still null for a punch name that no branch lists, or when the chosen defense name has no
        // entry.
        return newDefense;
    }

    public float GetAttackSpeed(string attack)
    {
        // Dereferences the lookup result directly, so the attack name must exist in the attack
        // list.
        return GetAttack(attack).attackSpeed;
    }
}
