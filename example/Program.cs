// The start: plays the engine's part. It makes the launch object (FenbeTecLaunch), steps frames as the
// engine would, builds the Login scene's script when Login loads, and stops at the Lobby, whose UI is
// scene content. Usage: dotnet run --project example [-- <song content URL>]
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Program
{
	static int Main(string[] args)
	{
		if (args.Length > 0)
		{
			AppConfig.contentUrl = args[0];
		}
		bool inLobby = false;
		SceneManager.onSceneLoaded = scene =>
		{
			Console.WriteLine("Scene: " + scene);
			if (scene == "Login")
			{
				new GameObject("Login").AddComponent<LoginManager>();
			}
			inLobby = scene == "Lobby";
		};
		new GameObject("FenbeTecLaunch").AddComponent<FenbeTecLaunch>();
		EngineLoop.RunUntil(() => inLobby, 3000);
		if (!inLobby)
		{
			return 1;
		}
		UserManager.User user = UserManager.user;
		Console.WriteLine("User: " + user.name + ", lives " + user.lifes + "/" + AppConfig.numMaxLifes + ", currency " + user.currency);
		Console.WriteLine("Songs: " + SongsManager.songs.Count);
		return 0;
	}
}
