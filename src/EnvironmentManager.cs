public static class EnvironmentManager
{
	// Set when the background comes from the other player; the game scene then shows randomBackground.
	public static bool forceToLoadBackground;
	public static int randomBackground;

	public static int GenerateBackgrondForMultiplayer()
	{
		randomBackground = UnityEngine.Random.Range(1, 4);
		return randomBackground;
	}
}
