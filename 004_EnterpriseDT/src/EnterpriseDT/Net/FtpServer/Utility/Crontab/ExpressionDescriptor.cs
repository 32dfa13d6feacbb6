using System;
using System.Collections.Generic;
using System.Globalization;

namespace EnterpriseDT.Net.FtpServer.Utility.Crontab.Descriptor
{
    /// <summary>
    /// How a cron expression is described.
    /// </summary>
    public class Options
    {
        /// <summary>
        /// Times as 13:30 rather than 1:30 PM.
        /// </summary>
        public bool Use24HourTimeFormat { get; set; }
    }

    /// <summary>
    /// Describes a cron expression (seconds, minutes, hours, day of month, month, day of week;
    /// five fields leave out the seconds) in English, e.g. "0 30 10 ? * MON-FRI" as
    /// "At 10:30:00, Monday through Friday".
    /// </summary>
    public static class ExpressionDescriptor
    {
        private static readonly string[] Months = CultureInfo.InvariantCulture.DateTimeFormat.MonthNames;
        private static readonly string[] Days = CultureInfo.InvariantCulture.DateTimeFormat.DayNames;
        private static readonly string[] DayAbbreviations = { "SUN", "MON", "TUE", "WED", "THU", "FRI", "SAT" };
        private static readonly string[] MonthAbbreviations = { "JAN", "FEB", "MAR", "APR", "MAY", "JUN", "JUL", "AUG", "SEP", "OCT", "NOV", "DEC" };

        public static string GetDescription(string expression, Options options)
        {
            string[] fields = expression.Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (fields.Length == 5)
            {
                fields = new string[] { "0", fields[0], fields[1], fields[2], fields[3], fields[4] };
            }
            if (fields.Length != 6)
            {
                throw new FormatException("A cron expression has five or six fields: " + expression);
            }

            List<string> parts = new List<string>();
            int second, minute, hour;
            if (int.TryParse(fields[0], out second) && int.TryParse(fields[1], out minute) && int.TryParse(fields[2], out hour))
            {
                DateTime time = new DateTime(2000, 1, 1, hour, minute, second);
                string format = options.Use24HourTimeFormat ? "HH:mm" : "h:mm";
                format += second != 0 ? ":ss" : "";
                parts.Add("At " + time.ToString(format + (options.Use24HourTimeFormat ? "" : " tt"), CultureInfo.InvariantCulture));
            }
            else
            {
                if (fields[0] != "0")
                {
                    AddField(parts, fields[0], "second", null);
                }
                AddField(parts, fields[1], "minute", null);
                AddField(parts, fields[2], "hour", null);
            }
            AddField(parts, fields[3], "day of the month", null);
            AddField(parts, fields[4], "month", MonthAbbreviations);
            AddField(parts, fields[5], "day of the week", DayAbbreviations);
            if (parts.Count == 0)
            {
                parts.Add("Every second");
            }
            return string.Join(", ", parts.ToArray());
        }

        /// <summary>
        /// Adds the phrase of one field: nothing for "*" or "?", else its values, ranges and steps.
        /// </summary>
        private static void AddField(List<string> parts, string field, string unit, string[] names)
        {
            if (field == "*" || field == "?")
            {
                return;
            }
            List<string> items = new List<string>();
            foreach (string item in field.Split(','))
            {
                string[] step = item.Split('/');
                string[] range = step[0].Split('-');
                string text;
                if (range.Length == 2)
                {
                    text = Name(range[0], unit, names) + " through " + Name(range[1], unit, names);
                }
                else if (step[0] == "*")
                {
                    text = null;
                }
                else
                {
                    text = Name(step[0], unit, names);
                }
                if (step.Length == 2)
                {
                    text = "every " + step[1] + " " + unit + "s" + (text != null ? " starting at " + text : "");
                }
                items.Add(text);
            }
            string values = string.Join(" and ", items.ToArray());
            parts.Add(names != null || values.StartsWith("every") ? Capitalize(values, parts.Count == 0) : (parts.Count == 0 ? "At " : "at ") + unit + " " + values);
        }

        private static string Name(string value, string unit, string[] names)
        {
            int number;
            if (names == null)
            {
                return value;
            }
            int index = Array.IndexOf(names, value.ToUpperInvariant());
            if (names == DayAbbreviations)
            {
                number = index >= 0 ? index : int.Parse(value) % 7;
                return Days[number];
            }
            number = index >= 0 ? index + 1 : int.Parse(value);
            return Months[number - 1];
        }

        private static string Capitalize(string text, bool first)
        {
            return first ? char.ToUpperInvariant(text[0]) + text.Substring(1) : text;
        }
    }
}
