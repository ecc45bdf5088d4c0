namespace com.telvania {
	public static class Delegates {
		public delegate void VoidDelegate();
	}
}
