/*
 * Immediate-mode GUI pickers that take a DateTime, draw controls and return the value as changed
 * by any click this frame, so callers must store the result and pass it back next frame. PickDate
 * draws a month title with arrow buttons, a weekday header and a six-row grid of day buttons;
 * PickTime shows the time with buttons that step it by a fixed number of minutes. The short
 * overloads supply shared UIUtils styles.
 */
using UnityEngine;
using System;

public class DateTimePicker {

	public static DateTime PickDate(Rect rect, DateTime dateTime)
	{
		return PickDate(rect, dateTime, UIUtils.SegmentedControlStyle, UIUtils.SegmentedControlStyleSelected, UIUtils.ButtonStyle, UIUtils.LabelStyleBlueCentered, UIUtils.BoxStyle);
	}

	public static DateTime PickDate(Rect rect, DateTime dateTime, 
									GUIStyle numbersButtonStyle, GUIStyle numbersButtonStyleSelected, 
									GUIStyle arrowsButtonStyle, GUIStyle titleStyle, GUIStyle backgroundStyle)
	{
		// The rect is split into eight equal rows: the title, the weekday names and six rows of
		// day numbers, across seven columns.
		float titleHeight = rect.height/8f;  //Calendar title that displays year and month
		float cellWidth = rect.width/7f;
		float cellHeight = rect.height/8f;

		Rect titleRect = new Rect(rect.x, rect.y, rect.width, titleHeight);
		Rect leftArrowButton = new Rect(rect.x, rect.y, cellWidth, cellHeight);
		Rect rightArrowButton = new Rect(rect.xMax - cellWidth, rect.y, cellWidth, cellHeight);
		Rect daysNamesRect = new Rect(rect.x, rect.y + cellHeight, rect.width, cellHeight);
		Rect daysNumbersRect = new Rect(rect.x, daysNamesRect.yMax, rect.width, rect.height - daysNamesRect.height - titleRect.height);

		GUI.Box(titleRect, string.Empty, backgroundStyle);

		GUI.Label(titleRect, dateTime.ToString("MMMM yyyy"), titleStyle);

		// Going back lands on the last day of the previous month and going forward on its first
		// day; e.g. 15 January 2020 goes back to 31 December 2019.
		if (GUI.Button(leftArrowButton, "<", arrowsButtonStyle)) {
			int year = dateTime.Year;
			int month = dateTime.Month - 1;
			if (month < 1) {
				year--;
				month = 12;
			}
			int day = DateTime.DaysInMonth(year, month);
			dateTime = new DateTime(year, month, day, dateTime.Hour, dateTime.Minute, dateTime.Second);
		}
		if (GUI.Button(rightArrowButton, ">", arrowsButtonStyle)) {
			int year = dateTime.Year;
			int month = dateTime.Month + 1;
			if (month > 12) {
				year++;
				month = 1;
			}
			int day = 1;
			dateTime = new DateTime(year, month, day, dateTime.Hour, dateTime.Minute, dateTime.Second);
		}

		GUI.Box(new Rect(daysNamesRect.x, daysNamesRect.y, daysNamesRect.width, daysNamesRect.height + daysNumbersRect.height), string.Empty, backgroundStyle);

		for (int i = 0; i < 7; i++) {
			Rect labelRect = new Rect(daysNamesRect.x + i * cellWidth, daysNamesRect.y, cellWidth, cellHeight);
			// Enum.GetNames orders DayOfWeek by value, Sunday first, so column 0 is Sunday,
			// matching the shift computed below.
			GUI.Label(labelRect, Enum.GetNames(typeof(DayOfWeek))[i].Substring(0,3), titleStyle);
		}
		
		int totalDaysInMonth = DateTime.DaysInMonth(dateTime.Year, dateTime.Month);

		DateTime firstMonthDate = new DateTime(dateTime.Year, dateTime.Month, 1);
		// Shift is the first day's column, Sunday being 0; e.g. a month starting on Wednesday has
		// shift 3.
		int shift = (int) firstMonthDate.DayOfWeek;

		for (int row = 0; row < 6; row++) {
			for (int column = 0; column < 7; column++) {
				// With shift 3, row 0 column 3 gives day 1 and column 2 gives day 0, which is
				// skipped. Six rows of seven cells hold the worst case of shift 6 plus 31 days, 37
				// cells.
				int day = row*7 + column + 1 - shift;
				if (day > 0 && day <= totalDaysInMonth) {
					Rect labelRect = new Rect(daysNumbersRect.x + column * cellWidth + UIUtils.dialogMargin/2, daysNumbersRect.y + row * cellHeight + UIUtils.dialogMargin/2, cellWidth - UIUtils.dialogMargin, cellHeight - UIUtils.dialogMargin);
					GUI.DrawTexture(labelRect, Resources.Load("GUI/BreedingGUISkin/ButtonWhite96") as Texture2D);
					// The currently chosen day is drawn with the selected style.
					if (GUI.Button(labelRect, day.ToString(), dateTime.Day != day ? numbersButtonStyle : numbersButtonStyleSelected)) {
						dateTime = new DateTime(dateTime.Year, dateTime.Month, day, dateTime.Hour, dateTime.Minute, dateTime.Second);
					}
				}
			}
		}	

		return dateTime;
	}



	public static DateTime PickTime(Rect rect, DateTime dateTime, int stepMinutes)
	{
		return PickTime(rect, dateTime, stepMinutes, UIUtils.ButtonStyle, UIUtils.LabelStyleBlueCentered, UIUtils.BoxStyle);
	}

	public static DateTime PickTime(Rect rect, DateTime dateTime, int stepMinutes, GUIStyle buttonsStyle, GUIStyle labelStyle, GUIStyle backgroundStyle)
	{
		// Seconds are dropped and minutes rounded down to a multiple of the step; e.g. 10:37 with
		// a 15-minute step becomes 10:30.
		dateTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, (dateTime.Minute/stepMinutes) * stepMinutes, 0);

		float buttonsWidth = rect.width/7f;
		float buttonsHeight = rect.height;
		
		GUI.Box(rect, string.Empty, backgroundStyle);
		// Displayed in 12-hour form with AM or PM.
		GUI.Label(rect, dateTime.ToString("hh:mm tt"), labelStyle);
		
		Rect leftButtonRect = new Rect(rect.x, rect.y, buttonsWidth, buttonsHeight);
		Rect rightButtonRect = new Rect(rect.xMax - buttonsWidth, rect.y, buttonsWidth, buttonsHeight);
		if (GUI.Button(leftButtonRect, "<", buttonsStyle)) {
			int minutes = dateTime.Minute - stepMinutes;
			int hour = dateTime.Hour;
			// Stepping back stays within the same day; e.g. with a 15-minute step 10:00 becomes
			// 9:45, and 0:00 stays at 0:00.
			if (minutes < 0) {
				minutes = 60 - stepMinutes;
				hour--;
				if (hour < 0) {
					hour = 0;
					minutes = 0;
				}
			}
			dateTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, hour, minutes, 0);
		}
		if (GUI.Button(rightButtonRect, ">", buttonsStyle)) {
			int minutes = dateTime.Minute + stepMinutes;
			int hour = dateTime.Hour;
			// Stepping forward also stays within the day; e.g. 10:45 plus 15 becomes 11:00, and
			// 23:45 stays at 23:45.
			if (minutes > 59) {
				minutes = 0;
				hour++;
				if (hour > 23) {
					hour = 23;
					minutes = 60 - stepMinutes;
				}
			}
			dateTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, hour, minutes, 0);
		}

		return dateTime;
	}

}
