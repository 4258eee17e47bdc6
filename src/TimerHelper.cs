/*
 * Turns second counts into localized duration strings, and keeps one remembered count per instance
 * so a label is rewritten only when the count changes. Instances record lastSecondsLeft through
 * SetTime or UpdateTime and format it onto labels. The static formatters share one StringBuilder
 * and read four patterns that InitTimeFormats loads from TextManager. They split seconds into day,
 * hour, minute and second parts and differ in which zero or smaller parts they drop.
 */
using UnityEngine;
using System;
using System.Text;

public class TimerHelper
{		
	/// <summary>
	/// Starts at -1, so the first comparison against any non-negative count reports a change.
	/// </summary>
	private int lastSecondsLeft;
	public TimerHelper()
		{	
			lastSecondsLeft=-1;
		}
	
	/// <summary>
	/// Check and sets new time label.
	/// </summary>
	/// <returns>true - if time changed<c>false</c> if not.</returns>
	/// <param name="curr">New time passed in seconds.</param>
	public bool isTimeChanged(int curr)
		{
		// Only compares; it does not store curr, so UpdateTime or SetTime must record the new
		// value.
		return (lastSecondsLeft-curr!=0);
		} // end isTimeChanged()
	
		
		
	public void SetTime( int secondsLeft ){
		
		this.lastSecondsLeft = secondsLeft;
		
	}
	
	
	/// <summary>
	/// Updates time label if number changed
	/// </summary>
	/// <param name="current">New time value</param>
	/// <param name="timer">Timer GameObject.</param>
	public void UpdateTime(int current, GameObject timer)
		{			
		// Repeated calls with the same count leave the label untouched, and the stored value moves
		// only when the label is rewritten.
		if (isTimeChanged(current)) 
			{
            lastSecondsLeft = current;
			UITools.SetLabelTime(timer, current);
			} // end time changed
		} // end UpdateTime()
	

		
	public void FormatTime(GameObject label)
	{
        // Formats the stored count, not a passed one; before SetTime or UpdateTime it formats -1
        // through the non-positive branch.
        UITools.SetLabelText(label, FormatTime(lastSecondsLeft));
	}

    public void FormatTime(UILabel label)
    {
        UITools.SetLabelText(label, FormatTime(lastSecondsLeft));
    }

    public void FormatFullTime(UILabel label)
    {
        UITools.SetLabelText(label, FormatFullTime(lastSecondsLeft));
    }

    // Check if value changed
    public static bool CheckTimeChanged(int curr, int lastTime)
    {
        // Unlike isTimeChanged, -1 counts as never set, so this reports a change even when curr is
        // also -1.
        return (lastTime == -1) || (lastTime - curr != 0);

    } // end isTimeChanged()

    // Set expired title
    public static void SetExpired( GameObject label ){
		UITools.SetLocalizedText( label, "TXT_expired", 0 );
		
	}
    // Set expired title
    public static void SetExpired(UILabel label)
    {
        UITools.SetLocalizedText(label, "TXT_expired", 0);
    }

    /// <summary>
    /// These stay null until InitTimeFormats runs, and AppendFormat throws on a null format, so
    /// that call must come before any formatter is used.
    /// </summary>
    static string ddFormat = null;
    static string hhFormat = null;
    static string mmFormat = null;
    static string ssFormat = null;

    /// <summary>
    /// Shared by every static formatter; each call clears it by setting Length to 0 and returns a
    /// new string, so an earlier result is not changed by a later call.
    /// </summary>
    static StringBuilder builder = new StringBuilder(256);


    public static void InitTimeFormats() {
        ddFormat = TextManager.GetText("TXT_TimerFormatDay");
        hhFormat = TextManager.GetText("TXT_TimerFormatHour");
        mmFormat = TextManager.GetText("TXT_TimerFormatMinutes");
        ssFormat = TextManager.GetText("TXT_TimerFormatSeconds");
    }


