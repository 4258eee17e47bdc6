/*
 * Draws a horizontal rank bar by setting a sliced sprite's x scale to a fraction of its starting
 * width, easing toward each new width frame by frame and keeping a rank label at the bar's end.
 * UpdateRank sets the target width and the gap to it, and Update shrinks that gap each frame.
 * Separators for the normal, good and perfect thresholds are placed from a MiniGameScore, in Start
 * or in ConfigureBar, whichever runs second.
 */
using UnityEngine;

public class HudRankingBar : MonoBehaviour
{
    public UISlicedSprite sprite;
    public UILabel rankLabel;

    public GameObject separator_normal;
    public GameObject separator_good;
    public GameObject separator_perfect;

    private float filledAmount;
    private Vector3 cachedScale;
    private Vector3 textOffset;
    private float scaleError;
    private float newBarScale;
    private bool started;

    private MiniGameScore miniScore;
    public float tweenSpeed = 0.5f;

	public float GetBarWidth () {
        // Starting width times fill fraction, rounded and never below 2; e.g. width 300 with fill
        // 0.42 gives 126, and fill 0 gives 2.
        return Mathf.Max(2f, Mathf.Round(cachedScale.x * filledAmount));
	}
	
	void Start () {
        if (!sprite)
        {
            sprite = GetComponentInChildren<UISlicedSprite>();
        }

        cachedScale = sprite.transform.localScale;
        // Stores the label's offset from the sprite position minus its scale, the point Update
        // recomputes after each width change.
        textOffset = rankLabel.transform.localPosition
            - (sprite.transform.localPosition - sprite.transform.localScale);

        filledAmount = 0;
        scaleError = 0;
        rankLabel.text = string.Empty;
        UpdateSpriteScale();
        // Lets ConfigureBar know cachedScale is set, since ConfigureSeparator reads it.
        started = true;

        if (miniScore != null)
        {
            ConfigureSeparator(separator_normal, miniScore.gameCompletedNormal);
            ConfigureSeparator(separator_good, miniScore.gameCompletedGood);
            ConfigureSeparator(separator_perfect, miniScore.gameCompletedPerfect);
        }
	}

    public void Reset()
    {
        filledAmount = 0;
        rankLabel.text = string.Empty;
        UpdateSpriteScale();
    }

    public void ConfigureBar(MiniGameScore score)
    {
        miniScore = score;
        if (started)
        {
            ConfigureSeparator(separator_normal, miniScore.gameCompletedNormal);
            ConfigureSeparator(separator_good, miniScore.gameCompletedGood);
            ConfigureSeparator(separator_perfect, miniScore.gameCompletedPerfect);
        }
    }

    void ConfigureSeparator(GameObject sep, int percent)
    {
        Vector3 pos = sep.transform.localPosition;
        // E.g. sprite x 150, full width 300, percent 50 gives separator x 0.
        pos.x = sprite.transform.localPosition.x - cachedScale.x * percent / 100f;
        sep.transform.localPosition = pos;
        sep.GetComponentInChildren<UISprite>().MakePixelPerfect();
    }

    void UpdateSpriteScale()
    {
        Vector3 scale = cachedScale;
        scale.x = GetBarWidth();
        sprite.transform.localScale = scale;
    }

    public void UpdateRank(float rankValue, QTERank rankCategory)
    {
        filledAmount = rankValue;
        newBarScale = GetBarWidth();

        // The gap is measured from the width now shown, so a new rank mid-tween continues
        // smoothly; e.g. shown 200, target 126 gives 74.
        scaleError = sprite.transform.localScale.x - newBarScale;
        rankLabel.text = RankText(rankCategory);
    }

    public void Update()
    {
        if (Mathf.Abs(scaleError) > .01f)
        {
            float blah = newBarScale + scaleError;
            // The old gap is used first: at tween speed 0.5 the widths go 200, 163, 144.5 and so
            // on, stopping once the gap is at most 0.01.
            scaleError *= tweenSpeed;

            // Floored so the bar keeps whole-unit widths.
            blah = Mathf.Floor(blah);

            Vector3 scale = cachedScale;
            scale.x = blah;
            sprite.transform.localScale = scale;

            rankLabel.transform.localPosition = sprite.transform.localPosition
                                                - sprite.transform.localScale
                                                + textOffset;
            rankLabel.MakePositionPerfect();
        }
    }

    public string RankText(QTERank rank)
    {
        string textId;

        switch (rank)
        {
            case QTERank.Normal:
                textId = "TXT_hud_normal_hit";
                break;
            case QTERank.Good:
                textId = "TXT_hud_good_hit";
                break;
            case QTERank.Perfect:
                textId = "TXT_hud_perfect_hit";
                break;
            case QTERank.Bad:
                textId = "TXT_hud_poor_hit";
                break;
            // Null and any unlisted rank show the too-slow text.
            case QTERank.Null:
            default:
                textId = "TXT_hud_tooslow_hit";
                break;
        }

        string rankText = TextManager.GetText(textId);

        return rankText;
    }
}
