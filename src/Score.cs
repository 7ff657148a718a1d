using System;

/// <summary>
/// A generic score.
///
/// Points can be fractional, Unity's support for floats is not great so an int type is used.
/// </summary>
[Serializable]
public class Score : IComparable {
	/// <summary>
	/// The animal pedigree name.
	/// </summary>
	public string animalName;
	/// <summary>
	/// Amount of time player took to get the score.
	/// </summary>
	public double timeSeconds;
	/// <summary>
	/// Points the player got.
	/// </summary>
	public int points;
	/// <summary>
	/// The date/time the score was stored.
	/// </summary>
	public DateTime dateTime;

	/// <summary>
	/// Takes the same two fields as Equals, so scores that are equal hash the same. The multiply
	/// may overflow, which is unchecked in C#.
	/// </summary>
	public override int GetHashCode() {
		return this.timeSeconds.GetHashCode() * 10000 + this.points.GetHashCode();
	}

	/// <summary>
	/// Equality ignores animalName and dateTime: two runs with the same time and points are equal.
	/// </summary>
	public override bool Equals(object obj) {
		Score otherScore = obj as Score;
		if (otherScore == null) {
			return false;
		}
		return this.timeSeconds == otherScore.timeSeconds &&
		       this.points == otherScore.points;
	}

	/// <summary>
	/// Orders by points alone, ignoring time. Any non-Score, null included, sorts below this one.
	/// </summary>
	public int CompareTo(object obj) {
		Score other = obj as Score;
		if (other == null) {
			return 1;
		}
		return points.CompareTo(other.points);
	}

	public override string ToString() {
		return string.Format("[Score animalName={0} timeSeconds={1} points={2} dateTime={3}]", 
		                     animalName, timeSeconds, points, dateTime);
	}
}

public class ScoreUtils {
	/// <summary>
	/// Loads the best score.
	/// </summary>
	/// <returns>The best score.</returns>
	/// <param name="scoreType">Score type.</param>
	/// <param name="subType">Sub type.</param>
	public static Score LoadBestScore(Type scoreType, string subType) {
		var pathToScore = Paths.PathToBestScore(scoreType, subType);
		return (Score)SerializationUtils.Deserialize(scoreType, pathToScore);
	}

	public static bool SaveBestScore(Score score, string subType) {
		var pathToScore = Paths.PathToBestScore(score.GetType(), subType);
		return SerializationUtils.Serialize(score, pathToScore);
	}

	/// <summary>
	/// True when no best score has been saved for this type and subtype yet.
	/// </summary>
	public static bool IsFirstScore(Score score, string subType) {
		var bestScore = LoadBestScore(score.GetType(), subType);
		return (bestScore == null);
	}

	/// <summary>
	/// Determines if this the best score.
	/// </summary>
	/// <returns><c>true</c> if this the best score; otherwise, <c>false</c>.</returns>
	/// <param name="score">Score.</param>
	/// <param name="subType">Subtype of the score, e.g. course-design name.</param>
	public static bool IsBestScore(Score score, string subType) {
		// With no saved best score this returns false, so a first result has to be caught with
		// IsFirstScore.
		var bestScore = LoadBestScore(score.GetType(), subType);
		if (bestScore == null) {
			return false;
		}
	    // Only strictly higher points count; an equal score is not a new best.
	    return (score.CompareTo(bestScore) > 0);
	}
}
