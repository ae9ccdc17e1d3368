// Stand-in for the iOS plug-in's GameKit saved games (ISN_GameSaves, GK_...) and the iCloud server behind them:
// a small working replacement that keeps the saved games in memory.
using System;
using System.Collections.Generic;

public class ISN_GameSaves
{
    public static ISN_GameSaves Instance { get; } = new ISN_GameSaves();

    public static event Action<GK_FetchResult> ActionSavesFetched;
    public static event Action<GK_SaveResult> ActionGameSaved;

    /// The cloud's saved games, by name.
    public readonly Dictionary<string, byte[]> games = new Dictionary<string, byte[]>();

    public void FetchSavedGames()
    {
        GK_FetchResult result = new GK_FetchResult();
        foreach (string name in games.Keys)
            result.SavedGames.Add(new GK_SavedGame { Name = name });
        if (ActionSavesFetched != null)
            ActionSavesFetched(result);
    }

    public void SaveGame(byte[] data, string name)
    {
        games[name] = data;
        if (ActionGameSaved != null)
            ActionGameSaved(new GK_SaveResult { IsSucceeded = true });
    }
}

public class GK_FetchResult
{
    public List<GK_SavedGame> SavedGames = new List<GK_SavedGame>();
}

public class GK_SavedGame
{
    public string Name;
    public byte[] Data;
    public event Action<GK_SaveDataLoaded> ActionDataLoaded;

    public void LoadData()
    {
        Data = ISN_GameSaves.Instance.games[Name];
        if (ActionDataLoaded != null)
            ActionDataLoaded(new GK_SaveDataLoaded { SavedGame = this });
    }
}

public class GK_SaveDataLoaded
{
    public GK_SavedGame SavedGame;
}

public class GK_SaveResult
{
    public bool IsSucceeded;
}
