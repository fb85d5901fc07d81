// Stand-in for Stan's Assets' Google Play services (connection and saved games): snapshots are kept in a local file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using SA.Common.Pattern;
using UnityEngine;

public enum GPConnectionState { STATE_DISCONNECTED, STATE_CONNECTED }

public class GooglePlayConnection : Singleton<GooglePlayConnection>
{
    private GPConnectionState state = GPConnectionState.STATE_DISCONNECTED;

    public static GPConnectionState State
    {
        get
        {
            var connection = FindObjectOfType<GooglePlayConnection>();
            return connection != null ? connection.state : GPConnectionState.STATE_DISCONNECTED;
        }
    }

    /// <summary>
    /// Connects at once with no sign-in step, while the real call signs the player in to Google
    /// Play Games asynchronously.
    /// </summary>
    public void Connect()
    {
        state = GPConnectionState.STATE_CONNECTED;
    }
}

public class GP_SnapshotMeta
{
    public string Title;
    public string Description;
    public long LastModifiedTimestamp;
}

public class GP_Snapshot
{
    public GP_SnapshotMeta meta = new GP_SnapshotMeta();
    public string stringData;
}

public class GP_SpanshotLoadResult
{
    public bool IsSucceeded;
    public string Message;
    public GP_Snapshot Snapshot;
}

public class GP_SnapshotConflict
{
    public GP_Snapshot Snapshot;
    public GP_Snapshot ConflictingSnapshot;

    /// <summary>
    /// Does nothing in this stub, while the real call hands the chosen snapshot to Google Play
    /// Games to settle the conflict.
    /// </summary>
    public void Resolve(GP_Snapshot snapshot)
    {
    }
}

public class GooglePlaySavedGamesManager : Singleton<GooglePlaySavedGamesManager>
{
    public static event Action ActionNewGameSaveRequest;
    public static event Action ActionGameSaveUIClosed;
    public static event Action<GP_SpanshotLoadResult> ActionGameSaveLoaded;
    public static event Action<GP_SpanshotLoadResult> ActionGameSaveResult;

    static GooglePlaySavedGamesManager()
    {
        PlayerLoop.OnReset += () =>
        {
            ActionNewGameSaveRequest = null;
            ActionGameSaveUIClosed = null;
            ActionGameSaveLoaded = null;
            ActionGameSaveResult = null;
        };
    }

    private static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true };

    public static string FilePath { get { return Path.Combine(Application.persistentDataPath, "gp_snapshots.json"); } }

    // Every kept snapshot, read from the file.
    public static List<GP_Snapshot> Snapshots
    {
        get { return File.Exists(FilePath) ? JsonSerializer.Deserialize<List<GP_Snapshot>>(File.ReadAllText(FilePath), json) : new List<GP_Snapshot>(); }
    }

    internal static void Keep(GP_Snapshot snapshot)
    {
        var all = Snapshots;
        all.RemoveAll(s => s.meta.Title == snapshot.meta.Title);
        all.Add(snapshot);
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
        File.WriteAllText(FilePath, JsonSerializer.Serialize(all, json));
    }

    /// <summary>
    /// The cover image and played time are dropped here, while Google Play stores both in the
    /// snapshot's metadata.
    /// </summary>
    public void CreateNewSnapshot(string name, string description, Texture2D coverImage, string spanshotData, long playedTime)
    {
        var result = new GP_SpanshotLoadResult();
        if (GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED)
        {
            var snapshot = new GP_Snapshot { stringData = spanshotData };
            snapshot.meta.Title = name;
            snapshot.meta.Description = description;
            snapshot.meta.LastModifiedTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            Keep(snapshot);
            result.IsSucceeded = true;
            result.Message = "Saved";
            result.Snapshot = snapshot;
        }
        else
        {
            result.Message = "Not connected";
        }
        ActionGameSaveResult?.Invoke(result);
    }

    // The picker is not shown: the newest kept snapshot is chosen and loaded.
    public void ShowSavedGamesUI(string title, int maxNumberOfSavedGamesToShow, bool allowAddButton, bool allowDelete)
    {
        var result = new GP_SpanshotLoadResult();
        if (GooglePlayConnection.State != GPConnectionState.STATE_CONNECTED)
        {
            result.Message = "Not connected";
        }
        else
        {
            foreach (var s in Snapshots)
            {
                if (result.Snapshot == null || s.meta.LastModifiedTimestamp >= result.Snapshot.meta.LastModifiedTimestamp)
                {
                    result.Snapshot = s;
                }
            }
            result.IsSucceeded = result.Snapshot != null;
            result.Message = result.IsSucceeded ? "Loaded" : "No saved game";
        }
        ActionGameSaveLoaded?.Invoke(result);
    }
}
