// Stand-in for Unity's social API (UnityEngine.Social) and the sign-in and achievements service behind it
// (Game Center / Google Play Games), kept in memory: sign-in always succeeds; reported progress is recorded.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface IAchievement
    {
        string id { get; }
        double percentCompleted { get; }
        bool completed { get; }
        bool hidden { get; }
        DateTime lastReportedDate { get; }
    }

    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    /// An achievement as the service records it.
    public class Achievement : IAchievement
    {
        public string id { get; set; }
        public double percentCompleted { get; set; }
        public bool completed { get { return percentCompleted >= 100; } }
        public bool hidden { get; set; }
        public DateTime lastReportedDate { get; set; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        private class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                callback(true);
            }
        }

        public static ILocalUser localUser { get; private set; } = new LocalUser();

        /// The service's record, by achievement id.
        public static readonly Dictionary<string, Achievement> achievements = new Dictionary<string, Achievement>();

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            achievements[achievementID] = new Achievement { id = achievementID, percentCompleted = progress, lastReportedDate = DateTime.Now };
            callback(true);
        }

        public static void LoadAchievements(Action<IAchievement[]> callback)
        {
            callback(achievements.Values.ToArray<IAchievement>());
        }

        /// Signs the player out and forgets the record (for tests, as PlayerPrefs.DeleteAll).
        public static void Reset()
        {
            localUser = new LocalUser();
            achievements.Clear();
        }
    }
}
