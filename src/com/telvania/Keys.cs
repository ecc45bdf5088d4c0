namespace com.telvania {
	/// <summary>
	/// PlayerPrefs keys that several classes share.
	/// </summary>
	public static class Keys {
		public const string TOTAL_GAME_COUNT = "totalGames";
		public const string ARCADE_GAME_COUNT = "arcadeGames";
		public const string TIME_ATTACK_GAME_COUNT = "taGames";
	}
}
