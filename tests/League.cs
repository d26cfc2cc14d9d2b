/*
 * Runs the app's scene against a local SheetServer on a loopback port, serving JSON tables that
 * the constructor writes into a temporary directory, and drives the scene one frame at a time. The
 * constructor starts the server, moves PlayerPrefs into that directory and seeds every table.
 * Start then builds the scene, and Loaded waits until all tables have answered. The other helpers
 * click, press Escape and read texts, pictures and ranking rows through Host. Dispose stops the
 * server, deletes the directory and fails the test if PlayerLoop recorded any error. Parallel
 * tests are off because every fixture sets the static PlayerPrefs.FilePath and builds the one
 * scene.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The app's scene against the service stand-in on a loopback port, over the test's own small
/// tables; a fresh PlayerPrefs file. Any exception a script throws fails the test.
/// </summary>
public sealed class League : IDisposable
{
    /// <summary>
    /// Interlocked.Increment returns the new value, so the first fixture gets port 18101, the next
    /// 18102, and so on.
    /// </summary>
    static int nextPort = 18100;
    readonly string data = Directory.CreateTempSubdirectory("league").FullName;
    readonly SheetServer server;
    readonly string url;
    public readonly StringWriter slack = new StringWriter();

    public League()
    {
        int port = Interlocked.Increment(ref nextPort);
        url = "http://127.0.0.1:" + port + "/";
        // Server threads write their log through a synchronized wrapper, so tests can read slack
        // while the server is still writing to it.
        server = new SheetServer(port, data, TextWriter.Synchronized(slack));
        server.Start();
        // The prefs file sits under the temporary directory, so each fixture starts without saved
        // prefs and Dispose deletes it.
        PlayerPrefs.FilePath = Path.Combine(data, "prefs", "PlayerPrefs.json");
        Table("Songs", new[] { Song("Speed A", "Speed"), Song("Stamina A", "Stamina"), Song("Timing A", "Timing") });
        Table("Score", new[]
        {
            Player("ann", 1, 1, 1, 1, 0.95f, 0.93f, 0.91f, 0.97f, 0.95f, 0.92f, 0.96f),
            Player("bob", 2, 2, 2, 4, 0.94f, 0.90f, -1f, 0.96f, 0.93f, -1f, -1f),
            Player("cid", 3, 3, 3, 2, 0.92f, -1f, -1f, 0.90f, -1f, -1f, 0.94f),
            Player("dan", 4, 4, 4, 3, 0.85f, -1f, -1f, -1f, -1f, -1f, 0.90f),
            Player("eve", 5, 5, 5, 5, -1f, -1f, -1f, -1f, -1f, -1f, -1f),
        });
        Table("Ranking", new[] { Season("ann", 1, 30, 1, 1, 1), Season("bob", 2, 20, 2, 3, 2), Season("cid", 3, 15, 3, 2, 3), Season("dan", 4, 8, 4, 4, 4), Season("eve", 5, 2, 5, 5, 5) });
        // Each picture URI points back at this server, where a file with the same name is written
        // just below.
        Table("Players", new[] { "ann", "bob", "cid", "dan", "eve" }.Select(n => new { name = n, uri = url + n + ".png", since = "2016", location = "Lyon" }));
        foreach (string file in new[] { "ann", "bob", "cid", "dan", "eve", "speed", "stamina", "timing" })
            File.WriteAllBytes(Path.Combine(data, file + ".png"), new byte[] { 137, 80, 78, 71 });
        string[] status = { "Ok", "Nok", "Pending", "Pending" };
        string[] types = { "Speed", "Stamina", "Timing" };
        // Types repeat every 3 rows and statuses every 4, so i = 5 gives Timing, Nok, level 15 and
        // vote 5; the 12 rows hold 3 Ok, 3 Nok and 6 Pending.
        Table("Suggestions", Enumerable.Range(0, 12).Select(i => new Dictionary<string, string>
        {
            ["Player"] = "p" + i, ["Song"] = "Song" + i, ["Pack"] = "Pack", ["Type"] = types[i % 3],
            ["Level"] = (10 + i).ToString(), ["Vote"] = i.ToString(), ["ID"] = "1", ["Status"] = status[i % 4],
        }));
        // The previous month's table is keyed by Month(-1), and TableFile turns its slash into a
        // dash.
        Table(Month(-1), new[]
        {
            Player("cid", 1, 1, 1, 1, 0.9f, -1f, -1f, 0.9f, -1f, -1f, 0.9f),
            Player("ann", 2, 2, 2, 2, 0.8f, -1f, -1f, 0.8f, -1f, -1f, 0.8f),
            Player("bob", 3, 3, 3, 3, 0.7f, -1f, -1f, 0.7f, -1f, -1f, 0.7f),
            Player("dan", 4, 4, 4, 4, 0.6f, -1f, -1f, 0.6f, -1f, -1f, 0.6f),
        });
    }

    /// <summary>
    /// The quoted slash stays literal instead of becoming the culture's date separator.
    /// </summary>
    public static string Month(int offset) => DateTime.Now.AddMonths(offset).ToString("MM'/'yyyy");

    public void Table(string name, object rows) => File.WriteAllText(TableFile(name), JsonSerializer.Serialize(rows));
    /// <summary>
    /// Month names contain '/', which would otherwise read as a directory separator.
    /// </summary>
    public string TableFile(string name) => Path.Combine(data, name.Replace('/', '-') + ".json");

    static object Song(string name, string type) => new { songName = name, songType = type, stepartist = "Sam", pack = "Pack", level = "12", bannerURI = "" };

    public static object Season(string name, int rank, int sum, params int[] history) => new { name, overallRank = rank, sumRank = sum, historyOverallRank = history };

    /// <summary>Scores: Speed 1 to 3, Stamina 1 to 3, Timing.</summary>
    public static object Player(string name, int rank, int sp, int st, int ti, params float[] s) => new
    {
        name, overallRank = rank, speedRank = sp, staminaRank = st, timingRank = ti,
        songScores = s.Select((score, i) => new
        {
            songName = (i < 3 ? "Speed " : i < 6 ? "Stamina " : "Timing ") + "ABC"[i % 3],
            songType = i < 3 ? "Speed" : i < 6 ? "Stamina" : "Timing",
            difficulty = i % 3 + 1,
            songScore = score,
        }),
    };

    public void Start()
    {
        // The second URL is the server's slack path, and one frame runs before the method returns.
        Scene.Build(url, url + "slack");
        Frames(1);
    }

    /// <summary>A new start of the app: PlayerPrefs are read again from their file.</summary>
    public void Restart()
    {
        PlayerPrefs.FilePath = PlayerPrefs.FilePath;
        Start();
        Loaded();
    }

    public void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            PlayerLoop.RunFrame();
    }

    public void Until(Func<bool> done)
    {
        // The loop polls for at most ten seconds. Between frames it sleeps 1 ms so server threads
        // can answer.
        DateTime end = DateTime.Now.AddSeconds(10);
        while (!done() && DateTime.Now < end)
        {
            PlayerLoop.RunFrame();
            Thread.Sleep(1);
        }
        // done() is checked once more, so a timeout fails the assert instead of returning quietly.
        Assert.True(done());
    }

    /// <summary>Every table has answered and the main menu is shown.</summary>
    public void Loaded()
    {
        // Both conditions must hold, and two more frames let the main menu settle.
        Until(() => RetrieveIFC.instance.isAppReady() && !Shown("LoadingMenu"));
        Frames(2);
    }

    /// <summary>Clicks, then lets a menu switch (half a second) end.</summary>
    public void Click(string path, string method, string arg = null)
    {
        Host.Click(path, method, arg);
        Frames(40);
    }

    public void Escape()
    {
        Input.Press(KeyCode.Escape);
        // Escape waits the same 40 frames as Click.
        Frames(40);
    }

    public bool Shown(string path) => Host.Find(path).activeInHierarchy;
    public string Text(string path) => Host.Find(path).GetComponent<Text>().text;
    public string Picture(string path) => Host.Find(path).GetComponent<RawImage>().texture?.name;

    /// <summary>A part of each ranking row shown, in order.</summary>
    public string[] Rows(string part = "Name")
    {
        Transform rows = Host.Find("RankingMenu/Content/Scroll/Rows").transform;
        // Only active children whose names start with "Row" count. A part such as "A/B" walks
        // child A and then its child B. The text is read if there is one; otherwise the RawImage
        // texture's name is used.
        return Host.Children(rows).Where(t => t.gameObject.activeSelf && t.gameObject.name.StartsWith("Row"))
            .Select(t => part.Split('/').Aggregate(t, (child, name) => child.FindChild(name)))
            .Select(t => t.GetComponent<Text>()?.text ?? t.GetComponent<RawImage>().texture?.name).ToArray();
    }

    public void Dispose()
    {
        // The server stops before its directory is deleted. The error check comes last, so cleanup
        // still runs when it fails.
        server.Stop();
        Directory.Delete(data, true);
        Assert.Empty(PlayerLoop.errors);
    }
}
