/*
 * Keeps the player's data in memory as user and on disk as user.json in local storage. LoadUser
 * must run before anything reads user. The add, spend and unlock methods only change memory, so
 * callers follow them with SaveUserLocalData, which also passes the user to IdentityManager for
 * the platform save.
 */
using System;
using System.IO;
using UnityEngine;

public static class UserManager
{
	[Serializable]
	public class User
	{
		public string name = "";
		public int games_played;
		public int games_win;
		public int characterSelectedId;
		public int storyModeProgress;
		public int lifes;
		public string nextLifeTime = "";
		public string nextDailyReward = "";
		public string life24HoursExpireTime = "";
		/// <summary>
		/// Indexed by power-up id in AddPowerUp, so ids run from 0 to 2 for a new user.
		/// </summary>
		public int[] powerUps = new int[3];
		public int tutorialWasPlayed;
		public int currency;
		// Owned characters, 0-based: character 1 is index 0.
		public bool[] characters = new bool[10];
	}

	public static User user;
	public static bool isInitialized;

	private static string UserPath()
	{
		return LocalStorage.GetLocalPath() + "user.json";
	}

	// Reads the saved user, or makes and saves a new one.
	public static void LoadUser()
	{
		if (File.Exists(UserPath()))
		{
			user = JsonUtility.FromJson<User>(File.ReadAllText(UserPath()));
		}
		else
		{
			user = new User();
			// A new user starts with full lives and owns character 1.
			user.lifes = AppConfig.numMaxLifes;
			user.characters[0] = true;
			user.name = GetRandomPlayerName();
			SaveUserLocalData();
		}
		isInitialized = true;
	}

	// Writes user.json, then saves through IdentityManager, which raises OnGameSaveSuccess or OnGameSaveFail.
	public static void SaveUserLocalData()
	{
		File.WriteAllText(UserPath(), JsonUtility.ToJson(user));
		FenbeTec.IdentityManager.Instance.SaveGame(user);
	}

	public static void SetUserFromSavedGame(User savedUser)
	{
		user = savedUser;
		SaveUserLocalData();
	}

	public static void AddCurrency(int amount)
	{
		user.currency += amount;
	}

	public static bool CheckEnoughtCurrency(int amount)
	{
		return user.currency >= amount;
	}

	public static bool SpendCurrency(int amount)
	{
		// Too little currency leaves it unchanged and returns false.
		if (!CheckEnoughtCurrency(amount))
			return false;
		user.currency -= amount;
		return true;
	}

	public static void AddLife(int amount)
	{
		// Capped at numMaxLifes: 4 lives plus 2 gives 5, not 6.
		user.lifes = Mathf.Min(user.lifes + amount, AppConfig.numMaxLifes);
	}

	public static void AddPowerUp(int id)
	{
		user.powerUps[id]++;
	}

	public static bool CheckIfHaveCharacter(int index)
	{
		return user.characters[index];
	}

	public static void UnlockCharacter(int index)
	{
		user.characters[index] = true;
	}

	public static void SaveUserName(string name)
	{
		user.name = name;
		SaveUserLocalData();
	}

	public static string GetRandomPlayerName()
	{
		// Range's upper bound is exclusive for ints, so names run from Player1000 to Player9999.
		return "Player" + UnityEngine.Random.Range(1000, 10000);
	}
}
