namespace com.telvania {
	/// <summary>
	/// The stat that unlocks a ball. The order matters: it indexes BallElement's key table and
	/// MilestoneManager's balls.
	/// </summary>
	public enum StatValue {
		NONE,
		HIGH_SCORE,
		LONGEST_STREAK,
		ARCADE_GAMES,
		TA_LONGEST_STREAK,
		A_LONGEST_STREAK,
		TA_GAMES,
		TOTAL_SCORE
	}
}
