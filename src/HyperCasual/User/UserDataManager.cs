using System;
using UnityEngine;

namespace HyperCasual.User
{
    /// <summary>
    /// What is known about the player's install; the install time is kept in PlayerPrefs.
    /// </summary>
    public class UserDataManager : SettingsObject<UserDataManager>
    {
        private const string InstallDateTimeKey = "InstallDateTime";

        /// <summary>
        /// The first call records the install time when none is stored yet.
        /// </summary>
        public TimeSpan GetTimeSpanFromInstall()
        {
            if (!PlayerPrefs.HasKey(InstallDateTimeKey))
            {
                PlayerPrefs.SetString(InstallDateTimeKey, DateTime.UtcNow.Ticks.ToString());
                PlayerPrefs.Save();
            }

            var installed = new DateTime(long.Parse(PlayerPrefs.GetString(InstallDateTimeKey)), DateTimeKind.Utc);
            return DateTime.UtcNow - installed;
        }
    }
}
