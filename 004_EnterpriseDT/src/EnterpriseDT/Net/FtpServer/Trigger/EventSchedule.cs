/*
 * Turns a schedule string into readable text and into upcoming event times. A schedule starts
 * either with "cron", followed by a crontab expression for the crontab descriptor and parser, or
 * with "timestamps:", followed by a comma-separated list of local times in yyyy-MM-ddTHH:mm:ss
 * form. GetDescription and GetFutureEvents both choose their branch by this prefix, and both use
 * ParseSpecificTimesString for timestamps. Any other prefix gives null or an empty array.
 */
using System;
using System.Collections.Generic;
using EnterpriseDT.Net.FtpServer.Utility.Crontab.Descriptor;
using EnterpriseDT.Net.FtpServer.Utility.Crontab.Parser;

#region Using Directives

using System.Globalization;
using System.Runtime.CompilerServices;
using EnterpriseDT.Util;

#endregion

namespace EnterpriseDT.Net.FtpServer.Trigger
{
    public class EventSchedule
    {
        /// <summary>
        /// Fills times from a "timestamps:" schedule and returns true. Any other prefix returns
        /// false before the list is touched. A non-blank entry that does not match the format makes
        /// ParseExact throw FormatException, and times then holds only the entries parsed before
        /// it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ParseSpecificTimesString(string schedule, ref List<DateTime> times)
        {
            if (schedule.StartsWith("timestamps:").Equals(false))
            {
                return false;
            }
            // Drops the 11 characters of "timestamps:" and the blanks around the remaining list.
            schedule = schedule.Substring("timestamps".Length + 1).Trim();
            times.Clear();
            foreach (string ts in CommaSeparatedList.FromString(schedule))
            {
                // Blank entries are skipped rather than parsed.
                if (ts.Trim().Equals("").Equals(false))
                {
                    String format = "yyyy-MM-ddTHH:mm:ss";
                    DateTime dt = DateTime.ParseExact(ts, format, null, DateTimeStyles.AssumeLocal);
                    times.Add(dt);
                }
            }
            return true;
        }
        
        /// <summary>
        /// Returns null for a null or empty schedule, or for an unknown prefix.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetDescription(string schedule)
        {
            if (string.IsNullOrEmpty(schedule))
            {
                return null;
            }

            string pattern = schedule;
            if (pattern.StartsWith("cron"))
            {
                // Skips "cron" and the one separator character after it, then trims the rest.
                pattern = pattern.Substring("cron".Length + 1).Trim();
 
                var options = new EnterpriseDT.Net.FtpServer.Utility.Crontab.Descriptor.Options();
                // use a 24 hour clock
                options.Use24HourTimeFormat = true;

                return ExpressionDescriptor.GetDescription(pattern, options);
            }
            else if (pattern.StartsWith("timestamps"))
            {    
                List<DateTime> times = new List<DateTime>();
                ParseSpecificTimesString(pattern, ref times);
                // Lists the times in ascending order, joined by ", ", each written with a space in
                // place of the T.
                return CommaSeparatedList.ToString<DateTime>(times, ", ", CommaSeparatedList.SortOrder.Ascending, delegate(DateTime dt)
                {
                    return dt.ToString("yyyy-MM-dd HH:mm:ss");
                });
            }

            return null;
        }

        /// <summary>
        /// An Event Schedule Parser and simple Calendar .. returns you the next
        /// n amount of event times based on the supplied schedule
        /// e.g. GetFutureEvents("cron 0,30 * * ? * MON-FRI", 3)
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DateTime[] GetFutureEvents(string schedule, int n)
        {
            // Uses the local clock, which matches the local times that timestamps parse to.
            return GetFutureEvents(schedule, n, DateTime.Now);
        }

        /// <summary>
        /// With n of zero or less, the cron branch adds nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DateTime[] GetFutureEvents(string schedule, int n, DateTime baseTime)
        {
            List<DateTime> list = new List<DateTime>();

            string pattern = schedule;
            if (pattern.StartsWith("cron"))
            {
                pattern = pattern.Substring("cron".Length + 1);
                CrontabSchedule cs = CrontabSchedule.Parse(pattern, true);
                for (int i = 0; i < n; ++i)
                {
                    // Each result becomes the next base time, so the loop steps forward through
                    // successive occurrences.
                    DateTime d = cs.GetNextOccurrence(baseTime);
                    list.Add(d);
                    baseTime = d;
                }
            }
            else if (pattern.StartsWith("timestamps"))
            {
                List<DateTime> times = new List<DateTime>();
                ParseSpecificTimesString(pattern, ref times);
                foreach (DateTime dt in times)
                {
                    // Fixed timestamps are compared with baseTime, and at
                    // most all of them are returned regardless of n.
                    if (dt > baseTime)
                    {
                        list.Add(dt);
                    }
                }
            }

            // sort ascending
            list.Sort();

            // Timestamps arrive in the order they are written in the schedule, and the sort above
            // puts them in time order.
            return list.ToArray();
        }
    }
}
