namespace GravityMatch.GameObjects
{
	public static class ControllerConfig
	{
		public static int[] config = new int[4];
	}
}
