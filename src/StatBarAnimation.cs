/*
 * Animates one stat or level bar after an XP gain. It spawns a floating gain number, counts XP
 * from the shown value to the new one over animTime while filling the XP bar for the current
 * level, and pulses the icon colour. On each level crossed it updates the level label and bar and
 * plays a scale pop with particles. xp must be seeded first (XpBaseAttributeBar does this), and
 * Update then drives the count until currentXp reaches newXp. UpdateLevel runs every frame, so a
 * level pop can finish after the count has stopped.
 */
using UnityEngine;

public class StatBarAnimation : MonoBehaviour
{
    private int newXp;
    private int currentXp;
    private float tweenXp;
    private float deltaXp;
    private float tweenFactor = 0;
    private float tweenDirection = 0;
    private XpChart xpChart;
    private float xpVelocity;

    private int lastLvl;
    private int maxLvl;
    private Vector3 fontOriginalScale;
    private float tweenLevel;
    private bool playing;
    private bool playLevelAnim;

    public Color tweenColor;
    public float tweenPeriod;
    public UISprite imgIcon;
    public UILabel textValue;
    
    public PopupSpawner spawner;
    public Vector3 spawnOffset;
    public float animTime;

    public ParticleSystem particles;

    public UISprite whiteBG;

    public int xp
    {
        set
        {
            currentXp = value;
        }
    }

    public void SetNewValue(string stat, int endXp, int statGain, int maxLevel)
    {
        // The stat name selects which XP-to-level chart is used.
        xpChart = Singleton<GameDatabase>.Instance.XpChart.GetChart(stat);

        Vector3 posInSpawner = spawner.transform.InverseTransformPoint(imgIcon.transform.position) + spawnOffset;
        spawner.Spawn(posInSpawner, UITools.FormatIncString(statGain));

        maxLvl = maxLevel;

        // Only a fresh run resets the tween state. A call during a run keeps tweenXp, so the new
        // gain continues from where the count is now.
        if (!playing)
        {
            tweenFactor = 0;
            tweenDirection = 1;
            tweenXp = currentXp;
            playing = true;
            playLevelAnim = false;
            lastLvl = xpChart.GetLevel(currentXp, maxLvl);

            whiteBG.enabled = true;
            whiteBG.alpha = 0.95f;
        }

        newXp = endXp;
        // deltaXp is the signed distance still to cover and is negative on gains. From 100 to 160
        // over animTime 2 it is -60 with velocity -30, so after 1 s tweenXp is 130.
        deltaXp = tweenXp - endXp;
        xpVelocity = deltaXp / animTime;
    }

    public void Stop()
    {
        imgIcon.color = Color.white;
        playing = false;
        if (textValue.GetComponent<TweenScale>())
        {
            textValue.GetComponent<TweenScale>().enabled = false;
        }
    }

    private void Start()
    {
        fontOriginalScale = textValue.transform.localScale;
    }

    public float lvlUpScale = 80;
    public float lvlTweenTime = 0.3f;
    public float flashTime = 0.2f;

    public void Update()
    {
        if (playing)
        {
            // The white flash fades from 0.95 to zero over flashTime.
            whiteBG.alpha = Mathf.Clamp01(whiteBG.alpha - Time.deltaTime / flashTime);

            if (currentXp != newXp)
            {
                UpdateXp();
                UpdateColor();
            }
            else
            {
                textValue.transform.localScale = fontOriginalScale;
                whiteBG.alpha = 0;
                whiteBG.enabled = false;
                imgIcon.color = Color.white;
                playing = false;
            }
        }

        UpdateLevel();
    }

    private void CheckNewLevel(int level, int nextXp, int curXp)
    {
        if (level != lastLvl)
        {
            lastLvl = level;

            // A pop interrupted while shrinking leaves lvlTweenTime negative; it is made positive
            // so the new pop starts by growing.
            if (lvlTweenTime < 0) lvlTweenTime = -lvlTweenTime;

            UITools.SetLabelValue(textValue, level);
            textValue.transform.localScale = fontOriginalScale;
            GetComponent<XpBaseAttributeBar>().levelBar.fillAmount = (float)level / (float) maxLvl;

            tweenLevel = 0;
            playLevelAnim = true;
            particles.Play(true);
        }
    }

    private void UpdateXp()
    {
        // tweenXp uses deltaXp from before this frame's step, so the shown value trails by one
        // frame.
        tweenXp = newXp + deltaXp;
        deltaXp -= Time.deltaTime * xpVelocity;

        currentXp = Mathf.FloorToInt(tweenXp);

        // Snaps to newXp once deltaXp has crossed zero while currentXp still falls short, which
        // ends the count.
        if ((deltaXp < 0 && currentXp > newXp) || (deltaXp > 0 && currentXp < newXp))
        {
            currentXp = newXp;
        }

        int level = xpChart.GetLevel(currentXp, maxLvl);
        int curXp = xpChart.GetXpForLevel(level);
        int nextXp = xpChart.GetXpForLevel(level + 1);
        if (nextXp > curXp)
        {
            // The fill shows progress within the current level: with 100 XP for this level, 200
            // for the next and 150 held, it shows 0.5.
            GetComponent<XpBaseAttributeBar>().xpFill.fillAmount = Mathf.Clamp01((float)(currentXp - curXp) / (float)(nextXp - curXp));
        }
        else
        {
            // When the next level needs no more XP than this one, as at the cap, the fill is
            // empty.
            GetComponent<XpBaseAttributeBar>().xpFill.fillAmount = 0;
        }

        CheckNewLevel(level, nextXp, curXp);
    }

    private void UpdateColor()
    {
        // tweenFactor ping-pongs between 0 and 1, each half taking tweenPeriod seconds, and blends
        // the icon between white and tweenColor.
        tweenFactor += tweenDirection * Time.deltaTime / tweenPeriod;
        imgIcon.color = Color.Lerp(Color.white, tweenColor, Mathf.Clamp01(tweenFactor));

        if (tweenFactor >= 1)
        {
            tweenDirection = -1;
        }
        else if (tweenFactor <= 0)
        {
            tweenDirection = 1;
        }
    }

    private void UpdateLevel()
    {
        if (playLevelAnim)
        {
            // The sign of lvlTweenTime sets the direction. While positive, tweenLevel grows toward
            // 1, where the sign flips; while negative, it runs back to 0, where the sign flips
            // back and the pop stops.
            tweenLevel = Mathf.Clamp01(tweenLevel + Time.deltaTime / lvlTweenTime);
            if (tweenLevel >= 1)
            {
                lvlTweenTime =-lvlTweenTime;
            }
            else if (tweenLevel <= 0)
            {
                lvlTweenTime = -lvlTweenTime;
                playLevelAnim = false;
            }

            Vector3 currentScale = textValue.cachedTransform.localScale;
            if (lvlTweenTime > 0)
            {
                float size = Easing.Circular(tweenLevel, fontOriginalScale.x, lvlUpScale);
                currentScale.x = size;
                currentScale.y = size;
            }
            else 
            {
                float size = Easing.Circular(tweenLevel, lvlUpScale, fontOriginalScale.x);
                currentScale.x = size;
                currentScale.y = size;
            }

            textValue.cachedTransform.localScale = currentScale;

        }
    }
}
