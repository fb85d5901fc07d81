// Stand-in for Ultimate Mobile's game service (UM_GameServiceManager, leaderboards): a local sign-in that keeps submitted scores.
using System;
using System.Collections.Generic;
using SA.Common.Pattern;
using UnityEngine;

public enum UM_TimeSpan { ALL_TIME }

public enum UM_CollectionType { GLOBAL }

public class UM_PlayerTemplate
{
    public string PlayerId;
    public string Name;

    public UM_PlayerTemplate(string playerId, string name)
    {
        PlayerId = playerId;
        Name = name;
    }
}

public class UM_Score
{
    public UM_PlayerTemplate Player;
    public long LongScore;
    public int Rank;
}

public class UM_Leaderboard
{
    public string Id;
    private readonly List<UM_Score> scores;

    public UM_Leaderboard(string id, List<UM_Score> scores)
    {
        Id = id;
        this.scores = scores;
    }

    /// <summary>
    /// The time span and collection are ignored here, while the real leaderboard returns the scores
    /// loaded for that pair.
    /// </summary>
    public List<UM_Score> GetScoresList(UM_TimeSpan timeSpan, UM_CollectionType collection)
    {
        return new List<UM_Score>(scores);
    }
}

public class UM_LeaderboardResult
{
    public bool IsSucceeded;
    public UM_Leaderboard Leaderboard;
}

public class UM_GameServiceManager : Singleton<UM_GameServiceManager>
{
    public static event Action<UM_LeaderboardResult> ActionScoresListLoaded;

    static UM_GameServiceManager() { PlayerLoop.OnReset += () => ActionScoresListLoaded = null; }

    // Signed-in player; a test may set it before Connect, otherwise Connect makes one from the device id.
    public UM_PlayerTemplate player;
    // A test may clear it to play signed out.
    public bool IsConnected { get; set; }
    [NonSerialized] public readonly List<string> ShownLeaderboards = new List<string>();
    // Best score per player, per leaderboard id.
    [NonSerialized] private readonly Dictionary<string, Dictionary<string, UM_Score>> boards = new Dictionary<string, Dictionary<string, UM_Score>>();

    public void Connect()
    {
        if (player == null)
        {
            player = new UM_PlayerTemplate("p" + SystemInfo.deviceUniqueIdentifier, "Player");
        }
        IsConnected = true;
        Singleton<GooglePlayConnection>.Instance.Connect();
    }

    public void SubmitScore(string leaderboardId, long score)
    {
        if (!IsConnected)
        {
            return;
        }
        if (!boards.TryGetValue(leaderboardId, out var board))
        {
            boards[leaderboardId] = board = new Dictionary<string, UM_Score>();
        }
        if (!board.TryGetValue(player.PlayerId, out var kept) || kept.LongScore < score)
        {
            board[player.PlayerId] = new UM_Score { Player = player, LongScore = score };
        }
    }

    public void LoadTopScores(string leaderboardId, int maxResults, UM_TimeSpan timeSpan, UM_CollectionType collection)
    {
        var list = new List<UM_Score>();
        if (IsConnected && boards.TryGetValue(leaderboardId, out var board))
        {
            list.AddRange(board.Values);
        }
        list.Sort((a, b) => b.LongScore.CompareTo(a.LongScore));
        if (list.Count > maxResults)
        {
            list.RemoveRange(maxResults, list.Count - maxResults);
        }
        for (int i = 0; i < list.Count; i++)
        {
            list[i].Rank = i + 1;
        }
        ActionScoresListLoaded?.Invoke(new UM_LeaderboardResult { IsSucceeded = IsConnected, Leaderboard = new UM_Leaderboard(leaderboardId, list) });
    }

    /// <summary>
    /// No leaderboard screen opens and the id is only recorded, while the real call shows the
    /// platform's native leaderboard UI.
    /// </summary>
    public void ShowLeaderBoardUI(string leaderboardId)
    {
        ShownLeaderboards.Add(leaderboardId);
    }
}
