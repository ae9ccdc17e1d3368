/*
 * Tests for iCloudGameSaving that treat ISN_GameSaves.Instance.games as the cloud store and record
 * the static completion callbacks in heard. xUnit builds a new test class instance for each test,
 * so every test gets a fresh component, an emptied store and new callbacks. Tests that seed the
 * store do so before sending Awake, which loads it. The tests check value round trips, defaults,
 * which side wins on load and on save, a save requested mid-load, and the lines iCloudGetDataBack
 * writes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WelbeVel.iCloud;
using Xunit;

public class iCloudTests
{
    /// <summary>
    /// Not awake until a test sends Awake, so the cloud can be seeded first.
    /// </summary>
    iCloudGameSaving saving = Scene.Make<iCloudGameSaving>();
    List<string> heard = new List<string>();

    public iCloudTests()
    {
        // The store and callbacks are static and shared across tests, so they are reset here; the
        // assembly-wide setting in Scene.cs keeps tests from running at once.
        ISN_GameSaves.Instance.games.Clear();
        iCloudGameSaving.OnLoadedDataCompleted = () => heard.Add("loaded");
        iCloudGameSaving.OnGameSaved = saved => heard.Add("saved " + saved);
    }

    static void PutInCloud(Dictionary<string, byte[]> values)
    {
        // Uses the class's own serializer so the seeded bytes are in the format it reads back.
        ISN_GameSaves.Instance.games["GameSaveData"] = iCloudGameSaving.ObjectToByteArray(values);
    }

    static Dictionary<string, byte[]> Cloud()
    {
        return iCloudGameSaving.ByteArrayToObject<Dictionary<string, byte[]>>(ISN_GameSaves.Instance.games["GameSaveData"]);
    }

    [Fact]
    public void ValuesComeBackAsTheyWereSet()
    {
        Scene.Send("Awake", saving);
        iCloudGameSaving.SetInt("money", 1500);
        // The second write replaces the first, so 1600 is expected.
        iCloudGameSaving.SetInt("money", 1600);
        iCloudGameSaving.SetFloat("volume", 0.75f);
        iCloudGameSaving.SetString("name", "Zoë");
        iCloudGameSaving.SetObject("cars", new List<string> { "mini", "truck" });
        iCloudGameSaving.SetData("raw", new byte[] { 1, 2, 3 });

        Assert.Equal(1600, iCloudGameSaving.GetInt("money", -1));
        Assert.Equal(0.75f, iCloudGameSaving.GetFloat("volume", -1));
        Assert.Equal("Zoë", iCloudGameSaving.GetString("name", null));
        Assert.Equal(new[] { "mini", "truck" }, iCloudGameSaving.GetObject<List<string>>("cars"));
        Assert.Equal(new byte[] { 1, 2, 3 }, iCloudGameSaving.GetByteArray("raw"));
    }

    [Fact]
    public void MissingKeyOrUnreadableDataGivesTheDefault()
    {
        Scene.Send("Awake", saving);
        // One byte is shorter than the four an int or float needs, so those reads must fall back
        // to the default.
        iCloudGameSaving.SetData("short", new byte[] { 1 });

        Assert.Equal(-1, iCloudGameSaving.GetInt("missing", -1));
        Assert.Equal(-1f, iCloudGameSaving.GetFloat("missing", -1));
        Assert.Equal("none", iCloudGameSaving.GetString("missing", "none"));
        Assert.Null(iCloudGameSaving.GetObject("missing"));
        Assert.Null(iCloudGameSaving.GetByteArray("missing"));
        Assert.Equal(-1, iCloudGameSaving.GetInt("short", -1));
        Assert.Equal(-1f, iCloudGameSaving.GetFloat("short", -1));
        Assert.Null(iCloudGameSaving.GetObject("short"));
    }

    [Fact]
    public void LoadTakesTheCloudValuesOverTheLocalOnes()
    {
        PutInCloud(new Dictionary<string, byte[]> { { "money", BitConverter.GetBytes(500) }, { "level", BitConverter.GetBytes(3) } });
        Scene.Send("Awake", saving);
        Assert.Equal(500, iCloudGameSaving.GetInt("money", -1));

        iCloudGameSaving.SetInt("money", 100);
        iCloudGameSaving.SetInt("localOnly", 7);
        // The cloud holds money 500 and local holds 100; after reloading, 500 wins, while
        // localOnly survives because the cloud lacks it. The two "loaded" entries come from Awake
        // and from this call.
        iCloudGameSaving.LoadData();

        Assert.Equal(500, iCloudGameSaving.GetInt("money", -1));
        Assert.Equal(3, iCloudGameSaving.GetInt("level", -1));
        Assert.Equal(7, iCloudGameSaving.GetInt("localOnly", -1));
        Assert.Equal(new[] { "loaded", "loaded" }, heard);
    }

    [Fact]
    public void SavePutsTheLocalValuesOverTheCloudOnesAndClearEmptiesIt()
    {
        PutInCloud(new Dictionary<string, byte[]> { { "money", BitConverter.GetBytes(500) }, { "level", BitConverter.GetBytes(3) } });
        Scene.Send("Awake", saving);
        iCloudGameSaving.SetInt("money", 900);

        // Here local wins: money becomes 900, and level 3 stays because local never set it.
        iCloudGameSaving.SaveData();

        Assert.Equal(900, BitConverter.ToInt32(Cloud()["money"], 0));
        Assert.Equal(3, BitConverter.ToInt32(Cloud()["level"], 0));
        Assert.Equal(new[] { "loaded", "saved True" }, heard);

        iCloudGameSaving.ClearSaveData();
        Assert.Empty(Cloud());
        iCloudGameSaving.SaveData();
        // The store stays empty after a later save, so clearing also dropped the local values.
        Assert.Empty(Cloud());
    }

    [Theory]
    [InlineData("GameSaveData")]
    [InlineData("OtherGame")]
    [InlineData(null)]
    public void SaveAskedForWhileTheCloudIsLoadingIsDoneOnceItHasLoaded(string savedGame)
    {
        // A null argument leaves the store empty, and "OtherGame" is stored under a name the class
        // does not read.
        if (savedGame != null)
            ISN_GameSaves.Instance.games[savedGame] = iCloudGameSaving.ObjectToByteArray(new Dictionary<string, byte[]> { { "money", BitConverter.GetBytes(500) } });
        // Removes itself first so it runs once, then requests a save while the fetch is still
        // being handled.
        Action<GK_FetchResult> saveDuringLoad = null;
        saveDuringLoad = fetched =>
        {
            ISN_GameSaves.ActionSavesFetched -= saveDuringLoad;
            iCloudGameSaving.SetInt("money", 900);
            iCloudGameSaving.SaveData();
        };
        ISN_GameSaves.ActionSavesFetched += saveDuringLoad;

        Scene.Send("Awake", saving);

        Assert.Equal(900, BitConverter.ToInt32(Cloud()["money"], 0));
        Assert.Contains("saved True", heard);
    }

    [Fact]
    public void SaveWorksOnACloudThatHoldsNoSavedGame()
    {
        Scene.Send("Awake", saving);
        iCloudGameSaving.SetInt("money", 900);

        iCloudGameSaving.SaveData();

        Assert.Equal(900, BitConverter.ToInt32(Cloud()["money"], 0));
        // No "loaded" entry is expected, since the store held nothing to load.
        Assert.Equal(new[] { "saved True" }, heard);
    }

    [Fact]
    public void GetDataBackLogsTheFourMergedPairs()
    {
        // Captures console output so the logged lines can be checked.
        StringWriter log = new StringWriter();
        Console.SetOut(log);

        Scene.Send("Start", Scene.Make<iCloudGetDataBack>());

        // Keeps the third and fifth space-separated words of each line, giving for example "test5
        // 1".
        Assert.Equal(new[] { "test hoi", "test1 hoi1", "test5 1", "test4 jezus" },
            Array.ConvertAll(log.ToString().TrimEnd().Split('\n'), line => line.Split(' ')[2] + " " + line.Split(' ')[4]));
    }
}
