using System.Collections.Generic;
using UnityEngine;

namespace WelbeVel
{
    /// <summary>
    /// Signs the player in to the game service and maps the game's achievement ids to the platform's.
    /// </summary>
    public class SocialManager : Singleton<SocialManager>
    {
        [System.Serializable]
        public class AchievementID
        {
            public string GlobalID;
            public string id;
        }

        public List<AchievementID> achievementIDs = new List<AchievementID>();

        private void Start()
        {
            Social.localUser.Authenticate((bool success) =>
            {
                Debug.Log("Sign in: " + success);
                if (success)
                    AchievementsManager.instance.AltStart();
            });
        }

        /// <summary>
        /// The platform's id of the achievement, string.Empty if it has none.
        /// </summary>
        public string GetAchievementID(string globalID)
        {
            AchievementID pair = achievementIDs.Find(p => p.GlobalID == globalID);
            return pair != null ? pair.id : string.Empty;
        }

        /// <summary>
        /// The GlobalID of the platform's achievement, string.Empty if it has none.
        /// </summary>
        public string GetAchievementGlobalID(string id)
        {
            AchievementID pair = achievementIDs.Find(p => p.id == id);
            return pair != null ? pair.GlobalID : string.Empty;
        }
    }
}
