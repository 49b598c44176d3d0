/// <summary>
/// One player's round record: user, character model, score, key counts and win.
/// </summary>
[System.Serializable]
public class Player
{
	public UserManager.User user;
	public int characterModel;
	public int score;
	public int keysCorrect;
	public int keysWrong;
	public bool isWinner;
}
