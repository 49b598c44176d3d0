using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LobbyTests
{
	[Fact]
	public void LobbyStartInitializesTheControllersForALoadedUser()
	{
		MenuManager lobby = World.Lobby(u => u.lifes = 3);
		Assert.Same(lobby.lobbyController, LobbyController._main);
		Assert.Equal(UserManager.user.name, lobby.menuUiController.textUserName.text);
		Assert.Equal("3/5", lobby.menuUiController.textLifes.text);
		Assert.Equal(GameManager.GameDifficulies.Easy, GameManager.gameDifficulty);
		Assert.True(lobby.loginButton.interactable);
		Assert.True(lobby.menuUiController.panel_NoAuthenticated.activeSelf);
		Assert.False(lobby.buttonRateMe.activeSelf);
	}
}
