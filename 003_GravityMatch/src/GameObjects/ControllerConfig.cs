/*
 * Stores each player slot's control scheme, which Ship cycles through 0–2.
 */
namespace GravityMatch.GameObjects
{
	public static class ControllerConfig
	{
		public static int[] config = new int[Variables.MAX_PLAYERS];
	}
}
