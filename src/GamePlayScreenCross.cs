/*
 * Holds one shared level download transaction in a static field.
 */
using P31RestKit;

public static class GamePlayScreenCross
{
		public static LevelDownloadTransaction Download;
}
