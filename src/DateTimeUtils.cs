/*
 * Static helpers that format, parse, compare and offset DateTime values. Second counts are taken
 * from a fixed reference date. DateTime.MinValue serves as the unset value: parsing null yields
 * it, validity checks reject it, and as a range end it means no end.
 */
using System;
using System.Globalization;
using UnityEngine;

// Collection of helper functions to manage
// date/time, timespan.

public class DateTimeUtils 
{
	/// <summary>
	/// Month and day are not zero-padded; this is ParseTime's default format.
	/// </summary>
	public const string TimeFormat = "yyyy/M/d HH:mm:ss";  
    // use this because the invariant culure version uses a zero padded hour when using a 24 hour clock
    public const string TimeFormatIT = "d/M/yyyy HH:mm:ss";
	public const string DDMMYYYY = "dd/M/yyyy";
	public const int SECONDS_PER_HOUR = 3600; // 60 * 60
	public const int SECONDS_PER_DAY = 86400; // 60 * 60 * 24
	// ticks (100 ns units) to seconds
	public const float	BIN_TO_SECONDS = 0.0000001f;
	
	public static readonly DateTime MIN_VALUE = DateTime.MinValue;
	private DateTime time;
	/// <summary>
	/// Subtraction ignores DateTimeKind, so times measured against this reference must share its
	/// clock.
	/// </summary>
	private static readonly DateTime RefDate = new DateTime(2001, 1, 1);
	public static string ToUTCString(DateTime time)
	{
		return time.ToString("yyyy-MM-dd;HH:mm:ss");
	}
	
	public static string ToDate(DateTime time)
	{
		return time.ToString(DDMMYYYY);
	}

	public static string ToTimeFormat(DateTime time)
	{
		return time.ToString(TimeFormat);
	}
	
	// get the number of seconds from 2001/01/01 
	public static int ToFiletime(DateTime time)
	{
		return Mathf.CeilToInt((float)(time - RefDate).TotalSeconds);
	}
	
	public static string ToTimeStamp(DateTime time)
	{
		// Ticks returns whole seconds since RefDate, rounded up, not DateTime ticks.
		return Ticks(time).ToString();
	}

    public static long Ticks(DateTime time)
    {
        return (long)Math.Ceiling((time - RefDate).TotalSeconds);
    }

	public static bool LessThan(DateTime t1, DateTime t2)
	{
		return t1 < t2;
	}
	
	public static bool GreaterThan(DateTime t1, DateTime t2)
	{
		return t1 > t2;
	}
	
	public static bool LessThanEqual(DateTime t1, DateTime t2)
	{
		return t1 <= t2;
	}
	
	public static bool GreaterThanEqual(DateTime t1, DateTime t2)
	{
		return t1 >= t2;
	}
	
	public static bool Equals(DateTime t1, DateTime t2)
	{
		return t1 == t2;
	}
	
	public static bool ValidDate(DateTime startTime)
	{
		return startTime > MIN_VALUE;
	}
	
    public static bool ValidRange(DateTime startTime, DateTime endTime)
    {
        // True when either bound is set, so start-only and end-only ranges both pass.
        return startTime > MIN_VALUE || endTime > MIN_VALUE;
    }

    public static bool CheckDateRange(DateTime currentTime, DateTime startTime, DateTime endTime)
    {
        // An unset end means no upper limit, so any time at or after start passes.
        return currentTime >= startTime && (endTime == MIN_VALUE || currentTime <= endTime);
    }

	public static bool CheckInRange(DateTime currentTime, DateTime startTime, DateTime endTime)
	{
		// When both bounds are unset, the check fails instead of matching every time.
		if(ValidRange(startTime, endTime))
		{
			return CheckDateRange(currentTime, startTime, endTime);
		}
		
		return false;
	}
	
	public static float DeltaSeconds(DateTime left, DateTime right)
	{
		return (float)(left - right).TotalSeconds;
	}
	
	public static int CeilDeltaSeconds(DateTime left, DateTime right)
	{
		float sec = (float)(left - right).TotalSeconds;
		return Mathf.CeilToInt(sec);
	}

	/// <summary>
	/// Floor differs from ceiling for fractions: 2.3 s gives 2 here and 3 above, and -2.3 gives -3
	/// here and -2 above.
	/// </summary>
	public static int FloorDeltaSeconds(DateTime left, DateTime right)
	{
		float sec = (float)(left - right).TotalSeconds;
		return Mathf.FloorToInt(sec);
	}	
	
	public static DateTime ParseTime(string time, string format = TimeFormat)
	{
		// Null yields MinValue, and text that does not match the format throws FormatException.
		// The styles read the text as UTC and return a UTC DateTime.
		if(time != null)
			return DateTime.ParseExact(time, format, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
		
		return DateTime.MinValue;
	}
	
	public static DateTime ParseDate(string time, string format = DDMMYYYY)
	{
		return DateTime.ParseExact(time, format, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
    }

	public static DateTime AddDays(DateTime start, float days)
	{
		return start.AddSeconds(days * SECONDS_PER_DAY);
	}

	public static DateTime AddHours(DateTime start, float hours)
	{
		return start.AddSeconds(hours * SECONDS_PER_HOUR);
	}
	
	public static DateTime AddSeconds(DateTime start, float seconds)
	{
		return start.AddSeconds(seconds);
	}

	public static int DeltaDays(DateTime left, DateTime right)
	{
		// Days drops the remainder, so a gap of one day and 23 hours gives 1.
		return (left - right).Days;
	}

	public static string TimeStamp()
	{
		long now = System.DateTime.UtcNow.Ticks;
		// Counts from DateTime's year-one origin, not RefDate, and the float product keeps only
		// about seven significant digits.
		return (BIN_TO_SECONDS*now).ToString();
	}

    // given DateTime normalize it to eliminate the Hours, Minutes, Seconds, Milliseconds components.
    public static DateTime GetDate(DateTime dateTime)
    {
        return dateTime.Date;
    }
}
