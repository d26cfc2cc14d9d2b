using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum SongOrScore
{
    Songs,
    Score,
    Ranking,
    Players,
    suggestions
}

[Serializable]
public class SongIFC
{
    public string songName;
    public string songType;
    public string stepartist;
    public string pack;
    public string level;
    public string bannerURI;
}

/// <summary>
/// A row of the Suggestions table: the columns VoteMenu.getDictionary writes, all text.
/// </summary>
[Serializable]
public class SuggestionIFC
{
    public string Player;
    public string Song;
    public string Pack;
    public string Type;
    public string Level;
    public string Vote;
    public string Status;
}

[Serializable]
public class TableIFC<T>
{
    public List<T> rows;
}

/// <summary>
/// Holds the league's tables. CloudConnector hands each answer to receiveTable, and each table
/// marks its part ready.
/// </summary>
public class RetrieveIFC : MonoBehaviour
{
    public static RetrieveIFC instance;

    public List<SongIFC> allCurrentSongs = new List<SongIFC>();
    public List<PlayerIFC> currentRanking = new List<PlayerIFC>();
    public List<PlayerIFC> overallRanking = new List<PlayerIFC>();
    public List<PlayerIFC> historicalRanking = new List<PlayerIFC>();
    public List<VoteSong> allVoteSong = new List<VoteSong>();
    // Stays null until the Players table answers.
    [NonSerialized]
    public List<PlayerDescIFC> allPlayerProps;

    public bool isSongMonthReady = false;
    public string currentHistoryLoaded;
    public bool historyRetrieved = false;

    bool[] partReady = new bool[5];

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Score is asked for once Songs has answered, and Ranking once Score has: MainUIManager and
    /// DefiMenu rely on that order.
    /// </summary>
    IEnumerator Start()
    {
        CloudConnector.GetTable("Songs");
        while (!isPartReady(SongOrScore.Songs))
            yield return 0;
        CloudConnector.GetTable("Score");
        while (!isPartReady(SongOrScore.Score))
            yield return 0;
        CloudConnector.GetTable("Ranking");
    }

    public bool isPartReady(SongOrScore part)
    {
        return partReady[(int)part];
    }

    public bool isAppReady()
    {
        return Array.TrueForAll(partReady, c => c);
    }

    public void receiveTable(string tableName, string json)
    {
        SongOrScore part;
        if (!Enum.TryParse(tableName, true, out part))
        {
            // Any other table is a past month, named MM/YYYY.
            historicalRanking = readRows<PlayerIFC>(json);
            currentHistoryLoaded = tableName;
            historyRetrieved = true;
            return;
        }

        switch (part)
        {
            case SongOrScore.Songs:
                allCurrentSongs = readRows<SongIFC>(json);
                isSongMonthReady = allCurrentSongs.Count > 0;
                break;
            case SongOrScore.Score:
                currentRanking = readRows<PlayerIFC>(json);
                break;
            case SongOrScore.Ranking:
                overallRanking = readRows<PlayerIFC>(json);
                break;
            case SongOrScore.Players:
                allPlayerProps = readRows<PlayerDescIFC>(json);
                // The part is ready once every avatar has been tried.
                StartCoroutine(downloadAvatars());
                return;
            case SongOrScore.suggestions:
                allVoteSong = readRows<SuggestionIFC>(json).ConvertAll(toVoteSong);
                break;
        }
        partReady[(int)part] = true;
    }

    List<T> readRows<T>(string json)
    {
        return JsonUtility.FromJson<TableIFC<T>>("{\"rows\":" + json + "}").rows;
    }

    VoteSong toVoteSong(SuggestionIFC row)
    {
        VoteSong vsong = new VoteSong();
        vsong.nameProposition = row.Player;
        vsong.song = row.Song;
        vsong.pack = row.Pack;
        vsong.type = row.Type;
        vsong.level = int.Parse(row.Level);
        vsong.vote = int.Parse(row.Vote);
        vsong.status = row.Status;
        return vsong;
    }

    IEnumerator downloadAvatars()
    {
        foreach (PlayerDescIFC player in allPlayerProps)
        {
            if (string.IsNullOrEmpty(player.uri))
                continue;
            WWW www = new WWW(player.uri);
            yield return www;

            // On a download error the player keeps no avatar.
            if (www.error == null)
            {
                player.avatar = www.texture;
                // Ranking rows already on screen get the photo now.
                foreach (RankingBar bar in MainUIManager.instance.rankingMenu.lineAdded)
                {
                    bar.refreshPhoto();
                }
            }
        }
        partReady[(int)SongOrScore.Players] = true;
    }
}
