namespace com.telvania {
	/// <summary>
	/// Dialog button ids, as DialogView.ButtonType numbers them: the second action and the one that
	/// closes.
	/// </summary>
	public static class VIEW_ID {
		public const int SECONDARY = 1;
		public const int CLOSE = -1;
	}
}
