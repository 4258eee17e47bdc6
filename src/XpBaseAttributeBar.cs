/*
 * Draws one XP-based attribute as a level fill, a numeric value and, when showXpDetails is on, the
 * XP progress within the level. Each reference is optional and is checked before use. UpdateBar
 * stops any StatBarAnimation on the same object and seeds it with the attribute's capped XP, so a
 * later gain animates from the value shown.
 */
using UnityEngine;

[ExecuteInEditMode]
public class XpBaseAttributeBar : MonoBehaviour 
{

    public UIFilledSprite levelBar;
    public UILabel value;
    public UIFilledSprite xpFill;
    public bool showXpDetails = true;


    public void ResetBar()
    {
        if (levelBar)
        {
            levelBar.fillAmount = 0;
        }
        if (xpFill)
        {
            xpFill.fillAmount = 0;
        }
        if (value)
        {
            value.text = string.Empty;
        }
    }
    public void UpdateBar(XpBasedAttribute attribute)
    {
        //Stop Stats tweening 
        if (GetComponent<StatBarAnimation>())
        {
            StatBarAnimation animation = GetComponent<StatBarAnimation>();
            animation.Stop();
            // A null attribute still stops the animation but leaves its xp unchanged.
            if (attribute != null)
            {
                animation.xp = attribute.cappedXp;
            }
        }

        if (attribute != null)
        {            
            if (levelBar)
            {
                levelBar.fillAmount = attribute.valuePercent();
            }

            if (value)
            {
                value.text = attribute.value.ToString();
            }
            if (showXpDetails)
            {
                float xpResidual = attribute.GetXpResidual();

                if (xpFill)
                {
                    xpFill.fillAmount = xpResidual;
                }
            }
            
        }
        else
        {
            // With no attribute, only the value label is set to 0; the fills keep their last
            // amounts.
            UITools.SetLabelValue(value, 0);
        }         
    }
}
