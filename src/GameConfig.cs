public static class GameConfig
{
	// Debug mode, disabled purchase and auto-purchase would pass the purchase checks; they stay off.
	public static bool IS_DEBUG_MODE = false;
	public static bool DISABLE_PURCHASE = false;
	public static bool AUTO_PURCHASED = false;

	public static bool IS_ENABLE_STORY = true;
	public static bool IS_ENABLE_MUSIC = true;
}