    /// <summary>
    /// duration is in seconds
    /// </summary>
    public  static string FormatDuration(int time, bool signed = false)
    {
        builder.Length = 0;
        BuildTimeFormat(time);

        // The minus sign comes only from the flag, never from time itself.
        if(signed)
        {
            builder.Insert(0, '-');
            return builder.ToString();
        }

        return builder.ToString();
    }
    private  static void BuildTimeFormat(int time)
    {
        
        // At most the two largest units are shown. Example: 3725 gives totalHH 1, totalMM 62 and
        // ss 5, so the hour branch writes one hour and 62 % 60 = 2 minutes and drops the seconds.
        int totalHH = time / DateTimeUtils.SECONDS_PER_HOUR;
        int ss = time % 60;
        int totalMM = time / 60;

        // Days appear only above 24 whole hours; 86400 seconds gives totalHH 24 and is written as
        // 24 hours.
        if (totalHH > 24)
        {
            int hh = 0;
            int dd = Math.DivRem(totalHH, 24, out hh);

            /* XXdays */
            builder.AppendFormat(ddFormat, dd);
            /* XXh */
            if (hh > 0)
            {
                builder.Append(" ");
                builder.AppendFormat(hhFormat, hh);
            }
        }
        else if (totalHH > 0)
        {
            /* Xhrs */
            builder.AppendFormat(hhFormat, totalHH);

            /* X min */
            int mm = totalMM % 60;
            if (mm > 0)
            {
                builder.Append(" ");
                builder.AppendFormat(mmFormat, mm);
            }
        }
        else if (totalMM > 0)
        {
            /* X min */
            builder.AppendFormat(mmFormat, totalMM);

            /* X sec */
            if (ss > 0)
            {
                builder.Append(" ");
                builder.AppendFormat(ssFormat, ss);
            }
        }
        else
        {
            /* X sec */
            builder.AppendFormat(ssFormat, ss);
        }
    }


    public static string FormatTime(int time)
    {
        builder.Length = 0;

        // Zero or negative input skips the split and writes the raw value with the seconds
        // pattern.
        if (time <= 0)
        {
            builder.AppendFormat(ssFormat, time);
            return builder.ToString();
        }

        int rem = 0;
        // Example: 93784 seconds gives totalHH 26 and rem 184; 26 is above 24, so it writes 1 day
        // and 2 hours, and the hour part is written even when it is 0.
        int totalHH = Math.DivRem(time, DateTimeUtils.SECONDS_PER_HOUR, out rem);
        if(totalHH > 24)
        {
            int hh = 0;
            int dd = Math.DivRem(totalHH, 24, out hh);
            /* XXdays */
            builder.AppendFormat(ddFormat, dd);
            builder.Append(" ");
            /* XXh */
            builder.AppendFormat(hhFormat, hh);
            return builder.ToString();
        }

        
        
        int totalMM = Math.DivRem(rem, 60, out rem);
        int ss = rem;
        if (totalHH > 0)
        {
            /* Xhrs */
            builder.AppendFormat(hhFormat, totalHH);

            /* X min */
            if (totalMM > 0)
            {
                builder.Append(" ");
                builder.AppendFormat(mmFormat, totalMM);
            }
            return builder.ToString();
        }

        // Unlike BuildTimeFormat, this branch always appends seconds, so 120 yields 2 minutes and
        // 0 seconds.
        if (totalMM > 0)
        {
            /* X min */
            builder.AppendFormat(mmFormat, totalMM);

            /* X sec */
            builder.Append(" ");
            builder.AppendFormat(ssFormat, ss);
            return builder.ToString();
        }

        /* X sec */
        builder.AppendFormat(ssFormat, ss);
        return builder.ToString();
    }


    public static string FormatFullTime(int time)
    {
        builder.Length = 0;

        if (time <= 0)
        {
            builder.AppendFormat(ssFormat, time);
            return builder.ToString();
        }

        int ss = 0;
        int dd = 0;

        // Chained remainders split every unit: 90061 gives ss 1 and min 1501, then hrs 25 and min
        // 1, then dd 1 and hrs 1. Zero parts are skipped, but seconds are always written.
        int min = Math.DivRem(time, 60, out ss);
        int hrs = Math.DivRem(min, 60, out min);
        dd = Math.DivRem(hrs, 24, out hrs);


        if (dd > 0)
        {
            builder.AppendFormat(ddFormat, dd);
            builder.Append(" ");
        }

        if (hrs > 0)
        {
            builder.AppendFormat(hhFormat, hrs);
            builder.Append(" ");
        }

        if (min > 0)
        {
            builder.AppendFormat(mmFormat, min);
            builder.Append(" ");
        }

        builder.AppendFormat(ssFormat, ss);

        return builder.ToString(); ;
    }

    public static string FormatTimer(float number)
    {
        // Rounds up to two decimals before formatting: 1.231 becomes 123.1, then 124, then 1.24,
        // shown as "1.24"; 3 shows as "3.00".
        return (Mathf.Ceil(number * 100f) / 100f).ToString("#0.00");
    }
} // end class TimerHelper
