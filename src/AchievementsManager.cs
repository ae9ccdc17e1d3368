/*
 * Tracks local achievement progress, keeps it in PlayerPrefs and mirrors it to the platform's
 * social achievements. Game code calls ProgressAchievement with a type and a point count. Each
 * matching entry adds clamped points, raises onNotification once when its range is full, and
 * reports progress through HandleAchievement; then everything is saved. Awake loads saved state
 * and hooks scene changes, which push the running distance and play-time totals. AltStart then
 * fetches platform achievements, and OnAchievements pairs them with local entries by GlobalID to
 * count rewards not yet claimed.
 */
using UnityEngine;
using System.Collections.Generic;
using WelbeVel.Serialize;
using WelbeVel.Menus;
using WelbeVel;
using System;

public class AchievementsManager : Singleton<AchievementsManager>
{
    public enum AchievementState
    {
        HIDDEN,
        REVEALED,
        UNLOCKED
    }

    public enum AchievementsType
    {
        none,
        ParkCar,
        SwitchGear,
        TakeDamage,
        RewindTime,
        CompleteLevel,
        DriveDistance,
        PlayMinutes,
        BuyACar,
        BuyIAP,
        Lose,
        Win,
        ChangeSettings,
        ClaimAchievement,
        FacebookShare
    }

    [System.Serializable]
    public class Achievement
    {
        public string GlobalID;
        public AchievementsType type;

        public string name;
        public string description;
        public int reward;

        /// <summary>
        /// The range is set here: points counts from 0 toward endPoints minus startPoints. A value
        /// passed to ProgressAchievement that is below startPoints is kept locally but not
        /// reported.
        /// </summary>
        public int startPoints;
        public int endPoints;

        public bool Completed = false;

        public bool rewardClaimed = false;

        public int points = 0;

        /// <summary>
        /// Set once the range is full, so onNotification fires only one time for the entry; the
        /// flag is saved with the entry.
        /// </summary>
        public bool notificationShown = false;
    }


    [System.Serializable]
    public class SocialAchievement
    {
        public string id = string.Empty;
        public AchievementState state;

        public double percentCompleted;

        public DateTime lastReportedDate;

        public AchievementsManager.Achievement myAchievement;
    }


    public List<Achievement> achievements = new List<Achievement>();
    public List<SocialAchievement> SyncedAchievements;
    public System.Action<Achievement> onNotification;

    public System.Action<int> onAchievementsToClaim;

    public System.Action OnAchievementsLoaded;

    private int _achievementsToClaim = 0;
    /// <summary>
    /// Setting this property raises onAchievementsToClaim with the new value. OnAchievements writes
    /// the backing field directly and raises the callback once at the end.
    /// </summary>
    public int achievementsToClaim
    {
        get
        {
            return _achievementsToClaim;
        }
        set
        {
			_achievementsToClaim = value;
            if (onAchievementsToClaim != null)
                onAchievementsToClaim(value);
        }
    }

    public float DrivenDistance{
        get{
            return totalDistance;
        }
        // Assigning adds the value to the running total instead of replacing it, so callers pass
        // the distance covered since their last update.
        set{
            totalDistance += value;
        }
    }

    private float totalTime;
    private float startTime;
    private float totalDistance;
    public int failToConnectMenu;

    private void ShowMessage(string message)
    {
        MessageMenu menu = MenuManager.instance.OpenMenu(failToConnectMenu, false, true).menu.GetComponent<MessageMenu>();
        menu.message = message;
    }

    protected override void Awake()
    {
        base.Awake();
        Load();
        LoadingScreen.instance.onSceneChanged += OnSceneChanged;
        startTime = Time.time;
    }


    public void AltStart()
	{
        // Only entries of type none match here, so no other progress changes, and the call ends in
        // a Save.
        ProgressAchievement(AchievementsType.none, 0);

        GetSocialAchievements();
    }

    public void GetSocialAchievements()
    {
        UnityEngine.Social.LoadAchievements(OnAchievements);
    }

