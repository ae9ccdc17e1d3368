/*
 * Checks AchievementsManager together with SocialManager and LoadingScreen against the in-memory
 * social, Play Games and PlayerPrefs stubs. Each test fills four achievements, each mapped to the
 * service id "id_" plus its GlobalID. It then sends Awake, and Start when sign-in is wanted, since
 * SocialManager.Start signs in and calls AltStart. The tests cover progress and notification,
 * silence before sign-in, reloading saved progress, syncing the service's record and the reports
 * made on a scene change.
 */
using System.Collections.Generic;
using GooglePlayGames;
using UnityEngine;
using WelbeVel;
using WelbeVel.Menus;
using Xunit;
using static AchievementsManager;

public class AchievementsTests
{
    LoadingScreen loadingScreen = Scene.Make<LoadingScreen>();
    SocialManager social = Scene.Make<SocialManager>();
    AchievementsManager manager = Scene.Make<AchievementsManager>();

    /// <summary>
    /// xUnit makes a new instance for each test, so this constructor clears the static stores that
    /// earlier tests filled.
    /// </summary>
    public AchievementsTests()
    {
        PlayerPrefs.DeleteAll();
        Social.Reset();
        PlayGamesPlatform.Instance.steps.Clear();
        // The order fixes the indexes the asserts read: 0 park, 1 drive, 2 play, 3 win.
        Add(manager, "park", AchievementsType.ParkCar, 5);
        Add(manager, "drive", AchievementsType.DriveDistance, 200);
        Add(manager, "play", AchievementsType.PlayMinutes, 60);
        Add(manager, "win", AchievementsType.Win, 1);
    }

    void Add(AchievementsManager to, string globalID, AchievementsType type, int endPoints)
    {
        to.achievements.Add(new Achievement { GlobalID = globalID, type = type, endPoints = endPoints });
        social.achievementIDs.Add(new SocialManager.AchievementID { GlobalID = globalID, id = "id_" + globalID });
    }

    void WakeAndSignIn()
    {
        // Awake reaches all three components before any Start, so each Singleton instance is set
        // before SocialManager.Start uses AchievementsManager.instance.
        Scene.Send("Awake", loadingScreen, social, manager);
        Scene.Send("Start", loadingScreen, social, manager);
    }

    [Fact]
    public void ProgressAddsClampedPointsNotifiesOnceAndReportsSteps()
    {
        WakeAndSignIn();
        List<Achievement> notified = new List<Achievement>();
        manager.onNotification += notified.Add;

        manager.ProgressAchievement(AchievementsType.ParkCar, 3);
        Assert.Empty(notified);
        // 3 + 9 + 1 gives 13 steps at Play Games, while the asserts expect stored points of 9 and
        // a single notification.
        manager.ProgressAchievement(AchievementsType.ParkCar, 9);
        manager.ProgressAchievement(AchievementsType.ParkCar, 1);

        Assert.Equal(9, manager.achievements[0].points);
        Assert.Equal(new[] { manager.achievements[0] }, notified);
        Assert.Equal(13, PlayGamesPlatform.Instance.steps["id_park"]);
        Assert.Contains("<points>9</points>", PlayerPrefs.GetString("Achievements"));
    }

    [Fact]
    public void BeforeSignInNothingIsReported()
    {
        // Only Awake is sent, so there is no sign-in: the points stay local and neither service
        // hears of them.
        Scene.Send("Awake", loadingScreen, social, manager);

        manager.ProgressAchievement(AchievementsType.ParkCar, 3);
        manager.DrivenDistance = 42;
        loadingScreen.LoadScene("Level2");

        Assert.Equal(3, manager.achievements[0].points);
        Assert.Empty(PlayGamesPlatform.Instance.steps);
        Assert.Empty(Social.achievements);
    }

    [Fact]
    public void NewManagerLoadsSavedProgressElseKeepsInspectorList()
    {
        List<Achievement> inspectorList = manager.achievements;
        WakeAndSignIn();
        Assert.Same(inspectorList, manager.achievements);
        manager.DrivenDistance = 42;
        manager.ProgressAchievement(AchievementsType.ParkCar, 5);

        // The second manager's Awake is expected to take up what the first saved in PlayerPrefs.
        AchievementsManager next = Scene.Make<AchievementsManager>();
        Scene.Send("Awake", next);

        Assert.Equal(5, next.achievements[0].points);
        Assert.True(next.achievements[0].notificationShown);
        Assert.Equal(42, next.DrivenDistance);
    }

    [Fact]
    public void SyncMapsServiceAchievementsSkipsUnmappedOrUnlistedAndCountsRewardsToClaim()
    {
        // The record holds park and win complete, drive at 40, play hidden, one unmapped id and
        // one mapped to a GlobalID the manager doesn't list; the last two are expected to drop
        // out, and since win's reward is already claimed only park counts.
        Social.ReportProgress("id_park", 100, success => { });
        Social.ReportProgress("id_win", 100, success => { });
        Social.ReportProgress("id_drive", 40, success => { });
        Social.achievements["id_play"] = new UnityEngine.SocialPlatforms.Achievement { id = "id_play", hidden = true };
        Social.ReportProgress("unmapped", 100, success => { });
        social.achievementIDs.Add(new SocialManager.AchievementID { GlobalID = "dropped", id = "id_dropped" });
        Social.ReportProgress("id_dropped", 100, success => { });
        manager.achievements[3].rewardClaimed = true;
        Scene.Send("Awake", loadingScreen, social, manager);
        List<string> heard = new List<string>();
        manager.OnAchievementsLoaded += () => heard.Add("loaded");
        manager.onAchievementsToClaim += count => heard.Add("to claim " + count);

        Scene.Send("Start", loadingScreen, social, manager);

        Assert.Equal(new[] { "loaded", "to claim 1" }, heard);
        Assert.Equal(new[] { "park UNLOCKED", "win UNLOCKED", "drive REVEALED", "play HIDDEN" },
            manager.SyncedAchievements.ConvertAll(a => a.myAchievement.GlobalID + " " + a.state));
        Assert.Equal(40, manager.SyncedAchievements[2].percentCompleted);
    }

    [Fact]
    public void SceneChangeReportsDistanceAndMinutesPlayedAsPercent()
    {
        // 150 saved seconds are expected to give 2 whole minutes, and 2 of 60 is 3.3 percent,
        // reported as 3; the distance 40 + 2 = 42 of 200 is 21 percent.
        PlayerPrefs.SetFloat("TotalPlayedTime", 150);
        WakeAndSignIn();
        manager.DrivenDistance = 40;
        manager.DrivenDistance = 2;

        loadingScreen.LoadScene("Level2");
        loadingScreen.LoadScene("Level3");

        Assert.Equal(42, manager.achievements[1].points);
        Assert.Equal(21, Social.achievements["id_drive"].percentCompleted);
        Assert.Equal(2, manager.achievements[2].points);
        Assert.Equal(3, Social.achievements["id_play"].percentCompleted);
    }
}
