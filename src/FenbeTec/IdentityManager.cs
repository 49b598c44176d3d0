using System;
using UnityEngine;

namespace FenbeTec
{
    /// <summary>
    /// The player's identity: a guest until the platform login succeeds. Keeps the local save and,
    /// when signed in, the platform's saved game.
    /// </summary>
    public class IdentityManager : Singleton<IdentityManager>
    {
        // How much more the saved game is worth than the local one.
        public delegate int CalculateGameValue(object savedGame);
        public CalculateGameValue calculateGameValue;

        public event Action OnGameSaveSuccess;
        public event Action OnGameSaveFail;
        public event Action OnSwitchFail;
        public event Action<object> OnSwitchComplete;

        private PlatformLogin login;
        private object localGame;
        private Type gameType;

        public bool IsGuest { get { return login == null || !login.IsLoggedIn(); } }

        public void SaveGame(object game)
        {
            localGame = game;
            if (!IsGuest && !SavedGamesStore.Write(JsonUtility.ToJson(game)))
            {
                if (OnGameSaveFail != null) OnGameSaveFail();
                return;
            }
            if (OnGameSaveSuccess != null) OnGameSaveSuccess();
        }

        public void SwitchToAuthenticated(Type gameType)
        {
            this.gameType = gameType;
            if (login == null)
            {
                login = gameObject.AddComponent<LocalPlatformLogin>();
                login.OnLogInSuccess += OnLoggedIn;
                login.OnLogInFail += OnLogInFailed;
                login.Initialize();
            }
            login.LogIn();
        }

        private void OnLogInFailed()
        {
            if (OnSwitchFail != null) OnSwitchFail();
        }

        // Completes with the cloud game where it is worth more, else the local save.
        private void OnLoggedIn()
        {
            string json = SavedGamesStore.Read();
            object cloud = json == null ? null : JsonUtility.FromJson(json, gameType);
            object game = cloud != null && calculateGameValue(cloud) > 0 ? cloud : localGame;
            if (OnSwitchComplete != null) OnSwitchComplete(game);
        }

        public void ShowSavedGames()
        {
            string json = SavedGamesStore.Read();
            Debug.Log(json == null ? "No saved games" : "Saved game: " + json);
        }
    }
}