    private void OnAchievements(UnityEngine.SocialPlatforms.IAchievement[] Iachievements)
    {
        // The synced list is emptied first. A null or empty result leaves it empty and returns
        // without resetting the claim count or raising either callback.
        if (SyncedAchievements == null)
        {
            SyncedAchievements = new List<SocialAchievement>();
        }
        else
            SyncedAchievements.Clear();

        if (Iachievements == null)
            return;

        if (Iachievements.Length == 0)
            return;

        _achievementsToClaim = 0;

        Debug.Log("Got " + Iachievements.Length + " achievement instances");
        for (int i = 0; i < Iachievements.Length; i++)
        {
            AchievementsManager.SocialAchievement socialAchievement = new AchievementsManager.SocialAchievement();
            socialAchievement.id = Iachievements[i].id;
            socialAchievement.percentCompleted = Iachievements[i].percentCompleted;

            socialAchievement.lastReportedDate = Iachievements[i].lastReportedDate;
            string GlobalID = SocialManager.instance.GetAchievementGlobalID(socialAchievement.id);
            if (GlobalID == string.Empty)
                continue;
            socialAchievement.myAchievement = achievements.Find(item =>
                        {
                            return item.GlobalID == GlobalID;
                        });
            if (socialAchievement.myAchievement == null)
                continue;

            // A completed platform achievement adds to the count only when its local reward is
            // still unclaimed. The hidden flag is checked only for achievements that are not
            // completed.
            if (Iachievements[i].completed)
            {
                socialAchievement.state = AchievementState.UNLOCKED;
                if (!socialAchievement.myAchievement.rewardClaimed)
                    _achievementsToClaim++;
            }
            else if (Iachievements[i].hidden)
            {
                socialAchievement.state = AchievementState.HIDDEN;
            }
            else
            {
                socialAchievement.state = AchievementState.REVEALED;
            }
			SyncedAchievements.Add( socialAchievement );
        }

        if (OnAchievementsLoaded != null)
        {
            OnAchievementsLoaded();
        }

        if (onAchievementsToClaim != null)
        {
            onAchievementsToClaim(_achievementsToClaim);
        }
    }


    public virtual void ProgressAchievement(AchievementsType type, int points, bool reset = false)
    {
        foreach (Achievement achievement in achievements)
        {
            if (achievement.type == type)
            {
                if (reset)
                {
                    achievement.points = 0;
                }

                // Each call adds at most the width of the range: with startPoints 10 and endPoints
                // 110, a call with 250 points adds 100.
                achievement.points += Mathf.Clamp(points, 0, achievement.endPoints - achievement.startPoints);
                // The report uses the raw value minus startPoints, not the clamped one. With
                // reset, startPoints 10, endPoints 110 and 50 points, points becomes 50 and 40 is
                // sent.
                if (points >= achievement.startPoints)
                {
                    HandleAchievement(achievement, points - achievement.startPoints, reset);
                }

                if (achievement.points >= (achievement.endPoints - achievement.startPoints) && !achievement.notificationShown)
                {

                    achievement.notificationShown = true;
                    if (onNotification != null)
                    {
                        onNotification(achievement);
                    }
                }

            }
        }

        Save();
    }

    private void HandleAchievement(Achievement achievement, int points, bool overwrite = false)
    {
        if (!UnityEngine.Social.localUser.authenticated)
        {
            return;
        }
		Debug.Log( SocialManager.instance.GetAchievementID( achievement.GlobalID ) + ". overwrite :" + overwrite );
        if (overwrite)
        {
            // Progress becomes a truncated percentage of the range. With a range of 100, 40 points
            // reports 40; with a range of 300, 100 points reports 33.
            float onePercent = (100.0f / (achievement.endPoints - achievement.startPoints));
            UnityEngine.Social.ReportProgress(SocialManager.instance.GetAchievementID( achievement.GlobalID ), (int)(points * onePercent), (bool success) =>
                {
                    if (!success)
                    {
                        Debug.Log("overwrite Achievement was" + success);
                    }
                }

            );
        }
        else if (!overwrite)
        {
            GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement(SocialManager.instance.GetAchievementID( achievement.GlobalID ), points, (bool success) => {
                if (!success)
                {
                    Debug.Log("incremental Achievement was" + success);
                }
            });
        }
    }

    private void OnSceneChanged(string sceneName)
    {
        Debug.Log(sceneName + ": is loaded");
        // Passing reset makes the stored points equal the current total instead of adding to it.
        ProgressAchievement(AchievementsType.DriveDistance, (int)totalDistance, true);

        float currentTime = Time.time;
        totalTime += (currentTime - startTime);
        startTime = currentTime;
        // Time since the last scene change is added before minutes are taken. The seconds are cut
        // to a whole number and divided by 60, so 150 seconds gives 2 minutes.
        int playedMinutes = (int)totalTime / 60;
        ProgressAchievement(AchievementsType.PlayMinutes, playedMinutes, true);


        Save();
        Debug.LogWarning("Total time : " + totalTime);
    }

    public virtual void Save()
    {
        PlayerPrefs.SetString("Achievements", SerializeToString.XmlSerializeToString<List<Achievement>>(achievements));
        PlayerPrefs.SetFloat("TotalDistanceDriven", totalDistance);
        PlayerPrefs.SetFloat("TotalPlayedTime", totalTime);
    }

    public virtual void Load()
    {
        // If the stored string does not yield a list, the list already assigned on the component
        // is kept, and a new empty list is used when that is null too.
        achievements = SerializeToString.XmlDeserializeFromString<List<Achievement>>(PlayerPrefs.GetString("Achievements")) ?? achievements ?? new List<Achievement>();
        totalDistance = PlayerPrefs.GetFloat("TotalDistanceDriven", 0);
        totalTime = PlayerPrefs.GetFloat("TotalPlayedTime", 0);
    }
}
