/*
 * Runs the game's start from its launch object through Login to Lobby. It checks that a first run
 * makes a user with full lives, character 0 and the decoded songs list, and that a second run on
 * the same data folder finds that user again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
	// Runs the start as the example does: launch object, Login scene script, Lobby.
	static List<string> Launch()
	{
		List<string> scenes = new List<string>();
		SceneManager.onSceneLoaded = scene =>
		{
			scenes.Add(scene);
			if (scene == "Login")
			{
				new GameObject("Login").AddComponent<LoginManager>();
			}
		};
		new GameObject("FenbeTecLaunch").AddComponent<FenbeTecLaunch>();
		EngineLoop.RunUntil(() => scenes.Contains("Lobby"));
		SceneManager.onSceneLoaded = null;
		return scenes;
	}

	[Fact]
	public void LaunchLoadsANewUserThenFindsItAgain()
	{
		World.Reset();
		AppConfig.contentUrl = World.Serve(World.Content(2));
		Assert.Equal(new[] { "Login", "Lobby" }, Launch());
		UserManager.User first = UserManager.user;
		Assert.Equal(AppConfig.numMaxLifes, first.lifes);
		Assert.True(UserManager.CheckIfHaveCharacter(0));
		Assert.Equal("Song 2", SongsManager.songs[1].name);

		// Keeping the data folder across the reset makes the second launch read the saved user.
		string data = Application.persistentDataPath;
		World.Reset();
		Application.persistentDataPath = data;
		Launch();
		Assert.Equal(first.name, UserManager.user.name);
	}
}
