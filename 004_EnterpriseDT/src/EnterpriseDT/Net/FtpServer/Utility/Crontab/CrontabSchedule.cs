using System;
using Cronos;

namespace EnterpriseDT.Net.FtpServer.Utility.Crontab.Parser
{
    /// <summary>
    /// A cron expression (seconds, minutes, hours, day of month, month, day of week; "?" for a
    /// day that is not given) and the times it names, in local time. Parsing and the search for
    /// times are handed to the Cronos package.
    /// </summary>
    public class CrontabSchedule
    {
        private CronExpression expression;

        private CrontabSchedule(CronExpression expression)
        {
            this.expression = expression;
        }

        /// <summary>
        /// Parses an expression, with a field of seconds first when includingSeconds is set.
        /// Throws a FormatException (CronFormatException) for a wrong expression.
        /// </summary>
        public static CrontabSchedule Parse(string expression, bool includingSeconds)
        {
            return new CrontabSchedule(CronExpression.Parse(expression.Trim(),
                includingSeconds ? CronFormat.IncludeSeconds : CronFormat.Standard));
        }

        /// <summary>
        /// The first time after baseTime (local time) that the expression names; DateTime.MaxValue
        /// when there is none.
        /// </summary>
        public DateTime GetNextOccurrence(DateTime baseTime)
        {
            DateTime utc = DateTime.SpecifyKind(baseTime, DateTimeKind.Local).ToUniversalTime();
            DateTime? next = expression.GetNextOccurrence(utc, TimeZoneInfo.Local);
            return next.HasValue ? next.Value.ToLocalTime() : DateTime.MaxValue;
        }
    }
}
