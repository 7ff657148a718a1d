/*
 * Measures play time from wall-clock DateTime values rather than Unity time, subtracting time
 * spent paused. GameController stamps the start and end times and calls Pause and Resume.
 * PlaySeconds and SecondsSinceGameOver read these values to drive the on-screen clock and the
 * delayed game-over menu.
 */
using System;

public class GameTime {
	public DateTime gameStartDateTime = DateTime.MinValue;
	public DateTime gameEndDateTime = DateTime.MinValue;
	public DateTime pauseStartDateTime;
	
	private double previousPausedSeconds = 0;
	
	private bool paused = false;
	
	public GameTime ()
	{
	}
	
	public bool IsPaused {get {return paused;}}
	
	public void Pause()
	{
		pauseStartDateTime = DateTime.Now;
		paused = true;
	}
	
	/// <summary>
	/// Paused time is added only once the start time has been stamped, so a pause that ends before
	/// the game starts is discarded.
	/// </summary>
	public void Resume()
	{
		if (paused)
		{
			paused = false;
			
			if (gameStartDateTime > DateTime.MinValue)
			{
				previousPausedSeconds += DateTime.Now.Subtract(pauseStartDateTime).TotalSeconds;
			}
		}
	}
	
	public double CurrentPauseSeconds
	{
		get
		{
			if (!paused)
			{
				return 0;
			}
			
			return DateTime.Now.Subtract(pauseStartDateTime).TotalSeconds;
		}
	}
	
	public double TotalPausedSeconds
	{
		get
		{
			return CurrentPauseSeconds + previousPausedSeconds;
		}
	}

	/// <summary>
	/// Returns 0 while the start is unset (MinValue) or more than a day old. Once the end is
	/// stamped the value stays at end minus start; before that it runs against the current time.
	/// Example: started 10:00:00, paused 5 s, now 10:01:00 gives 55, shown by PlaySecondsText as
	/// "55.00".
	/// </summary>
	public double PlaySeconds
	{
		get
		{
			DateTime gameStartNextDay = gameStartDateTime.AddDays (1);

			if (gameStartNextDay.CompareTo(DateTime.Now) < 0)
			{
				return 0;
			}

			if (gameEndDateTime.CompareTo(gameStartDateTime) > 0)
			{
				TimeSpan difference = gameEndDateTime.Subtract(gameStartDateTime);
				return difference.TotalSeconds - TotalPausedSeconds;
			}
			
			return DateTime.Now.Subtract(gameStartDateTime).TotalSeconds - TotalPausedSeconds;
		}
	}
	
	public string PlaySecondsText
	{
		get
		{
			return String.Format ("{0:0.00}", PlaySeconds);
		}
	}

	/// <summary>
	/// Returns 0 until the end time is stamped, because an unset end is MinValue, more than a day
	/// in the past.
	/// </summary>
	public double SecondsSinceGameOver
	{
		get
		{
			DateTime gameEndNextDay = gameEndDateTime.AddDays (1);
			
			if (gameEndNextDay.CompareTo(DateTime.Now) < 0)
			{
				return 0;
			}

			return DateTime.Now.Subtract(gameEndDateTime).TotalSeconds;
		}
	}
}
