using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The ten playable characters, ordered by id: character N is characters[N - 1].
/// </summary>
public class CharactersManager : MonoBehaviour
{
    [Serializable]
    public class Character
    {
        public string name;
        public int gamesPlayed;
        public int gamesWin;
    }

    public List<Character> characters;

    public void Initialize()
    {
        // The user data keeps no per-character stats, so they start at 0.
        characters = new List<Character>();
        for (int id = 1; id <= 10; id++)
        {
            characters.Add(new Character { name = LanguageManager.GetString("character_" + id) });
        }
    }
}
