/*
 * Provides scheduling helpers: Randomize spreads a job's next run time, and GetRepositoryKey
 * builds the fixed repository job key.
 */
using System;
using TalbeVia.CommonTypes;

namespace TalbeVia.Client.Offline.Sync
{
    public class SchedulerStorage
    {
        public static DateTime Randomize(DateTime nextRun, double minBound, double maxBound)
        {
            Random r = new Random(DateTime.Now.Millisecond);
            DateTime startTime = DateTime.Now;
            double millisecValue = (nextRun - DateTime.Now).TotalMilliseconds;
            // The result is scaled by a random factor between the bounds: for a nextRun 100
            // seconds away with bounds 0.3 to 1, it falls 30 to 100 seconds from now.
            double rand = minBound + (maxBound - minBound) * r.NextDouble();
            return startTime.AddMilliseconds(rand * millisecValue);
        }

        public static ScheduleKey GetRepositoryKey()
        {
            return new ScheduleKey
            {
                EntityID = 0,
                ObjectID1 = 999999999,
                ObjectID2 = 0,
                ObjectID3 = 0,
                ObjectID4 = 1,
                AttributeID = 0,
            };

        }
    }
}
