/*
 * Date helpers: formatting spans of years or months as readable text, reading a file's
 * modification time in UTC, and describing a date relative to today in whole days.
 */
using UnityEngine;
using System.IO;
using System;

public class DateUtils {

	public static string YMDStringFromMonths(float totalMonths)
	{
		return YMDHStringFromYears(totalMonths / 12f);
	}

	/// <summary>
	/// Uses 365-day years and 30-day months. E.g. 1.5 years gives 547 days: 1 year, 6 months, 2
	/// days and 12 hours, but the text is only "1 years 6 months " because days show only below a
	/// year and hours only below a month. The result keeps a trailing space and is empty for zero.
	/// </summary>
	public static string YMDHStringFromYears(float totalYears)
	{
		//years, months, days, hours
		int totalDays = Mathf.FloorToInt(totalYears * 365f);
		int year = totalDays / 365;
		int month = (totalDays % 365) / 30;
		int days = totalDays - (month * 30) - year * 365;
		int hours = Mathf.FloorToInt((totalYears * 365f - totalDays)*24);
		
		if (hours == 24) {
			days++;
			hours = 0;
		}
		
		if (days == 31) {
			month++;
			days = 0;
		}
		
		if (month == 12) {
			year++;
			month = 0;
		}
		
		string s = string.Empty;
		if (year > 0) {
			s += string.Format("{0} years ", year);
		}
		if (month > 0) {
			s += string.Format("{0} months ", month);
		}
		if (days > 0 && year == 0) {
			s += string.Format("{0} days ", days);
		}
		if (hours > 0 && year == 0 && month == 0) {
			s += string.Format("{0} hours ", hours);
		}

		return s;
	}

	/// <summary>
	/// Returns DateTime.MinValue when the file does not exist, falling back to the creation time
	/// when the write time is the minimum.
	/// </summary>
	public static DateTime GetTimeModifiedUtc(string pathToFile)
	{
		if (!File.Exists(pathToFile))
			return DateTime.MinValue;

		DateTime modified = File.GetLastWriteTimeUtc(pathToFile);
		if (modified == DateTime.MinValue)
			modified = File.GetCreationTimeUtc(pathToFile);

		return modified;
	}

	public static string DaysIntervalFromDateTimeNowString(DateTime datetime)
	{
		DateTime dtnow = DateTime.Now.Date;
		DateTime dttheta = datetime.Date; 
		// Despite the name, this holds the whole-day difference between the two calendar dates, so
		// the time of day is ignored.
		int hours = Mathf.FloorToInt( (float) (dttheta - dtnow).TotalDays);

		string s = string.Empty;
		if (hours == 0) {
			s = "Today";
		}
		else if (hours == 1) {
			s = "Tomorrow";
		}
		else if (hours == -1) {
			s = "Yesterday";
		}
		else if (hours > 0) {
			s = "After " + hours + " days";
		}
		else if (hours < 0) {
			s = Mathf.Abs(hours) + " days ago";
		}
		return s;
	}

}
