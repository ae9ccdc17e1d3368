// Stand-in for Google Play Games (GooglePlayGames.PlayGamesPlatform), the achievements service, kept in memory.
using System;
using System.Collections.Generic;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        /// The steps the service holds, by achievement id.
        public readonly Dictionary<string, int> steps = new Dictionary<string, int>();

        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            this.steps.TryGetValue(achievementID, out int total);
            this.steps[achievementID] = total + steps;
            callback(true);
        }
    }
}
