using System;

namespace EnterpriseDT.Util.Debug
{
    /// <summary>
    /// Reads the log level that the configuration stores as text (the Server row's LogLevel):
    /// a level's name as the log files write it (DEBUG, INFO ...) or as the enumeration names it
    /// (Debug, Information ...).
    /// </summary>
    public static class LogLevelHelper
    {
        /// <summary>
        /// The level the text names; throws an ArgumentException for a text that names none.
        /// </summary>
        public static LogLevel GetLogLevel(string name)
        {
            Level level = Level.GetLevel(name);
            if (level == null)
            {
                throw new ArgumentException("Unknown log level: " + name);
            }
            return level.GetLevel();
        }
    }
}
