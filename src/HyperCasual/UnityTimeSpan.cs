/*
 * Holds a duration as one serialized double of seconds so Unity can store it. The factories turn
 * hours, or a 365-day year, into seconds, and ToTimeSpan turns them back.
 */
using System;
using UnityEngine;

namespace HyperCasual
{
    /// <summary>
    /// A time span that Unity can serialize, kept as seconds.
    /// </summary>
    [Serializable]
    public class UnityTimeSpan
    {
        [SerializeField] private double totalSeconds;

        /// <summary>
        /// Each read builds a new instance of 365 × 86400 = 31,536,000 seconds, with no leap day.
        /// </summary>
        public static UnityTimeSpan OneYear => CreateFromTotalSeconds(TimeSpan.FromDays(365).TotalSeconds);

        public static UnityTimeSpan CreateFromTotalSeconds(double seconds)
        {
            return new UnityTimeSpan { totalSeconds = seconds };
        }

        public static UnityTimeSpan CreateFromTotalHours(double hours)
        {
            return CreateFromTotalSeconds(TimeSpan.FromHours(hours).TotalSeconds);
        }

        public TimeSpan ToTimeSpan()
        {
            return TimeSpan.FromSeconds(totalSeconds);
        }

        public double ToTotalSeconds()
        {
            return totalSeconds;
        }

        public override string ToString()
        {
            return ToTimeSpan().ToString();
        }
    }
}
