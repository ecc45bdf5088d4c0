public class CommonUtils {
	// A short list: a name that contains any of these, in any case, is refused.
	static readonly string[] PROFANITIES = { "fuck", "shit", "bitch", "cunt", "dick", "piss", "bastard" };

	public static bool IsFreeFromProfanity(string text) {
		string lower = text.ToLowerInvariant();
		foreach (string word in PROFANITIES) {
			if (lower.Contains(word)) {
				return false;
			}
		}
		return true;
	}
}
