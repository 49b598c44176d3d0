public class PlayerDataWorthCalculator
{
	private UserManager.User local;

	public PlayerDataWorthCalculator(UserManager.User local)
	{
		this.local = local;
	}

	// How much more the saved game is worth than the local user; positive when the saved one is worth more.
	public int CalculateWorth(object savedGame)
	{
		UserManager.User saved = savedGame as UserManager.User;
		if (saved == null)
			return 0;
		return Worth(saved) - Worth(local);
	}

	private static int Worth(UserManager.User u)
	{
		return u.storyModeProgress * 1000 + u.games_played * 10 + u.currency / 10;
	}
}
